/*
 * Crawls the per-version RS project folders on disk, matches each model folder against projects in
 * the database, and records new, updated and removed models through a LINQ to SQL data context.
 * DetermineRevitServerInfo should run first: it sets the per-version installed flags and project
 * locations that Crawl() and ScanForLargeFilesInAllVersions read, and until then every flag is
 * false so those two crawl nothing. For each version, crawlFiles gets the filtered folder list
 * from getModelFoldersToCrawl and compares each folder with its database row using the Model.db3
 * history. Changes become activity items, build-change notifications and one SubmitChanges per
 * version. A separate pass measures support-file size per model and hands models above a settings
 * threshold to the notifications object.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Helpers;
using Telsavia.Tasks.RVT;
using Dalrafen.IProjectMonitor;
using Dalrafen.ModelStorage;
using log4net;
using RVTReader.RVT;

namespace Telsavia.Tasks.ProjectMonitors {
   /// <summary>
   /// Instances keep state across calls (the folder cache and the list of reported messages), so
   /// reusing one monitor between crawls avoids reparsing folders and repeating Info-level
   /// messages.
   /// </summary>
   class RSProjectMonitor {
      /// <summary>
      /// Null when built with the two-argument constructor; Crawl() checks for null before
      /// generating immediate tasks and only logs at Debug instead.
      /// </summary>
      readonly ImmediateTasks _launchImmediate;
      readonly String _connectionString;
      /// <summary>
      /// Null when built with the two-argument constructor; build-change and large-support
      /// notifications are skipped in that case rather than failing.
      /// </summary>
      readonly Notifications _notifications;
      /// <summary>
      /// Read for "Send Build Change Notifications" (default true) and "Support File Trigger Size"
      /// (default 100, in units of one million bytes).
      /// </summary>
      readonly Telsavia.Tasks.DataAccess.Settings _settings;
      static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Each flag stays false until DetermineRevitServerInfo sets it; Crawl() and
      /// ScanForLargeFilesInAllVersions skip every version whose flag is false.
      /// </summary>
      Boolean _hasRS2012 = false;
      Boolean _hasRS2013 = false;
      Boolean _hasRS2014 = false;
      Boolean _hasRS2015 = false;
      Boolean _hasRS2016 = false;
      Boolean _hasRS2017 = false;
      Boolean _hasRS2018 = false;
      Boolean _hasRS2019 = false;
      Boolean _hasRS2020 = false;
      Boolean _hasRS2021 = false;
      Boolean _hasRS2022 = false;
      Boolean _hasRS2023 = false;
      Boolean _hasRS2024 = false;

      /// <summary>
      /// Keyed by the full folder path, so the same RevitFile object is handed back on every later
      /// crawl instead of reparsing the path; nothing in this class removes entries.
      /// </summary>
      Dictionary<String, RevitFile> _fileDictionary = new Dictionary<String, RevitFile>();
      /// <summary>
      /// Holds messages already logged at Info by this instance, so a repeated condition drops to
      /// Debug on later crawls.
      /// </summary>
      List<String> _alreadyReportedErrors = new List<String>();
      /// <summary>
      /// Static, so it is shared by every monitor in the process; a project name recorded here by
      /// one instance also quiets the warning for the others.
      /// </summary>
      static List<String> _projectsAlreadyWarnedAbout = new List<String>();


      /// <summary>
      /// Defaults used until DetermineRevitServerInfo replaces them; if the location lookup throws,
      /// the default stays. Callers treat the value as a base folder and combine it with a
      /// "Projects" subfolder before listing models.
      /// </summary>
      String _revitServer2012FileLocation = @"C:\ProgramData\Autodesk\Revit Server\Projects";
      String _revitServer2013FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2013\Projects";
      String _revitServer2014FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2014\Projects";
      String _revitServer2015FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2015\Projects";
      String _revitServer2016FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2016\Projects";
      String _revitServer2017FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2017\Projects";
      String _revitServer2018FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2018\Projects";
      String _revitServer2019FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2019\Projects";
      String _revitServer2020FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2020\Projects";
      String _revitServer2021FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2021\Projects";
      String _revitServer2022FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2022\Projects";
      String _revitServer2023FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2023\Projects";
      String _revitServer2024FileLocation = @"C:\ProgramData\Autodesk\Revit Server 2024\Projects";

      /// <summary>
      /// Full constructor: with both collaborators present, a crawl can trigger immediate tasks and
      /// send build-change and large-support notifications.
      /// </summary>
      public RSProjectMonitor(String connectionString, ImmediateTasks launchImmediate, Notifications notifications, Telsavia.Tasks.DataAccess.Settings settings) {
         _launchImmediate = launchImmediate;
         _connectionString = connectionString;
         _notifications = notifications;
         _settings = settings;
      }

      /// <summary>
      /// Construction that can not be an EventReceiver for sending notifications
      /// </summary>
      /// <param name="connectionString"></param>
      /// <param name="settings"></param>
      public RSProjectMonitor(String connectionString, Telsavia.Tasks.DataAccess.Settings settings) {
         // With both collaborators null, this instance can still crawl and update the database but
         // never triggers immediate tasks or sends notifications.
         _launchImmediate = null;
         _connectionString = connectionString;
         _notifications = null;
         _settings = settings;
      }

      /// <summary>
      /// This is the main crawl of the Revit Server Directory
      /// </summary>
      internal void Crawl() {
         // Start time kept only to log how long the full scan took.
         DateTime start = DateTime.Now;

         // Accumulates across versions; because each crawlFiles call runs before the flag is set,
         // a change found in an earlier version does not stop later versions from being crawled.
         Boolean changed = false;
         // Versions are crawled in ascending order, each with its own data context and its own
         // SubmitChanges, so a failure in one version does not roll back another.
         if (_hasRS2012) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2012)) {
               changed = true;
            }
         }
         if (_hasRS2013) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2013)) {
               changed = true;
            }
         }
         if (_hasRS2014) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2014)) {
               changed = true;
            }
         }
         if (_hasRS2015) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2015)) {
               changed = true;
            }
         }
         if (_hasRS2016) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2016)) {
               changed = true;
            }
         }
         if (_hasRS2017) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2017)) {
               changed = true;
            }
         }
         if (_hasRS2018) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2018)) {
               changed = true;
            }
         }
         if (_hasRS2019) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2019)) {
               changed = true;
            }
         }
         if (_hasRS2020) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2020)) {
               changed = true;
            }
         }
         if (_hasRS2021) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2021)) {
               changed = true;
            }
         }
         if (_hasRS2022) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2022)) {
               changed = true;
            }
         }
         if (_hasRS2023) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2023)) {
               changed = true;
            }
         }
         if (_hasRS2024) {
            if (crawlFiles(RevitServerInfo.RSVersionEnum.RS2024)) {
               changed = true;
            }
         }

         // crawlFiles reports a change whenever the version has at least one active project,
         // because it stamps LastScanDate on each, so in practice immediate tasks are generated
         // after most crawls.
         if (changed) {
            _log.Info("Crawling Files... Updates Exist!");

            // Make sure to launch some project Tasks....
            if (_launchImmediate != null) {
               _launchImmediate.GenerateImmediateTasks();
            } else {
               _log.Debug("Unable to launch immediate tasks after crawling Revit Server projects");
            }
         }

         // Elapsed wall-clock time from the start of the scan, converted to minutes for the log
         // message.
         TimeSpan duration = (DateTime.Now - start);
         _log.Info("Full Revit Server scan completed in Dalrafen. "
                   + TimeElapsed.DurationInMinutes(duration.TotalMinutes));
      }

      /// <summary>
      /// Crawls a single version without checking its installed flag, using whatever project
      /// location the field holds, which is the hard-coded default if DetermineRevitServerInfo has
      /// not run.
      /// </summary>
      internal bool Crawl(RevitServerInfo.RSVersionEnum rsVersion) {
         return crawlFiles(rsVersion);
      }


      /// <summary>
      /// Checks versions from RS2014 upward; RS2012 and RS2013 are not scanned for large support
      /// files. Each checkForLargeSupportFiles call opens its own data context.
      /// </summary>
      internal void ScanForLargeFilesInAllVersions() {
         using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connectionString)) {
            if (_hasRS2014) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2014);
            }
            if (_hasRS2015) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2015);
            }
            if (_hasRS2016) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2016);
            }
            if (_hasRS2017) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2017);
            }
            if (_hasRS2018) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2018);
            }
            if (_hasRS2019) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2019);
            }
            if (_hasRS2020) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2020);
            }
            if (_hasRS2021) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2021);
            }
            if (_hasRS2022) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2022);
            }
            if (_hasRS2023) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2023);
            }
            if (_hasRS2024) {
               checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum.RS2024);
            }
         }
      }

      /// <summary>
      /// Sets the installed flags and project locations that the crawl methods depend on, so it
      /// needs to be called before Crawl() or ScanForLargeFilesInAllVersions does any work; calling
      /// it again refreshes both.
      /// </summary>
      internal void DetermineRevitServerInfo() {
         _log.Info("Determining Revit Server Info...");

         _hasRS2012 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2012);
         _hasRS2013 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2013);
         _hasRS2014 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2014);
         _hasRS2015 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2015);
         _hasRS2016 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2016);
         _hasRS2017 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2017);
         _hasRS2018 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2018);
         _hasRS2019 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2019);
         _hasRS2020 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2020);
         _hasRS2021 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2021);
         _hasRS2022 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2022);
         _hasRS2023 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2023);
         _hasRS2024 = RevitServerInfo.IsRevitServerInstalled(RevitServerInfo.RSVersionEnum.RS2024);

         // One line per version in the log, so an installation check can be confirmed from the log
         // alone.
         _log.Info("  Has Revit Server 2012: " + _hasRS2012);
         _log.Info("  Has Revit Server 2013: " + _hasRS2013);
         _log.Info("  Has Revit Server 2014: " + _hasRS2014);
         _log.Info("  Has Revit Server 2015: " + _hasRS2015);
         _log.Info("  Has Revit Server 2016: " + _hasRS2016);
         _log.Info("  Has Revit Server 2017: " + _hasRS2017);
         _log.Info("  Has Revit Server 2018: " + _hasRS2018);
         _log.Info("  Has Revit Server 2019: " + _hasRS2019);
         _log.Info("  Has Revit Server 2020: " + _hasRS2020);
         _log.Info("  Has Revit Server 2021: " + _hasRS2021);
         _log.Info("  Has Revit Server 2022: " + _hasRS2022);
         _log.Info("  Has Revit Server 2023: " + _hasRS2023);
         _log.Info("  Has Revit Server 2024: " + _hasRS2024);

         // Each lookup has its own try block so one failing version is logged and keeps its
         // default location without stopping the lookups for later versions; the version stays
         // flagged as installed.
         if (_hasRS2012) {
            try {
               _revitServer2012FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2012);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2012 File Location", e);
            }
         }
         if (_hasRS2013) {
            try {
               _revitServer2013FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2013);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2013 File Location", e);
            }
         }
         if (_hasRS2014) {
            try {
               _revitServer2014FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2014);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2014 File Location", e);
            }
         }
         if (_hasRS2015) {
            try {
               _revitServer2015FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2015);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2015 File Location", e);
            }
         }
         if (_hasRS2016) {
            try {
               _revitServer2016FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2016);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2016 File Location", e);
            }
         }
         if (_hasRS2017) {
            try {
               _revitServer2017FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2017);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2017 File Location", e);
            }
         }
         if (_hasRS2018) {
            try {
               _revitServer2018FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2018);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2018 File Location", e);
            }
         }
         if (_hasRS2019) {
            try {
               _revitServer2019FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2019);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2019 File Location", e);
            }
         }
         if (_hasRS2020) {
            try {
               _revitServer2020FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2020);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2020 File Location", e);
            }
         }
         if (_hasRS2021) {
            try {
               _revitServer2021FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2021);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2021 File Location", e);
            }
         }
         if (_hasRS2022) {
            try {
               _revitServer2022FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2022);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2022 File Location", e);
            }
         }
         if (_hasRS2023) {
            try {
               _revitServer2023FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2023);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2023 File Location", e);
            }
         }
         if (_hasRS2024) {
            try {
               _revitServer2024FileLocation = RevitServerInfo.GetRevitServerProjectsLocation(RevitServerInfo.RSVersionEnum.RS2024);
            } catch (Exception e) {
               _log.Error("Error retrieving Revit Server 2024 File Location", e);
            }
         }
      }


      /// <summary>
      /// Returns null when the version has no projects folder or no model folders, which both
      /// callers treat as nothing to do; otherwise returns only folders still marked Include after
      /// project matching and filtering. Example: folders Tower\A.rvt, Tower\B.rvt and Depot\C.rvt
      /// where only Tower is an active project for this version: C is marked excluded and the
      /// result holds whichever of A and B survive Tower's file filters.
      /// </summary>
      private IList<RevitFile> getModelFoldersToCrawl(RevitServerInfo.RSVersionEnum version, TaskDataClassesDataContext crawlContext) {
         //List : Active projects on my Primary Office Server. (Just get them all.. need by version)
         // List - get files from the Projects Directory recursively..
         // for each file... find its associated project...>    Or this could go into a dictionary?
         // for each project
         // does project exist in the list?
         // does project have any filters?
         // Apply filters to project...

         String[] rsFolders = getRevitFileDirectories(version);
         if (rsFolders == null) {
            return null;
         }

         // The version string is what Project.RevitServerVersion is compared against, so a project
         // only matches folders of its own server version.
         String rsVersion = RevitServerInfo.GetVersionString(version);

         IList<RevitFile> modelFolders = retrieveModelFolders(version, rsFolders);
         // Groups by the project name parsed from the first segment of each folder's relative
         // path.
         var modelsByProject = modelFolders.GroupBy(m => m.Project);
         foreach (var p in modelsByProject) {
            string projName = p.Key.ToUpper();
            // Matching ignores case and requires an active project with this version;
            // SingleOrDefault throws if more than one such project shares the name.
            Project rsProject = crawlContext.Projects.SingleOrDefault(x => x.Name.ToUpper() == projName
                                                                         && x.RevitServerVersion == rsVersion
                                                                         && x.Active == true);
            if (rsProject != null) {
               List<FileFilter> filterList = rsProject.FileFilters.ToList();
               _log.Debug("Prior to filtering, models in " + projName + ": " + p.Count()
                          + " (there are " + filterList.Count + " filters)");
               // The filters work on the RevitFile objects themselves; the count after this call
               // reads their Include flags, which is how the filter outcome is read back.
               RevitFileUtilities.PostProcessFileList(ProjectFileFilter.CreateFromDB(filterList), p.ToList());

               var included = p.Count(f => f.Include);
               _log.Debug("After filtering: " + included);
            } else {
               // Usually warns once per project name; with Debug logging enabled the message
               // repeats on every crawl.
               if (!_projectsAlreadyWarnedAbout.Contains(p.Key) || _log.IsDebugEnabled) {
                  _projectsAlreadyWarnedAbout.Add(p.Key);
                  _log.Info("Found model(s) from a project that doesn't appear to exist? Project: " + p.Key);
                  // String.Join formats each RevitFile through its ToString.
                  String fileNames = String.Join(", ", p);
                  _log.Info("Files: " + fileNames);
               }

               // This needs to get un included...
               foreach (RevitFile file in p) {
                  file.Include = false;
               }
            }
         }

         // Materialized so callers get a fixed list rather than a deferred query over the Include
         // flags.
         modelFolders = modelFolders.Where(f => f.Include).ToList();

         return modelFolders;
      }

      /// <summary>
      /// Turns full folder paths into RevitFile entries whose project is the first segment below
      /// the Projects folder. Example: with base "D:\RS\Projects" and folder
      /// "D:\RS\Projects\Tower\Arch\Main.rvt", relativePath is "Tower\Arch\Main.rvt", the first
      /// separator is at index 5, and the project is "Tower".
      /// </summary>
      private IList<RevitFile> retrieveModelFolders(RevitServerInfo.RSVersionEnum version, String[] folders) {
         // we need need to run through all of them and get project names...
         String baseFolder = getRSBaseFolder(version);
         baseFolder = Path.Combine(baseFolder, "Projects");

         List<RevitFile> modelFolders = new List<RevitFile>();
         foreach (String folder in folders) {
            // A cached folder is reused as is, including any Include value left on it by an
            // earlier filtering pass.
            if (_fileDictionary.ContainsKey(folder)) {
               modelFolders.Add(_fileDictionary[folder]);
            } else {
               // A folder shorter than the base cannot lie under it, and taking Substring past its
               // end would throw, so it is logged and skipped.
               if (folder.Length < baseFolder.Length) {
                  _log.Warn("Weird situation attempting to parse folder: " + folder + "  - Base Folder: " + baseFolder);
               } else {
                  // The +1 drops the separator after the base folder; replacing the platform
                  // separator with a backslash makes the result match the backslash form stored in
                  // RevitServerModel.Path.
                  String relativePath = folder.Substring(baseFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');
                  int endProject = relativePath.IndexOfAny(new char[] {'\\', '/'});
                  // No separator means the model folder sits directly in Projects with no project
                  // folder above it; it is skipped and not cached, so the warning recurs on each
                  // crawl.
                  if (endProject < 0) {
                     _log.Warn("A model is potentially in the project folder directly, not a subfolder? " + folder);
                     continue;
                  }
                  String projectName = relativePath.Substring(0, endProject);
                  RevitFile file = new RevitFile {
                     FullPath = folder,
                     Project = projectName,
                     RelativePath = relativePath,
                     Include = true
                  };
                  modelFolders.Add(file);
                  // Only parsed folders are cached; skipped ones are parsed again next time.
                  _fileDictionary.Add(folder, file);
               }
            }
         }

         return modelFolders;
      }

      //Loop for each Revit Server Version....
      private bool crawlFiles(RevitServerInfo.RSVersionEnum version) {
         _log.Debug("Crawling RS Version: " + version);

         IList<Project> projects = new List<Project>();

         String rsVersion = RevitServerInfo.GetVersionString(version);
         bool changed = false;

         using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connectionString)) {
            // List : We need a list of all the appropriate models that exist that need to be crawled... (for a particular version)
            List<int> rsModelIdList = new List<int>();
            // Loads every stored model whose project uses this version; models with no project are
            // absent from this list, so they are neither matched nor deleted here.
            List<RevitServerModel> rsModelsInDb = context.RevitServerModels
                                                         .Where(m => m.Project != null && m.Project.RevitServerVersion == rsVersion).ToList();
            // A null list means no projects folder or no model folders; returning here makes no
            // database change for this version.
            IList<RevitFile> rsModels = getModelFoldersToCrawl(version, context);
            if (rsModels == null) {
               // This class has already determined that no installed rs versions exist...
               return false;
            }

            foreach (RevitFile model in rsModels) {
               string folder = model.RelativePath;
               _log.Debug("Crawling Folder: " + model);
               // Matches by relative path ignoring case; RevitFile.RelativePath and the stored
               // Path are both relative to the Projects folder, which is what makes them
               // comparable.
               RevitServerModel rsModel = rsModelsInDb.Where(m => m.Path.ToUpper() == folder.ToUpper())
                                                      .FirstOrDefault();
               if (rsModel == null) {
                  //If this is new....
                  rsModel = addModel(context, version, model.FullPath);
                  if (rsModel != null) {
                     context.RevitServerModels.InsertOnSubmit(rsModel);

                     changed = true;
                     _log.Info("Found new model: " + rsModel);

                     //Client Activity
                     ActivityItem activity = ActivityItems.getActivityFromNewModel(context, rsModel, true);
                     context.ActivityItems.InsertOnSubmit(activity);
                  }
               } else {
                  // Recording the id keeps this model out of the deletion pass below.
                  rsModelIdList.Add(rsModel.Id);
                  // Update the Model Version, Size, Hash....
                  checkModelUpdate(version, rsModel, model.FullPath);

                  // GetModifiedMembers compares the tracked original values with the current ones,
                  // so it lists exactly the columns checkModelUpdate changed on this row.
                  ModifiedMemberInfo[] modifiedMembers = context.RevitServerModels.GetModifiedMembers(rsModel);
                  if (modifiedMembers != null && modifiedMembers.Length > 0) {
                     // Seem to be getting some sort of record every day that it is updating, but it can't seem to find
                     // what has changed on submit...  So, we have to rely on our counts...
                     changed = true;
                     // A change limited to RevitBuild is logged but produces no activity item; any
                     // other column change is reported as a new model version.
                     if (modifiedMembers.Length == 1 && modifiedMembers[0].Member.Name == "RevitBuild") {
                        _log.Info("Updating only the RevitBuild for this model: " + rsModel.Path);
                     } else {
                        _log.Info("Found new model version for: " + model);

                        //Client Activity
                        ActivityItem activity = ActivityItems.getActivityFromNewModel(context, rsModel, false);
                        context.ActivityItems.InsertOnSubmit(activity);
                     }
                  }
               }
            }

            if (rsModelsInDb != null) {
               //Now check for any models that may have been deleted....
               foreach (var model in rsModelsInDb) {
                  // Any stored model not matched this crawl is treated as removed. Because
                  // matching only runs over folders that survived filtering, a model whose folder
                  // is now excluded by a filter or whose project is inactive is deleted here as
                  // well.
                  if (!rsModelIdList.Contains(model.Id)) {
                     //Then This model must no longer exist, mark it as deleted...
                     _log.Info("The following model appears to have been removed? " + model.Path);
                     ActivityItem activity = new ActivityItem {
                        DateStamp = DateTime.UtcNow,
                        Type = "Deletion",
                        Message = "The file: " + model.Path + " has been deleted..."
                     };

                     //Make an attempt to associate it with a project...
                     Project proj = getProjectFromModel(context, model);
                     if (proj != null) {
                        activity.ProjectId = proj.Id;
                     }

                     context.ActivityItems.InsertOnSubmit(activity);

                     // First we need to find any and delete them.... (LocalId FK)
                     if (model.LocalServerFiles != null) {
                        foreach (var local in model.LocalServerFiles) {
                           context.LocalServerFiles.DeleteOnSubmit(local);
                        }
                     }
                     // The model's local server files are queued for deletion before the model
                     // itself.
                     context.RevitServerModels.DeleteOnSubmit(model);

                     changed = true;
                  }
               }
            }

            // Every active project of this version gets the scan time, and having any such project
            // is enough to force a submit.
            projects = context.Projects.Where(x => x.RevitServerVersion == rsVersion && x.Active == true)
                              .ToList();
            if (projects.Count > 0) {
               changed = true;
               foreach (Project p in projects) {
                  p.LastScanDate = DateTime.UtcNow;
               }
            }

            if (changed) {
               try {
                  // ContinueOnConflict attempts every pending change and collects all conflicts
                  // before throwing, so the log below can list each conflicting object.
                  context.SubmitChanges(ConflictMode.ContinueOnConflict);
               } catch (ChangeConflictException cce) {
                  String msg = cce.Message;
                  _log.Error("Concurrency error when submitting model changes", cce);

                  _log.Error("The following objects are in conflict:");
                  foreach (ObjectChangeConflict conflict in context.ChangeConflicts) {
                     _log.Error("  - " + conflict.Object);
                  }

                  foreach (ObjectChangeConflict conflict in context.ChangeConflicts) {
                     // Resolve() keeps the context's current values and resets the original
                     // values; changed is still returned as true when the submit fails.
                     conflict.Resolve();
                  }
               } catch (Exception e) {
                  // Any other submit failure is logged and swallowed; the method still returns the
                  // changed flag.
                  _log.Error("Exception when submitting changes!", e);
               }
            }
         }

         return changed;
      }

      /// <summary>
      /// Reads the stored version number before updateVersionInfo can overwrite it, so the history
      /// passed on covers exactly the versions added since the last crawl. When updateVersionInfo
      /// returns false, nothing else on the model is touched.
      /// </summary>
      private void checkModelUpdate(RevitServerInfo.RSVersionEnum version, RevitServerModel model, String folder) {
         int oldVersionNumber = model.VersionNumber;
         if (!updateVersionInfo(model, folder)) {
            return;
         }

         // The recent history only feeds a build-change notification if one is sent.
         IList<ModelHistoryInfo> recentChanges = RSCheckFiles.getModelHistorySince(folder, oldVersionNumber);

         updateRevitVersion(version, model.Project, model, folder, true, recentChanges);
      }

      /// <summary>
      /// Builds a new, unsaved model row for a folder, or returns null when updateVersionInfo finds
      /// nothing usable yet. LastModified starts at the smallest SQL datetime as a marker: a new
      /// model has no RevitBuild, so updateVersionInfo returns true even when no newer version sets
      /// the date, and the check below then replaces the marker with the current UTC time.
      /// </summary>
      private RevitServerModel addModel(TaskDataClassesDataContext context, RevitServerInfo.RSVersionEnum version, String folder) {
         String relativePath = extractRelativePath(version, folder);

         RevitServerModel model = new RevitServerModel {
            Path = relativePath,
            LastModified = System.Data.SqlTypes.SqlDateTime.MinValue.Value
         };

         // Projects are matched by name only, ignoring case and version and requiring Active; with
         // no match ProjectId stays unset.
         string projectName = model.GetProject();
         Project project = context.Projects
                                  .FirstOrDefault(p => p.Name.ToLower() == projectName.ToLower() && p.Active == true);
         if (project != null) {
            model.ProjectId = project.Id;
         }

         if (!updateVersionInfo(model, folder)) {
            return null;
         }

         // Passing false means no build-change notification is sent for a model's first build.
         updateRevitVersion(version, project, model, folder, false);
         if (model.LastModified <= System.Data.SqlTypes.SqlDateTime.MinValue.Value) {
            _log.Debug("Last Modified Date for " + model + " not found. Using NOW");
            model.LastModified = DateTime.UtcNow;
         }

         return model;
      }

      /// <summary>
      /// Chooses the stream layout from the enum's ordering: anything below RS2012 gets First,
      /// RS2012 gets HaveTransmissionDataStream, and RS2013 and later get
      /// HaveProjectInformationStream. Example: RS2020 passes both later checks and ends with
      /// HaveProjectInformationStream.
      /// </summary>
      private static RVTReader.RVT.DataFormatVersion getRSDataFormatVersion(RevitServerInfo.RSVersionEnum revitVersion) {
         RVTReader.RVT.DataFormatVersion dataVersion = RVTReader.RVT.DataFormatVersion.First;
         if (revitVersion >= RevitServerInfo.RSVersionEnum.RS2012) {
            dataVersion = RVTReader.RVT.DataFormatVersion.HaveTransmissionDataStream;
         }
         if (revitVersion >= RevitServerInfo.RSVersionEnum.RS2013) {
            dataVersion = RVTReader.RVT.DataFormatVersion.HaveProjectInformationStream;
         }
         // Just so I sleep at night... check to ensure that the server is greater than 2013
         if (revitVersion > RevitServerInfo.RSVersionEnum.RS2013) {
            // It should have the same data format version
            dataVersion = RVTReader.RVT.DataFormatVersion.HaveProjectInformationStream;
         }
         return dataVersion;
      }

      /// <summary>
      /// Reads basic file info from the model folder's Data subfolder; any exception is logged as a
      /// warning and null is returned, which makes the caller skip the version and build fields
      /// from this source.
      /// </summary>
      private BasicFileInfo getBasicFileInfoRS(String rvtFolder, RevitServerInfo.RSVersionEnum revitVersion) {
         try {
            String dataFolder = Path.Combine(rvtFolder, "Data");

            ModelBasicFileInfoStream stream = new ModelBasicFileInfoStream(getRSDataFormatVersion(revitVersion));
            return stream.ReadFromModelDataFolder(dataFolder);
         } catch (Exception e) {
            _log.Warn("Unable to read RS basic file info for " + revitVersion + ": " + rvtFolder, e);
         }
         return null;
      }

      /// <summary>
      /// Fills RevitVersion, RevitBuild and ExternalId from two sources: basic file info first,
      /// then the model.rvt file. A value found in model.rvt overrides the RevitVersion taken from
      /// basic file info. A build-change notification needs a previously stored build that differs
      /// from the new one, the setting enabled and a notifications object.
      /// </summary>
      private void updateRevitVersion(RevitServerInfo.RSVersionEnum version,
                                      Project p,
                                      RevitServerModel model,
                                      string folder,
                                      bool sendBuildChanges,
                                      IList<ModelHistoryInfo> changes = null) {
         // Base project info...
         BasicFileInfo info = getBasicFileInfoRS(folder, version);
         if (info != null) {
            model.RevitVersion = info.RevitVersion;
            if (sendBuildChanges) {
               // The Revit Build really only changes if things have changed...  And when it does, we want to trap it.  
               if (!String.IsNullOrEmpty(model.RevitBuild) && !BasicFileInfo.IsBuildTheSame(model.RevitBuild, info.BuildVersion)
                   && _settings.GetBool("Send Build Change Notifications", true)
                   && _notifications != null) {
                  // That combined with the BasicFileInfo.IsBuildTheSame should protect us from getting the 
                  //   initial record daily....
                  _notifications.SendBuildChangeNotifications(p,
                                                              new[] {
                                                                  new BuildChangeNotification {
                                                                          Filename = model.Path,
                                                                          OldBuild = model.RevitBuild,
                                                                          NewBuild = info.BuildVersion,
                                                                          FileInfo = info,
                                                                          RecentChanges = changes
                                                                  }
                                                              });
               }
               _log.Info("Model: " + model.Path + " has a new Revit Build: " + info.BuildVersion
                         + " . Previous Build was " + model.RevitBuild);
            }
            // Overwritten only after the comparison above, so the notification carries the old
            // build as OldBuild.
            model.RevitBuild = info.BuildVersion;
            _log.Debug("BasicFileInfo for: " + folder + " Central Id: " + info.CentralIdentity.IdentityGUID.GUID);
         }

         // Old approach for 2011 - uses the model.rvt
         String revitVersion, guid;
         // Runs whether or not basic file info was found, so a folder with only a model.rvt still
         // gets version and GUID.
         getRevitInfoOldStyle(folder, out revitVersion, out guid);
         if (!String.IsNullOrEmpty(revitVersion)) {
            model.RevitVersion = revitVersion;
         }
         if (!String.IsNullOrEmpty(guid)) {
            model.ExternalId = guid;
         }
      }

      /// <summary>
      /// Reads version and GUID from a model.rvt XML file in the folder; both stay null when the
      /// file is absent. A zero-length file maps straight to "2011". Malformed XML makes Load
      /// throw, and that exception is not caught here.
      /// </summary>
      private void getRevitInfoOldStyle(string folder, out String version, out String guid) {
         version = null;
         guid = null;

         string modelRvt = Path.Combine(folder, "model.rvt");
         if (File.Exists(modelRvt)) {
            // Prior to 2011 or so, we were saving Revit's Model.RVT file into the Revit Server folders.
            // We start to see some 0 length files in revit 2011 and beyond... so we'll assume its from then on. 
            FileInfo checkInfo = new FileInfo(modelRvt);
            if (checkInfo.Length == 0) {
               version = "2011";
               return;
            }
            // This is a general approach....
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            doc.XmlResolver = null;
            doc.Load(modelRvt);
            // Example: DataFormatVersion "HaveProjectInformationStream" with ProductReleaseVersion
            // "Version2019" yields "2019"; an unknown release text leaves "2013", and an unknown
            // format leaves version null.
            XmlNode node = doc.SelectSingleNode("/CentralModel/DataFormatVersion");
            if (node != null) {
               if (node.InnerText == "HaveTransmissionDataStream") version = "2012";
               if (node.InnerText == "HaveProjectInformationStream") {
                  version = "2013";
                  node = doc.SelectSingleNode("/CentralModel/ProductReleaseVersion");
                  if (node != null) {
                     if (node.InnerText == "Version2014") version = "2014";
                     if (node.InnerText == "Version2015") version = "2015";
                     if (node.InnerText == "Version2016") version = "2016";
                     if (node.InnerText == "Version2017") version = "2017";
                     if (node.InnerText == "Version2018") version = "2018";
                     if (node.InnerText == "Version2019") version = "2019";
                     if (node.InnerText == "Version2020") version = "2020";
                     if (node.InnerText == "Version2021") version = "2021";
                     if (node.InnerText == "Version2022") version = "2022";
                     if (node.InnerText == "Version2023") version = "2023";
                     if (node.InnerText == "Version2024") version = "2024";
                  }
               }
            }
            // ModelIdentity is preferred; PermissionsIdentity is read only when ModelIdentity is
            // absent.
            node = doc.SelectSingleNode("/CentralModel/ModelIdentity");
            if (node != null) {
               guid = node.InnerText;
            } else {
               // I don't think this exists in 2012+ - but let's leave it...
               node = doc.SelectSingleNode("/CentralModel/PermissionsIdentity");
               if (node != null) {
                  guid = node.InnerText;
               }
            }
         }
      }
      /// <summary>
      /// Produces the same relative form as retrieveModelFolders, starting at the project folder.
      /// Example: base "D:\RS" and folder "D:\RS\Projects\Tower\Main.rvt" give
      /// "Projects\Tower\Main.rvt", and the prefix check strips that to "Tower\Main.rvt", which is
      /// what crawlFiles compares against.
      /// </summary>
      private String extractRelativePath(RevitServerInfo.RSVersionEnum version, String folder) {
         String baseFolder = getRSBaseFolder(version);
         String relativePath = folder.Substring(baseFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');

         //Originally some sort of strange path problem... Not sure why it was done this weird way, or if its not done on asynchronousOps...
         //Fix 1/14/2014 - I think this should not have been throwing an error... but it was!
         if (relativePath.ToUpper().StartsWith("Projects".ToUpper())) {
            relativePath = relativePath.Substring("Projects".Length + 1);
         }
         return relativePath;
      }

      /// <summary>
      /// Returns the stored location for the version, or an empty string for a version with no
      /// field.
      /// </summary>
      private String getRSBaseFolder(RevitServerInfo.RSVersionEnum version) {
         String baseFolder = String.Empty;
         if (version == RevitServerInfo.RSVersionEnum.RS2012) {
            baseFolder = _revitServer2012FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2013) {
            baseFolder = _revitServer2013FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2014) {
            baseFolder = _revitServer2014FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2015) {
            baseFolder = _revitServer2015FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2016) {
            baseFolder = _revitServer2016FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2017) {
            baseFolder = _revitServer2017FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2018) {
            baseFolder = _revitServer2018FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2019) {
            baseFolder = _revitServer2019FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2020) {
            baseFolder = _revitServer2020FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2021) {
            baseFolder = _revitServer2021FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2022) {
            baseFolder = _revitServer2022FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2023) {
            baseFolder = _revitServer2023FileLocation;
         }
         if (version == RevitServerInfo.RSVersionEnum.RS2024) {
            baseFolder = _revitServer2024FileLocation;
         }
         return baseFolder;
      }

      /// <summary>
      /// Returns true when the caller should refresh the model: a newer version whose files are all
      /// present (date, version, user and size are copied first), no RevitBuild yet, or a changed
      /// model GUID. Returns false when Model.db3 is missing, has no history, or the newer version
      /// is incomplete. Example: stored version 12, history at 14, a listed file missing: false,
      /// the model is untouched, and the next crawl tries again.
      /// </summary>
      private bool updateVersionInfo(RevitServerModel model, String folder) {
         // First, check our connected rvt database (v3+)
         String dataFile = Path.Combine(folder, @"Data\Model.db3");
         if (File.Exists(dataFile)) {
            ModelHistoryInfo info = RSCheckFiles.getLastModelHistory(dataFile);
            if (info != null) {
               // Check for a newer version...
               if (info.VersionNumber > model.VersionNumber) {
                  // New Version found!
                  _log.Info("Model: " + model.Path + " Existing Version:" + model.VersionNumber
                            + " new version: " + info.VersionNumber);

                  if (!testForAllFiles(info, folder)) {
                     _log.Debug("We do not yet have all of the files for " + model.Path);
                     return false;
                  }

                  // The date passes through checkDateTimeRange with a callback that logs any
                  // message it produces at Info.
                  model.LastModified =
                      FileDetails.checkDateTimeRange(info.Date, msg => _log.Info(msg));
                  // Only reached once all files are confirmed, so the stored version number never
                  // points at an incomplete version.
                  model.VersionNumber = info.VersionNumber;
                  model.LastModifiedBy = info.UserName;
                  model.ModelSize = info.Size;

                  return true;
               }
               // If the version number is the same, but we are missing all the important info
               if (String.IsNullOrEmpty(model.RevitBuild)) {
                  _log.Debug("There is not yet RevitBuild information for model, so we will update: " + folder);
                  return true;
               }

               // Only reached when the version is not newer and a build is already stored, so the
               // GUID check is the last reason to refresh.
               String revitVersion, guid;
               getRevitInfoOldStyle(folder, out revitVersion, out guid);
               if (!String.IsNullOrEmpty(guid) && guid != model.ExternalId) {
                  _log.Info("For model: " + folder + ", the Model Guid has changed to: " + guid);
                  return true;
               }
            }
         } else {
            _log.Debug("DataFile: " + dataFile + " does not exist (yet). Ignore for now!");
         }
         return false;
      }

      /// <summary>
      /// Returns the directories named with an .rvt extension anywhere under the version's Projects
      /// folder, or null when that folder is missing or holds none, so callers can tell "nothing to
      /// crawl" from an empty result.
      /// </summary>
      private String[] getRevitFileDirectories(RevitServerInfo.RSVersionEnum version) {
         String revitServerFileLocation = null;
         if (version == RevitServerInfo.RSVersionEnum.RS2012)
            revitServerFileLocation = _revitServer2012FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2013)
            revitServerFileLocation = _revitServer2013FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2014)
            revitServerFileLocation = _revitServer2014FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2015)
            revitServerFileLocation = _revitServer2015FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2016)
            revitServerFileLocation = _revitServer2016FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2017)
            revitServerFileLocation = _revitServer2017FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2018)
            revitServerFileLocation = _revitServer2018FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2019)
            revitServerFileLocation = _revitServer2019FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2020)
            revitServerFileLocation = _revitServer2020FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2021)
            revitServerFileLocation = _revitServer2021FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2022)
            revitServerFileLocation = _revitServer2022FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2023)
            revitServerFileLocation = _revitServer2023FileLocation;
         if (version == RevitServerInfo.RSVersionEnum.RS2024)
            revitServerFileLocation = _revitServer2024FileLocation;

         // The stored location is treated as a base; models are listed from its Projects
         // subfolder.
         revitServerFileLocation = Path.Combine(revitServerFileLocation, "Projects");
         if (!Directory.Exists(revitServerFileLocation)) {
            // There is probably no models - so this is actually okay...
            String msg = "No projects folder exists yet for " + version + " ... Skipping Crawl!";
            // Logged at Info once per instance, then at Debug on later crawls.
            if (_alreadyReportedErrors.Contains(msg)) {
               _log.Debug(msg);
            } else {
               _log.Info(msg);
               _alreadyReportedErrors.Add(msg);
            }
            return null;
         }
         String[] revitFolders = Directory.GetDirectories(revitServerFileLocation, "*.rvt",
                                                                  SearchOption.AllDirectories);
         if (revitFolders == null || revitFolders.Length == 0) {
            return null;
         }
         return revitFolders;
      }

      /// <summary>
      /// Checks that every file named in the version's pipe-separated ListOfFiles exists in the
      /// Data folder. A missing file is tolerated when a later version of it exists, or it is a
      /// contents file, a check file or an oddly named file; any other missing file makes the
      /// result false. Example: "a.dat|b.dat|" gives three entries, and the empty last one is
      /// skipped.
      /// </summary>
      private bool testForAllFiles(ModelHistoryInfo info, String folder) {
         String[] files = info.ListOfFiles.Split('|');
         String dataFolder = Path.Combine(folder, "Data");
         List<String> missingFiles = new List<String>();
         // Counts tolerated oddly named files within this call only; each warning shows the count
         // before that file is added.
         int ab = 0;
         foreach (String file in files) {
            if (file.Trim() == String.Empty) {
               continue;
            }
            if (!File.Exists(Path.Combine(dataFolder, file))) {
               String latestFile = RSCheckFiles.getLatestFileVersion(file, info);
               if (latestFile != file && File.Exists(Path.Combine(dataFolder, latestFile))) {
                  _log.Debug("In Revit Server File: " + folder + " could not find " + file + "but found instead later referenced version " + latestFile);
                  // We don't actually have to download this older version unless it's currently be updated - but that seems rare - we'll just assume we have it...
               } else {
                  if (RSCheckFiles.isAContentsFile(file)) {
                     _log.Debug("File is missing, but it's a contents file: " + file + " so we'll let it slide...");
                  } else {
                     if (RSCheckFiles.isACheckFile(file)) {
                        _log.Debug("In Revit Server File: " + folder + " found reference to missing check file: " + file + " - letting it slide.");
                     } else {
                        if (RSCheckFiles.fileIsAnOddName(file)) {
                           _log.Warn("Looking for " + file + " in " + folder + " but think we'll let it pass because it's an oddball? # of oddballs: " + ab);
                           ab++;
                        } else {
                           missingFiles.Add(file);
                        }
                     }
                  }
               }
            }
         }
         // The missing names and the Data folder's actual files are logged so the gap can be
         // compared by hand; the model stays at its old version until a later crawl finds
         // everything.
         if (missingFiles.Count > 0) {
            String msg = missingFiles.Count + " file(s) from new version " + info.VersionNumber
                         + " were not yet present on the server. Files: ";
            String msgFiles = String.Join("|", missingFiles);
            msg += msgFiles;
            _log.Info(msg);
            String[] actualFiles = Directory.GetFiles(dataFolder);
            if (actualFiles == null || actualFiles.Length == 0) {
               _log.Info("Actual Files: NONE!");
            } else {
               String actualMsg = "Actual Files: ";
               foreach (var file in actualFiles) {
                  actualMsg += file + "|";
               }
               _log.Debug(actualMsg);
            }

            return false;
         }
         return true;
      }

      /// <summary>
      /// Matches on name only, ignoring case, version and active state; SingleOrDefault throws if
      /// more than one project shares the name.
      /// </summary>
      private Project getProjectFromModel(TaskDataClassesDataContext context, RevitServerModel model) {
         string projectName = model.GetProject();
         return context.Projects.Where(p => p.Name.ToUpper() == projectName.ToUpper())
                       .SingleOrDefault();
      }


      /// <summary>
      /// Uses the same filtered folder list as the crawl, so only folders of active, matching
      /// projects that pass their filters are measured. The groups come only from projects that
      /// matched there, so the project lookup below repeats that match. A file whose size read
      /// fails or returns false is skipped; other files in the project are still checked.
      /// </summary>
      private void checkForLargeSupportFiles(RevitServerInfo.RSVersionEnum version) {
         using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connectionString)) {
            IList<RevitFile> modelFoldersToScan = getModelFoldersToCrawl(version, context);
            if (modelFoldersToScan == null) {
               return;
            }
            String rsVersion = RevitServerInfo.GetVersionString(version);

            // We don't really need this for each project, but it is a minor cost to investigate it each each time...
            Int64 maxSupportFileSizeInBytes = _settings.GetInt("Support File Trigger Size", 100) * 1000000L;

            var modelsByProject = modelFoldersToScan.GroupBy(m => m.Project);
            foreach (var p in modelsByProject) {
               string projName = p.Key.ToUpper();
               Project rsProject = context.Projects.SingleOrDefault(x => x.Name.ToUpper() == projName
                                                                            && x.RevitServerVersion == rsVersion
                                                                            && x.Active == true);
               List<RevitFile> suspectFiles = new List<RevitFile>();
               foreach (RevitFile file in p.ToList()) {
                  Int64 modelSize = 0;
                  Int64 supportSize = 0;
                  try {
                     _log.Debug("Checking support file size of: " + file.FullPath);
                           
                     // The same data format rule as basic file info decides how the folder's
                     // storage is read; sizes come back through the out parameters.
                     if (RevitServerStorageInfo.GetRevitServerModelSize(getRSDataFormatVersion(version), 
                                                                        file.FullPath, 
                                                                        out modelSize, 
                                                                        out supportSize)) {
                        if (supportSize > maxSupportFileSizeInBytes) {
                           _log.Debug("Support File Size Issue: " + file.FullPath + ": Model: " + modelSize + " Support: " + supportSize);
                           // Sizes are stored on the RevitFile only for files over the limit, so
                           // the notification can report them.
                           file.ModelFileSize = modelSize;
                           file.SupportFileSize = supportSize;
                           suspectFiles.Add(file);
                        } else {
                           _log.Debug("Support File is Fine: " + file.RelativePath + ": Model: " + modelSize + " Support: " + supportSize);
                        }
                     }
                  } catch (Exception e) {
                     _log.Info("Error attempting to get support file size of: " + file.FullPath + " Exception: " + e.GetType().Name
                               + ": " + e.Message);
                  }
               }

               // One notification per project carries all of its oversized models and the limit
               // used.
               if (suspectFiles.Count > 0) {
                  _log.Info("Project: " + projName + " has " + suspectFiles.Count +
                            " model(s) which have large support file size. Sending warnings to coordinators.");
                  if (_notifications != null) {
                     _notifications.SendLargeSupportNotifications(rsProject, suspectFiles, maxSupportFileSizeInBytes);
                  }
               }
            }
         }
      }
   }
}
