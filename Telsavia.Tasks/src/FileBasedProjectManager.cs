/*
 * Keeps database records of Revit models in file-based project folders in step with the file
 * system. CheckExternalModels polls external models on network paths and refreshes their date,
 * size, version and version counter, writing them in one submit. The pm_* handlers react to file
 * watcher events by inserting, updating or deleting RevitServerModel rows, queuing history and
 * activity entries through logChange and logActivityForModel before each SubmitChanges. The modify
 * and add handlers share _lastChangeDetected so that repeated modify events can be dropped, and
 * both start immediate task generation once their commit succeeds. A watcher buffer overflow
 * raises a stored buffer setting at most once per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Telsavia.Tasks.DataAccess;

using log4net;


namespace Telsavia.Tasks {
   public class FileBasedProjectManager {
      private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
      private string _connectionString;
      private DataAccess.Settings _settings;
      private Notifications _notifications;
      private ImmediateTasks _launchImmediate;
      /// <summary>
      /// Maps a model's full path to the local time its last accepted modify or add event was
      /// recorded; pm_RevitModified uses it to skip an unchanged repeat within 2 minutes.
      /// </summary>
      private Dictionary<string, DateTime> _lastChangeDetected = new Dictionary<string, DateTime>();

      public string ConnectionString { get => _connectionString; set => _connectionString = value; }

      /// <summary>
      /// Set after the first automatic buffer increase, so that later overflows in the same
      /// instance leave the stored setting alone.
      /// </summary>
      private bool _bumpedWatcherSetting = false;
      private FileDetailsHelper _fdHelper = new FileDetailsHelper();
      
      /// <summary>
      /// The notifications and immediate-task collaborators may be null; the handlers check them
      /// and log a warning or debug line instead of calling them.
      /// </summary>
      internal FileBasedProjectManager(string connStr, Notifications notify, ImmediateTasks immTasks, DataAccess.Settings settings) {
         this.ConnectionString = connStr;
         this._settings = settings;
         this._notifications = notify;
         this._launchImmediate = immTasks;
      }

      /// <summary>
      /// Reloads file metadata for external models whose Path starts with the UNC prefix \\. It is
      /// limited to the given project ids, or covers all projects when the list is null or empty.
      /// Every failure is logged and swallowed, so the caller gets no signal of errors.
      /// </summary>
      internal void CheckExternalModels(List<int> projects) {
         DateTime tStart = System.DateTime.Now;
         _log.Debug("Checking for External Models that are file-based.");
         try {
            IList<ExternalRevitModel> externalModels = null;
            using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(_connectionString)) {
               if (projects == null || projects.Count == 0) {
                  externalModels = db.ExternalRevitModels.Where(x => x.Path.StartsWith(@"\\")).ToList();
               } else if (projects.Count > 2000) {
                  // The passed list is emptied as it is paged through, so the caller's list
                  // is left empty after this call.
                  List<ExternalRevitModel> chunked = new List<ExternalRevitModel>();
                  // Example: 4500 ids are queried as 2000, 2000 and 500, with each chunk removed
                  // from the front of the list before the next pass.
                  while (projects.Count > 0) {
                     List<int> chunk = projects.GetRange(0, Math.Min(2000, projects.Count));
                     chunked.AddRange(db.ExternalRevitModels.Where(e => chunk.Contains(e.ProjectId) && e.Path.StartsWith(@"\\")).ToList());
                     projects.RemoveRange(0, chunk.Count);
                  }
                  externalModels = chunked;
               } else {
                  externalModels = db.ExternalRevitModels.Where(e => projects.Contains(e.ProjectId) && e.Path.StartsWith(@"\\")).ToList();
               }
               // Returning here also skips the completion timing log.
               if (externalModels.Count == 0) return;
               _log.Info($"There are { externalModels.Count } relevant external models to review.");

               // Shared across the loop: set once any model changes, so the single SubmitChanges
               // runs at the end. Each model's own change is tracked separately for its
               // VersionNumber bump.
               bool needToSubmit = false;
               // j only feeds the progress count in the debug log.
               int j = 0;
               foreach (ExternalRevitModel erm in externalModels) {
                  try {
                     _log.Debug($"Checking {++j}/{externalModels.Count} external model {erm.Path}");
                     FileInfo fi = new System.IO.FileInfo(erm.Path);
                     bool modelChanged = false;
                     // Missing files are skipped without touching the record, so their stored
                     // values stay as they were.
                     if (fi.Exists == false) {
                        _log.Warn($"The specified External File: {erm.Id} / {erm.Path} does not exist?");
                        continue;
                     }

                     // A record is examined when the file is newer than the stored UTC timestamp,
                     // or when no Revit version is recorded yet; otherwise it counts as unchanged
                     // and the model file is not opened.
                     if (fi.LastWriteTimeUtc > erm.LastModified || string.IsNullOrEmpty(erm.RevitVersion)) {
                        if (fi.LastWriteTimeUtc > erm.LastModified) {
                           // The write time goes through checkDateTimeRange before it is stored,
                           // with that method's messages routed to the info log.
                           erm.LastModified = Dalrafen.IProjectMonitor.FileDetails.checkDateTimeRange(fi.LastWriteTimeUtc,
                              (string msg) => { _log.Info(msg); });
                           needToSubmit = modelChanged = true;
                        }

                        // Size is refreshed only on this path, after a newer write time or a
                        // missing version has let the record in.
                        if (fi.Length != erm.ModelSize) {
                           erm.ModelSize = fi.Length;
                           needToSubmit = modelChanged = true;
                        }

                        //load model to get Ids
                        _log.Info($"Scanning External Model: {erm.Id}/ {erm.Path}");
                        // Reads the model's basic info from the file; a null result leaves version
                        // and LastModifiedBy as they were.
                        Dalrafen.ModelStorage.BasicFileInfo bfi = ProjectMonitorManager.getBasicFileInfoRVT(erm.Path);
                        if (bfi != null) {
                           // LastModifiedBy is updated only together with a version change, not on
                           // a plain timestamp change.
                           if (string.IsNullOrEmpty(erm.RevitVersion) || erm.RevitVersion != bfi.RevitVersion) {
                              _log.Info($"Found RevitVersion for External Model: {erm.Id} / {erm.Path}: {bfi.RevitVersion}");
                              needToSubmit = modelChanged = true;
                              erm.RevitVersion = bfi.RevitVersion;
                              erm.LastModifiedBy = bfi.Username;
                           }
                        } else {
                           _log.Info($"Unable to get basic model info for external model: {erm.Path}");
                        }

                        // Any change bumps the counter by one, starting at 1 when it was null;
                        // e.g. a newer write time with the same size and version turns
                        // VersionNumber 3 into 4.
                        if (modelChanged) {
                           if (erm.VersionNumber == null) erm.VersionNumber = 1;
                           else erm.VersionNumber += 1;
                        }
                     } else {
                        _log.Debug($"No change in {erm.Path}");
                        continue;
                     }
                  } catch (Exception e) {
                     // Errors are handled per model: the loop continues with the next one, and any
                     // edits already made to this model stay tracked for the final submit.
                     _log.Error($"Error examining External Revit Model: {erm.Id}: {erm.Path}", e);
                     continue;
                  }
               }

               // All changed models are written by one SubmitChanges after the loop; a failure
               // there is logged and not retried.
               if (needToSubmit) {
                  try {
                     _log.Info($"Submitting External Model Changes...");
                     db.SubmitChanges();
                  } catch (Exception e) {
                     _log.Error($"Issue when submitting External Model Changes.", e);
                  }
               }

               TimeSpan dt = System.DateTime.Now - tStart;
               _log.Info($"Completed External Model Rescan in {dt.TotalSeconds} seconds");
            }

         } catch (Exception e) {
            _log.Error("Exception during scan of external file-based models.", e);
         }
      }

      /// <summary>
      /// Loads every ExternalRevitModel for the given project ids, querying in chunks of at most
      /// 2000 ids. It removes ids from the passed list until the list is empty. On any error it
      /// logs and returns an empty list, discarding rows already gathered.
      /// </summary>
      private List<ExternalRevitModel> getAllIds(List<int> projectIds) {
         List<ExternalRevitModel> result = new List<ExternalRevitModel>();
         try {
            using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(_connectionString)) {
               List<int> tempProjectIds = projectIds;
               int nCount;
               while (projectIds.Count > 0) {
                  nCount = 0;
                  if (projectIds.Count < 2000) {
                     nCount = projectIds.Count;
                  } else {
                     nCount = 2000;
                  }

                  // Example: 2500 ids give one query for 2000 ids and one for 500.
                  tempProjectIds = projectIds.GetRange(0, nCount);
                  result.AddRange(db.ExternalRevitModels.Where(e => tempProjectIds.Contains(e.ProjectId)).ToList());
                  projectIds.RemoveRange(0, nCount);
               }
            }
            return result;
         } catch (Exception e) {
            _log.Error("getAllWithIds(): Unable to retrieve skyscraper projects from a list of ids", e);
            return new List<ExternalRevitModel>();
         }
      }


      /// <summary>
      /// Converts the given project ids to ProjectData and passes them to the watcher's
      /// CheckProjectFileWatches, returning its result. Returns false when no projects match or
      /// when any step throws, since the exception is logged here.
      /// </summary>
      internal bool CheckProjectFileWatches(Dalrafen.IProjectMonitor.IFileSystemWatcher fsw, List<int> myProjects,
         List<int> newOrChangedProjects = null) {
         bool result = false;
         try {
            List<Dalrafen.IProjectMonitor.ProjectData> pds = new List<Dalrafen.IProjectMonitor.ProjectData>();
            _log.Debug("Checking File-based Projects and watchers");
            using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(ConnectionString)) {
               List<Project> projects = db.Projects.Where(p => myProjects.Contains(p.Id)).ToList();
               foreach (var p in projects) {
                  pds.Add(ProjectMonitorManager.GetProjectDataFromDb(p, false, true, null, null, null));
               }

               if (pds.Count != projects.Count) throw new ApplicationException("Unable to add file system watchers.  The projects could not convert to a transferable data object.");
            }

            if (pds.Count > 0) {
               result = fsw.CheckProjectFileWatches(pds, null);
            }

         } catch (Exception e) {
            _log.Error("Error checking file project watchers...", e);
         }

         return result;
      }

      /// <summary>
      /// Callback to handle when Revit item has been deleted
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
	   internal void pm_RevitDeleted(object sender, Dalrafen.IProjectMonitor.ProjectMonitorEventArgs eArgs) {
         try {
            // Only the first removed file of the event is handled; a null removedFiles list throws
            // and lands in the catch below, which logs it.
            if (eArgs.projChanges.removedFiles == null) throw new ApplicationException("No file watchers to remove!");

            Dalrafen.IProjectMonitor.FileDetails deleted = eArgs.projChanges.removedFiles.FirstOrDefault();

            using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(ConnectionString)) {
               // Projects are matched on WorkingFolder ignoring case; if more than one matches,
               // SingleOrDefault throws and the catch logs it.
               Project project = db.Projects.SingleOrDefault(proj => proj.WorkingFolder.ToUpper() == deleted.ProjectPath.ToUpper());
               if (project == null) {
                  _log.Error($"File create warning about unmatched project! path: { deleted.ProjectPath }");
                  return;
               }

               string relativePath = deleted.RelativePath;

               RevitServerModel rsm = db.RevitServerModels.SingleOrDefault(m => m.ProjectId == project.Id && m.Path.ToUpper() == relativePath.ToUpper());
               // With no matching record, the project filters decide the outcome: a file that
               // passes them should have had a record, so it is logged as an error; one that fails
               // them was never tracked and is ignored.
               if (rsm == null) {
                  var ff = ProjectFileFilter.CreateFromDB(project.FileFilters.ToList());
                  String originalRelativeFilePath = _fdHelper.MakeRelativePathForFilter(project.WorkingFolder, deleted.FullPath);
                  Boolean matchFilter = RevitFileUtilities.TestFileAgainstFilters(ff, originalRelativeFilePath);

                  if (matchFilter) {
                     _log.Error($"File delete issue - original model not found! path: { deleted.FullPath } / relative: { relativePath }");
                     return;
                  }

                  _log.Debug($"The file: {deleted.RelativePath} was deleted but did not match the filters for the project. Ignore.");
                  return;
               }

               // Clearing LastModifiedBy makes logChange store no Revit user for the delete entry.
               rsm.LastModifiedBy = "";

               // The history entry is queued before the delete, so the one SubmitChanges below
               // writes both the Log row and the removal.
               logChange(db, project, rsm, "delete");

               db.RevitServerModels.DeleteOnSubmit(rsm);

               db.SubmitChanges();
            }

         } catch ( Exception ex ) {
            _log.Error("An exception occurred in RevitModelDeleted callback!", ex);
         }
      
      }

      /// <summary>
      /// Callback to handle when an RVT file has been modified
      /// </summary>
      internal void pm_RevitModified(object sender, Dalrafen.IProjectMonitor.ProjectMonitorEventArgs eArgs) {

         try {
            if (eArgs.projChanges.modifiedFiles == null) throw new ApplicationException("No file watchers to modify!");
            // modifiedFiles holds key/value pairs; only the key of the first pair is used, so
            // other files in the same event are not processed here.
            Dalrafen.IProjectMonitor.FileDetails modified = eArgs.projChanges.modifiedFiles.FirstOrDefault().Key;
            // Holds the stored build before it is overwritten, for the OldBuild of a build change
            // notification.
            string oldRevitBuild = "";
            using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(ConnectionString)) {

               Project project = db.Projects.SingleOrDefault(proj => proj.WorkingFolder.ToUpper() == modified.ProjectPath.ToUpper());
               if (project == null) {
                  _log.Error($"File change warning about unmatched project! path: { modified.FullPath }");
                  return;
               }

               // The record path comes from the pre-rename FullPath, while filtering and file
               // reads below use RenamedFullPath when one is set.
               string relativePath = Dalrafen.IProjectMonitor.FileDetails.extractRelativePath(project.WorkingFolder, modified.FullPath);
               string fullPath = string.IsNullOrEmpty(modified.RenamedFullPath) ? modified.FullPath : modified.RenamedFullPath;
               var ff = ProjectFileFilter.CreateFromDB(project.FileFilters.ToList());
               String originalRelativeFilePath = _fdHelper.MakeRelativePathForFilter(project.WorkingFolder, fullPath);
               Boolean matchFilter = RevitFileUtilities.TestFileAgainstFilters(ff, originalRelativeFilePath);

               // Files outside the project filters return before any database write and before
               // immediate tasks are generated.
               if (!matchFilter) {
                  _log.Debug($"The file: { modified.RelativePath } was updated but did not match the filters for the project. Ignore.");
                  return;
               }

               RevitServerModel rsm = db.RevitServerModels.SingleOrDefault(m => m.ProjectId == project.Id && m.Path.ToUpper() == relativePath.ToUpper());
               bool isNew = false;
               bool buildChanged = false;
               Dalrafen.ModelStorage.BasicFileInfo bfi = null;
               // An unknown but matching file is inserted as a new model, bypassing the version,
               // build and repeat checks below.
               if (rsm == null) {
                  _log.Warn($"A change was detected, but model was not known in the database. Presuming we need to create it.");
                  rsm = ProjectMonitorManager.buildRevitServerModel(project, modified, false);
                  db.RevitServerModels.InsertOnSubmit(rsm);
                  isNew = true;
               } else {
                  string originalRevitVersion = rsm.RevitVersion;
                  string originalLastModifiedBy = rsm.LastModifiedBy;
                  string originalPath = modified.RelativePath;

                  // VersionNumber is bumped before the repeat check; when that check returns, the
                  // context is disposed without SubmitChanges, so the bump and the other edits are
                  // dropped.
                  rsm.VersionNumber += 1;
                  rsm.ModelSize = modified.Size;
                  rsm.LastModifiedBy = modified.LastModifiedBy;
                  rsm.Path = modified.RelativePath;
                  // A null timestamp from the watcher keeps the stored LastModified.
                  rsm.LastModified = modified.LastModifiedDateTime == null ? rsm.LastModified : (DateTime)modified.LastModifiedDateTime;

                  bfi = ProjectMonitorManager.getBasicFileInfoRVT(fullPath);
                  if (bfi != null) {
                     if (rsm.RevitVersion != bfi.RevitVersion) {
                        rsm.RevitVersion = bfi.RevitVersion;
                     }
                     _log.Debug($"Basic File Info for: { Path.GetFileName(modified.FullPath) }: { bfi } ");

                     // A build change needs both builds present, neither equal to UNKNOWN in any
                     // case, and IsBuildTheSame false; so the first known build after an empty or
                     // UNKNOWN one raises no notification.
                     buildChanged = !string.IsNullOrEmpty(rsm.RevitBuild) && !string.IsNullOrEmpty(bfi.BuildVersion)
                        && rsm.RevitBuild.ToUpper() != "UNKNOWN" && bfi.BuildVersion.ToUpper() != "UNKNOWN"
                        && !Dalrafen.ModelStorage.BasicFileInfo.IsBuildTheSame(rsm.RevitBuild, bfi.BuildVersion);
                     if (buildChanged) {
                        _log.Info($"Model: { fullPath } has a new Revit Build: { bfi.BuildVersion } (old: { rsm.RevitBuild })");
                     }
                     oldRevitBuild = rsm.RevitBuild;
                     // RevitBuild is overwritten whenever basic info is read, even when
                     // buildChanged is false.
                     rsm.RevitBuild = bfi.BuildVersion;
                  } else {
                     _log.Debug($"Basic File Info not available for: { fullPath }");
                  }

                  // A repeat is skipped only when version, modifier and build are unchanged and
                  // this full path was accepted less than 2 minutes ago; e.g. with an event
                  // accepted at minute 0, an identical event at minute 1 returns here and one at
                  // minute 3 is processed.
                  if (rsm.RevitVersion == originalRevitVersion && rsm.LastModifiedBy == originalLastModifiedBy && rsm.Path == originalPath
                     && !isNew && !buildChanged && _lastChangeDetected.ContainsKey(modified.FullPath)) {
                     if ((DateTime.Now - _lastChangeDetected[modified.FullPath]).TotalMinutes < 2) {
                        _log.Info($"No real new data, skipping update for: { fullPath }");
                        return;
                     }
                  }

                  // The time is refreshed only for processed events, so the 2-minute window runs
                  // from the last accepted change, not from the last event.
                  if (_lastChangeDetected.ContainsKey(modified.FullPath)) {
                     _lastChangeDetected[modified.FullPath] = DateTime.Now;
                  } else {
                     _lastChangeDetected.Add(modified.FullPath, DateTime.Now);
                  }
               }

               // History and activity rows are queued on the same context, so the one
               // SubmitChanges below commits them together with the model.
               logChange(db, project, rsm, "checkin");
               logActivityForModel(db, project, rsm, false);

               db.SubmitChanges();

               if (buildChanged && _settings.GetBool("Send Build Change Notifications", true)) {
                  // The dictionary lookup holds because buildChanged can only become true in the
                  // branch that has just recorded this path.
                  ModelHistoryInfo history = new ModelHistoryInfo() { VersionNumber = -1, Date = _lastChangeDetected[modified.FullPath], UserName = rsm.LastModifiedBy };
                  if (_notifications != null) {
                     // Filename is the full path with the working folder's length cut from the
                     // front; e.g. folder C:\p and path C:\p\A\m.rvt give \A\m.rvt.
                     _notifications.SendBuildChangeNotifications(project, new BuildChangeNotification[] {
                        new BuildChangeNotification() {
                           FileInfo = bfi,
                           Filename = modified.FullPath.Substring(project.WorkingFolder.Length),
                           OldBuild = oldRevitBuild,
                           NewBuild = bfi.BuildVersion,
                           RecentChanges = new ModelHistoryInfo[] { history }
                        }
                     });
                  } else {
                     _log.Warn("Unable to send build change notifications after modification callback");
                  }
               }
            }

            // Reached only after a commit; the early returns inside the using block skip task
            // generation.
            if (_launchImmediate != null) {
               _launchImmediate.GenerateImmediateTasks();
            } else {
               _log.Warn("Unable to launch immediate tasks after modification callback");
            }
            
         } catch (Exception ex) {
            _log.Error("An exception occurred in Revit Model Modified callback!", ex);
         }
      }

      /// <summary>
      /// Handle when a Revit item has been added
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      internal void pm_RevitAdd(object sender, Dalrafen.IProjectMonitor.ProjectMonitorEventArgs eArgs) {
         try {
            // Only the first added file is handled; a null addedFiles list throws and is logged by
            // the catch.
            if (eArgs.projChanges.addedFiles == null) throw new ApplicationException ("No file watchers to add!");

            Dalrafen.IProjectMonitor.FileDetails added = eArgs.projChanges.addedFiles.FirstOrDefault();
            string key;

            using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(ConnectionString)) {

               Project project = db.Projects.SingleOrDefault(proj => proj.WorkingFolder.ToUpper() == added.ProjectPath.ToUpper());
               if (project == null) {
                  _log.Error($"File create warning about unmatched project! path: { added.ProjectPath }");
                  return;
               }

               string relativePath = added.RelativePath;
               var ff = ProjectFileFilter.CreateFromDB(project.FileFilters.ToList());
               String originalRelativeFilePath = _fdHelper.MakeRelativePathForFilter(project.WorkingFolder, added.FullPath);
               Boolean matchFilter = RevitFileUtilities.TestFileAgainstFilters(ff, originalRelativeFilePath);

               if (!matchFilter) {
                  _log.Debug($"The file: { added.RelativePath } was created but did not match the filters for the project.");
                  return;
               }

               // The record is built before the duplicate check so that its computed Path can be
               // compared.
               RevitServerModel model = ProjectMonitorManager.buildRevitServerModel(project, added, false);

               // This check compares Path exactly, unlike the case-folded lookups in the delete
               // and modify handlers; an existing row ends the call with no history entry and no
               // tasks.
               RevitServerModel rsmExists = db.RevitServerModels.FirstOrDefault(m => m.ProjectId == project.Id && m.Path == model.Path);
               if (rsmExists != null) {
                  _log.Debug($"Was about to create a new entry for: { added.RelativePath } but found that it already existed?");
                  return;
               }

               // Model, history and activity are inserted together and committed by one
               // SubmitChanges.
               db.RevitServerModels.InsertOnSubmit(model);
               logChange(db, project, model, "add");
               logActivityForModel(db, project, model, true);

               db.SubmitChanges();
            }

            // The key is recorded only after a successful commit, combining the project path with
            // the relative path.
            key = Path.Combine(added.ProjectPath, added.RelativePath);
            if (_lastChangeDetected.ContainsKey(key)) {
               _lastChangeDetected[key] = DateTime.Now;
            } else {
               _lastChangeDetected.Add(key, DateTime.Now);
            }

            if (_launchImmediate != null) {
               _launchImmediate.GenerateImmediateTasks();
            } else {
               _log.Debug("Unable to launch immediate tasks after modification callback");
            }

         } catch ( Exception ex ) {
            _log.Error("An exception occurred in Revit Model Added callback!", ex);
         }
      }

      /// <summary>
      /// Handle the case where an error has been encountered, mainly because watcher buffers can't keep up
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      internal void pm_RevitModelError(object sender, ErrorEventArgs e) {
         // Only overflow errors change anything; other errors are logged, with the watcher's Path
         // when the sender is the Win32Replacements watcher.
         Exception ex = e.GetException();

         //if we have too many updates to process, just process the batch
         if (ex is System.IO.InternalBufferOverflowException ) {
            int filterMultiple = _settings.GetInt("File System Buffer Multiple", 8);

            // The multiple grows by 4 while the result stays at or below 20: from the default 8 to
            // 12, 16 and 20. At 20 the next step would be 24, so only a warning is logged. The new
            // value is saved but the running watcher is not reconfigured here, hence the restart
            // request in the log.
            if (filterMultiple + 4 <= 20) {
               // Automatically bump up the buffer size
               if (!_bumpedWatcherSetting) {
                  _bumpedWatcherSetting = true;
                  _settings.SetInt("File System Buffer Multiple", filterMultiple + 4);
                  _log.Warn($"A buffer overflow happened in the file system watcher. Automatically increased file buffer size from: { filterMultiple } to: { filterMultiple + 4 }.  Please restart the monitoring service.", ex);
               }
            } else {
               _log.Warn($"A buffer overflow happened in the filesystem watcher and the FileWatchBufferMultiple is at the maximum value allowed setting { _settings.GetInt("File System Buffer Multiple", 8) }", ex);
               return;
            }
         } else {
            string watchedPath = "";
            if (sender is Dalrafen.IProjectMonitor.Win32Replacements.FileSystemWatcher) {
               Dalrafen.IProjectMonitor.Win32Replacements.FileSystemWatcher win32Sender = sender as Dalrafen.IProjectMonitor.Win32Replacements.FileSystemWatcher;
               watchedPath = $"Path: { win32Sender.Path }";
            }

            _log.Error($"An error was detected by the FileSystemWatcher watching project folders. { watchedPath }", ex);
         }
      }

      /// <summary>
      /// Create a list of files with information taken from the provided information
      /// </summary>
      /// <param name="projectName"></param>
      /// <param name="workingFolder"></param>
      /// <param name="files"></param>
      internal IList<RevitFile> GetFileList(string projectName, string workingFolder, string[] files) {
         // Wraps the name and folder into a ProjectData stamped with the current time, and lets
         // FileDetailsHelper build the RevitFile list for the given paths.
         Dalrafen.IProjectMonitor.ProjectData pData = new Dalrafen.IProjectMonitor.ProjectData(projectName, 1, "1", workingFolder, DateTime.Now, null, null);
         return _fdHelper.GetFileList(pData, files);
      }

      /// <summary>
      /// Log the update in the history table
      /// </summary>
      /// <param name="context"></param>
      /// <param name="project"></param>
      /// <param name="model"></param>
      /// <param name="action"></param>
      private void logChange(TaskDataClassesDataContext context, Project project, RevitServerModel model, string action) {
         // Queues a Log row on the caller's context without submitting it; the caller's
         // SubmitChanges persists it. Its date is the model's LastModified rather than the current
         // time.
         try {
            Log log = new Log();
            log.Action = action;
            log.DateLogged = model.LastModified;
            log.ProjectId = model.ProjectId;
            if (project != null) {
               log.ProjectName = project.Name;
            }
            log.Target = model.Path;
            // The Revit user is matched on username ignoring case; with several matches the first
            // user's Id is kept and a ? is appended to the email, e.g. two matches give Username =
            // email?.
            if (string.IsNullOrEmpty(model.LastModifiedBy)) {
               log.RevitUserId = null;
            } else {
               List<RevitUser> revitUsers = context.RevitUsers.Where(u => u.RevitUsername.ToUpper() == model.LastModifiedBy.ToUpper()).ToList();
               if (revitUsers == null || revitUsers.Count == 0) {
                  log.RevitUserId = null;
               } else {
                  log.RevitUserId = revitUsers[0].Id;
                  log.Username = revitUsers[0].Email + (revitUsers.Count > 1 ? "?" : "");
               }
            }

            context.Logs.InsertOnSubmit(log);
         } catch (Exception e) {
            // The failure is logged without the stack trace and not rethrown, so the caller still
            // submits its model change, without a history row.
            _log.Error($"Error logging model data: {model.Path }: {e.GetType().Name}: {e.Message}");
         }
      }

      /// <summary>
      /// Queues an activity entry of type Checkin for the model, timed at its LastModified; isNew
      /// picks the added or sync'd wording, and extraInfo is appended to the message.
      /// </summary>
      private void logActivityForModel(TaskDataClassesDataContext context, Project project, RevitServerModel model, bool isNew, string extraInfo = "") {
         ActivityItem item = new ActivityItem();
         item.Type = "Checkin";
         item.FileId = model.Id;
         item.DateStamp = model.LastModified;
         if (project != null) {
            item.ProjectId = project.Id;
         }

         if (isNew) {
            item.Message = $"{ model.LastModifiedBy } has added a new model: { model.Path }{ extraInfo }";
         } else {
            item.Message = $"{ model.LastModifiedBy } has sync'd a new version of: { model.Path }{ extraInfo }";
         }

         // Without a project, ProjectId and ActivityURL stay unset.
         if (project != null) {
            string modelPath = model.Path;
            // Backslashes become #; UrlEncode then encodes # as %23 and spaces as +, and + is
            // swapped for %20; e.g. A\B C.rvt becomes A%23B%20C.rvt. A literal + in the path is
            // already %2b by then, so the swap leaves it alone.
            modelPath = modelPath.Replace(@"\", "#");
            modelPath = System.Web.HttpUtility.UrlEncode(modelPath);
            modelPath = modelPath.Replace("+", "%20");
            item.ActivityURL = $"/CentralAdministrator/RevitFile/Index/{ project.ExternalId }/{ modelPath }";
         }

         context.ActivityItems.InsertOnSubmit(item);
      }
   }
}
