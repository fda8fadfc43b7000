/*
 * Finds changes in a Dalrafen project by comparing its tracked files with the model records stored
 * in the database for its linked BIM 360 / ACC project. The monitor is exported through MEF.
 * Initialize must run first to set the connection string. Crawl then passes each model through
 * token, filter, shared/consumed, uploaded-type and working-directory checks, matches the
 * remaining models to tracked files by ExternalId, and writes added, modified and removed files
 * into the caller's ProjectChanges. The project's settings dictionary, via "Hide Shared/Consumed
 * in BIM360" and "Include Uploaded Models", decides whether two of those checks exclude anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Dalrafen.IProjectMonitor;
using Telsavia.Tasks.ProjectServices;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
    /// <summary>
    /// The ProjectName metadata lets the importer choose this monitor by the name in _name.
    /// </summary>
    [Export(typeof(IProjMonitor))]
    [ExportMetadata("ProjectName", _name)]
    public class BIM360Monitor : IProjMonitor
    {
        /// <summary>
        /// _name serves as the export metadata, as Name, and, in upper case, as
        /// DatabaseProjectLookup.
        /// </summary>
        private const string _name = "BIM360DOCS" ;
        private const string _productName = "BIM 360 Next Gen";

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _connStr;
        private double _crawlInterval = 5.0;

        private bool _useParallelScan = true;
        public bool UseParallelProjectScan
        {
            get { return _useParallelScan; }
            set { _useParallelScan = value; }
        }

        /// <summary>
        /// These capabilities are fixed: no watch events, no user change history (the setter is
        /// ignored), and one Revit version for every model.
        /// </summary>
        public bool HasWatchEvents { get { return false; } }
        public bool CollectUserChangeHistory { get { return false; } set { } }
        public bool AllProjectIsOneRevitVersion { get { return true; } }
        public double CrawlInterval
        {
            get { return _crawlInterval; }
            set { _crawlInterval = value; }
        }
        public string DatabaseProjectLookup { get { return _name.ToUpper(); } }
        public string Name { get { return _name; } }

        /// <summary>
        /// Returns false only for a missing connection string or a null changes object. It returns
        /// true after a scan, including when the project link is gone. The lists on changes are
        /// created only when the first entry is added, so the caller must allow them to be null.
        /// </summary>
        public bool Crawl(ProjectData projData, ref ProjectChanges changes)
        {
            if (string.IsNullOrEmpty(_connStr))
            {
                _log.Error("The ACC / BIM 360 second scan monitor has no connection string!");
                return false;
            }

            if (changes == null)
            {
                _log.Error($"The project {projData.ProjectName} has no return project changes object!");
                return false;
            }

            using (var dm = new TaskDataClassesDataContext(_connStr))
            {
                // The link goes through SkyscraperId equal to ExternalProjectId. If no record is
                // found, the project is flagged as deleted and no file lists are touched.
                var project = dm.SkyscraperProjects.FirstOrDefault(sp => sp.SkyscraperId == projData.ExternalProjectId);
                if (project == null)
                {
                    _log.Warn($"The project {projData.ProjectName} has lost its connection to the corresponding BIM360 Project!");
                    _log.Debug($"BIM 360 Next Gen id {projData.ExternalProjectId}");

                    changes.projectDeleted = true;
                }
                else
                {
                    // A working directory that starts with \\ turns off the working-directory test
                    // further down, so every model that passes the other checks is included.
                    var relativeWorkingDirectory = !string.IsNullOrEmpty(projData.WorkingDirectory) && projData.WorkingDirectory.StartsWith(@"\\");
                    if (relativeWorkingDirectory)
                    {
                        _log.Info("Project working directory is a UNC Path for a BIM360 Project. All files will be added to the project.");
                    }

                    // This is keyed by model name, so a later model with the same name overwrites
                    // the token id recorded for it.
                    var filesByMissingOauthToken = new Dictionary<string, int>();
                    // This list and the next hold distinct folder paths, not model names, so their
                    // counts and samples are of folders.
                    var fileBySharConsumedInBIM360 = new List<string>();
                    var fileByPreventUpload = new List<string>();
                    // Holds the Ids of tracked files matched in this scan; every tracked file left
                    // out of it is reported as removed afterwards.
                    var foundExistingDalrafenWideNames = new List<int>();
                    var modelCount = 0;
                    // Checks run in this order: token, filter, shared/consumed, uploaded, working
                    // directory. A model skipped by any of them never reaches
                    // foundExistingDalrafenWideNames. A file already tracked but skipped now is
                    // therefore reported as removed in the loop after this one.
                    foreach (var model in project.SkyscraperProjectModels)
                    {
                        FileDetails projFile = null;
                        _log.Debug($"Examining model {++modelCount}/{project.SkyscraperProjectModels.Count} - {model.Name}");
                        // For example, FullPath "Project Files\Arch" and Name "A.rvt" give
                        // "Project Files\Arch\A.rvt". The filter below sees it as "Project
                        // Files/Arch/A.rvt".
                        var relativeFilePath = System.IO.Path.Combine(model.FullPath, model.Name);
                        var viewableUrn = FileDetails.getFileViewableUrn(model.ModelId, model.Version, project.HubRegion);

                        if (!projData.PassesOAuthTest(model.OauthTokenId))
                        {
                            // A null token id is recorded as 0.
                            filesByMissingOauthToken[model.Name] = model.OauthTokenId.GetValueOrDefault();
                            continue;
                        }

                        if (!projData.PassesFilter(relativeFilePath.Replace('\\', '/')))
                        {
                            _log.Debug($"Model name did not pass filter: {relativeFilePath}");
                            continue;
                        }

                        // An empty FullPath passes this check and the uploaded-type check, so only
                        // the working-directory test can exclude such a model.
                        if (!passesWorkSharedConsumedCheck(model.FullPath, projData))
                        {
                            if (!fileBySharConsumedInBIM360.Contains(model.FullPath))
                            {
                                fileBySharConsumedInBIM360.Add(model.FullPath);
                            }
                            continue;
                        }

                        if (!passesIncludeUploadedModelsCheck(model.FullPath, model.ModelType, projData))
                        {
                            if (!fileByPreventUpload.Contains(model.FullPath))
                            {
                                fileByPreventUpload.Add(model.FullPath);
                            }
                            continue;
                        }

                        // Skipped when the working directory is a UNC path.
                        if (!relativeWorkingDirectory && projData.IsInTheWorkingDirectory(model.FullPath) == false)
                        {
                            if (string.IsNullOrEmpty(model.FullPath))
                            {
                                _log.Warn($"Model full path for {model.Name} is empty.  Can not find in the working directory '{projData.WorkingDirectory}' for project '{projData.ProjectName}'!");
                            }
                            else
                            {
                                _log.Debug($"Model full path '{model.FullPath}' is not in the working directory '{projData.WorkingDirectory}' for project '{projData.ProjectName}'");
                            }
                            continue;
                        }

                        // try to link by unique id, the Model Number is really the Id!
                        
                        projFile = projData.Files.FirstOrDefault(m => m.ExternalId == model.ModelId);
                        
                        
                        // These bits are ORed into change and cast to ProjectChanges.ModifiedType,
                        // so each number is read as that enum's member with the same value.
                        const int revitDetails = 2;
                        const int name = 4;
                        const int versionNumber = 16;
                        const int revitVersion = 32;
                        const int filesize = 64;

                        // A model is matched to a tracked file only by ExternalId, so a renamed or
                        // moved model stays the same file and is not an add plus a delete.
                        if (projFile == null)
                        {
                            _log.Debug($"Detected new BIM 360 Next Gen model {model.Name} in Dalrafen project: {projData.ProjectName}");
                            if (changes.addedFiles == null)
                            {
                                changes.addedFiles = new List<FileDetails>();
                            }

                            // The path includes the folder only when IsBIM360 is true, and it is
                            // built the same way as rename below so that later scans compare like
                            // with like.
                            var nf = new FileDetails()
                            {
                                LastModifiedBy = string.Empty, // the file version details don't include this field
                                RevitVersion = projData.RevitVersion,
                                VersionNumber = model.Version,
                                RelativePath = BIM360Helper.IsBIM360(project.SkyscraperId, project.HubType) 
                                ? System.IO.Path.Combine(model.FullPath, model.Name)
                                : model.Name,
                                LastModifiedDateTime = model.LastUpdated.Value,
                                ExternalId = model.ModelId,
                                Size = model.Size,
                                ViewableUrn = viewableUrn
                            };

                            changes.addedFiles.Add(nf);
                        }
                        else
                        {
                            // Recording the Id keeps this file out of the removal pass, even if
                            // nothing about it changed.
                            foundExistingDalrafenWideNames.Add(projFile.Id);

                            var rename = BIM360Helper.IsBIM360(project.SkyscraperId, project.HubType) 
                                ? System.IO.Path.Combine(model.FullPath, model.Name)
                                : model.Name;
                            
                            var change = 0;

                            // The stored version is compared with the project's single Revit
                            // version, so changing the project's version flags every model.
                            if (projFile.RevitVersion != projData.RevitVersion)
                            {
                                change |= revitVersion;
                            }

                            // If LastUpdated is null, the lifted comparison is false and no flag
                            // is set.
                            if (projFile.LastModifiedDateTime < model.LastUpdated)
                            {
                                _log.Debug($"Detected model {model.Name} change. Old: {projFile.LastModifiedDateTime} New: {model.LastUpdated}");
                                change |= revitDetails;
                            }

                            // A new viewable URN sets the same versionNumber bit as a version
                            // change.
                            if (projFile.ViewableUrn != viewableUrn)
                            {
                                change |= versionNumber; // there is no metric on ViewableUrn updates
                            }

                            if (projFile.VersionNumber != model.Version)
                            {
                                change |= versionNumber;
                            }

                            // due to the addition of relative paths and this code being at the bottom
                            // renames with existing Projects may be lost, but it is assumed that a 
                            // relative path (eg. Models/xxx instead of /xxx) would be a constant
                            // hence added as a new
                            if (projFile.RelativePath.ToUpper() != rename.ToUpper())
                            {
                                // The paths are compared in upper case, so "models/A.rvt" and
                                // "Models/a.rvt" count as the same path and are not flagged here.
                                _log.Debug($"Detected model renamed in project: {projData.ProjectName} Old: {projFile.RelativePath} New: {rename}");
                                change |= name;
                            }

                            // get small updates
                            if (projFile.Size != model.Size)
                            {
                                change |= filesize;
                            }

                            // For example, a new version and a new size give 16 | 64 = 80, so the
                            // file is listed once with both bits set.
                            if (change > 0)
                            {
                                _log.Debug($"Detected modified model: {$"{rename}-{model.ModelId}"}");
                                if (changes.modifiedFiles == null)
                                {
                                    changes.modifiedFiles = new Dictionary<FileDetails, ProjectChanges.ModifiedType>();
                                }

                                // update all fields to get a more complete delta
                                var updatedFile = new FileDetails()
                                {
                                    LastModifiedBy = string.Empty, // the file version details don't include this field
                                    RevitVersion = projData.RevitVersion,
                                    VersionNumber = model.Version,
                                    RelativePath = rename,
                                    LastModifiedDateTime = model.LastUpdated ?? projFile.LastModifiedDateTime,
                                    ExternalId = model.ModelId,
                                    Size = model.Size,
                                    ViewableUrn = viewableUrn
                                };

                                // The entry holds the model's new values, and it keeps the old
                                // modified time when the model has none.
                                changes.modifiedFiles.Add(updatedFile, (ProjectChanges.ModifiedType) change);
                            }
                        }
                    }

                    // This only logs: models exist but none were matched or added, which usually
                    // means the filters excluded them all.
                    if (foundExistingDalrafenWideNames.Count == 0)
                    {
                        if (changes.addedFiles == null || changes.addedFiles.Count == 0)
                        {
                            if (project.SkyscraperProjectModels.Any())
                            {
                                _log.DebugFormat("Found {0} project models but none matched or added {1}.  Check file filters.", 
                                    project.SkyscraperProjectModels.Count, 
                                    string.Join(",", project.SkyscraperProjectModels.Select(x => x.Name)));
                            }
                        }
                    }

                    foreach (var cd in projData.Files)
                    {
                        // A tracked file with an Id of 0 or less is never removed. All others are
                        // removed if no model matched them, including files whose models were
                        // skipped by a check above, and every file when the project has no models.
                        if (cd.Id > 0 && !foundExistingDalrafenWideNames.Contains(cd.Id))
                        {
                                // not yet sure if this is a bug within revit-journaler
                                // for now assume this is a delete
                                if (changes.removedFiles == null)
                                {
                                    changes.removedFiles = new List<FileDetails>();
                                }

                            changes.removedFiles.Add(cd);
                        }
                    }
                    
                    // Logs at most ten samples, each as "name - tokenId".
                    if (filesByMissingOauthToken.Count > 0)
                    {
                        _log.Info($"Found {filesByMissingOauthToken.Count} models in project '{projData.ProjectName}' that are on a different token. This is likely because there are two projects pointing to the same ACC source project. Sample set: {string.Join(",", filesByMissingOauthToken.Take(10).Select(x => x.Key + " - " + x.Value.ToString()))}");
                    }
                    
                    if (fileBySharConsumedInBIM360.Count > 0)
                    {
                        _log.Info($"Found {fileBySharConsumedInBIM360.Count} models that were shared/consumed files and will be filtered from the project '{projData.ProjectName}'. Sample set: {string.Join(", ", fileBySharConsumedInBIM360.Take(10))}");
                    }

                    if (fileByPreventUpload.Count > 0)
                    {
                        _log.Info($"Found {fileByPreventUpload.Count} models that were uploaded files and will be filtered from the project '{projData.ProjectName}'. Sample set: {string.Join(", ", fileByPreventUpload.Take(10))}");
                    }
                    
                    if (changes.removedFiles != null && changes.removedFiles.Count > 0)
                    {
                        _log.Info($"Removed {changes.removedFiles.Count} Models from project '{projData.ProjectName}': {string.Join(",", changes.removedFiles.Select(x => System.IO.Path.GetFileName(x.RelativePath)))}");
                    }

                    if (changes.HasChanges)
                    {
                        _log.Info(
                            $"ACC/BIM 360 Second scan found changes when scanning {project.SkyscraperProjectModels.Count} models in project '{projData.ProjectName}' for changes.");
                    }
                    else
                    {
                        _log.Info(
                            $"ACC/BIM 360 Second scan processed {project.SkyscraperProjectModels.Count} models in project '{projData.ProjectName}' and found no changes to apply.");
                    }
                    
                }
            }
            return true;
        }

        /// <summary>
        /// The type must match exactly, with the same letter case.
        /// </summary>
        public bool isUploadedDocument(string modelType)
        {
            return modelType == "application/vnd.autodesk.revit";
        }

        /// <summary>
        /// "true", "false", "yes" and "no" are accepted in any letter case. A missing key or any
        /// other value returns defaultValue.
        /// </summary>
        internal bool includeUploadedFiles(IDictionary<string, string> settings, bool defaultValue = false)
        {
            var value = defaultValue.ToString();
            if (settings.TryGetValue("Include Uploaded Models", out value))
            {
                var parsedValue = value.ToUpper();
                if (parsedValue == true.ToString().ToUpper())
                {
                    return true;
                }

                if (parsedValue == false.ToString().ToUpper())
                {
                    return false;
                }

                if (parsedValue == "YES")
                {
                    return true;
                }

                if (parsedValue == "NO")
                {
                    return false;
                }
            }
            
            return defaultValue;
        }
        /// <summary>
        /// Returns false only when the hide setting is on and the path has a shared or consumed
        /// folder.
        /// </summary>
        private bool passesWorkSharedConsumedCheck(string fullPath, ProjectData pData)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return true;
            }

            if (hideShareConsumedInBIM360(pData.Settings))
            {
                if (isSharedConsumed(fullPath))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only whole path segments match, ignoring case: "Project Files/Shared/A" matches but
        /// "SharedModels/A" does not.
        /// </summary>
        internal static bool isSharedConsumed(string absTarget)
        {
            var items = absTarget.ToLower().Split('\\', '/');
            return items.Contains("shared") || items.Contains("consumed");
        }

        /// <summary>
        /// An uploaded Revit document is excluded unless "Include Uploaded Models" is set to true;
        /// the default is to exclude it.
        /// </summary>
        private bool passesIncludeUploadedModelsCheck(string fullPath, string modelType, ProjectData pData)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return true;
            }

            if (isUploadedDocument(modelType) && !includeUploadedFiles(pData.Settings, false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses the setting the same way as includeUploadedFiles. Null settings, a missing key or
        /// an unrecognised value all mean do not hide.
        /// </summary>
        private bool hideShareConsumedInBIM360(IDictionary<string, string> settings)
        {
            if (settings == null)
            {
                _log.Warn("No Settings were passed into the Shared/Consumed test on the Monitor!");
                return false;
            }

            var value = "false";
            if (settings.TryGetValue("Hide Shared/Consumed in BIM360", out value))
            {
                var parsedValue = value.ToUpper();
                if (parsedValue == true.ToString().ToUpper())
                {
                    return true;
                }

                if (parsedValue == false.ToString().ToUpper())
                {
                    return false;
                }

                if (parsedValue == "YES")
                {
                    return true;
                }

                if (parsedValue == "NO")
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The setting name is matched ignoring case. An empty value throws, so a monitor with no
        /// connection string cannot initialise.
        /// </summary>
        public bool Initialize(IList<SettingValues> settings)
        {
            _connStr = settings.FirstOrDefault(s => s.Setting.ToUpper() == "CONNECTIONSTRING").Value;
            if (string.IsNullOrEmpty(_connStr))
                throw new ApplicationException("Invalid settings for ProjectWise category in the database.");
            return true;
        }
    }
}
