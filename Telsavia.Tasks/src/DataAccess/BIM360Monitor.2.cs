/*
 * Detects differences between the BIM360 model rows stored in the task database and the files a
 * Dalrafen project already tracks, and reports them as added, modified and removed files in a
 * ProjectChanges object. The class is exported through MEF as an IProjMonitor under the project
 * name BIM360DOCS. Initialize must run first to store the connection string; until then Crawl
 * returns false and does nothing. Crawl loads the SkyscraperProject whose id matches the project's
 * external id and passes each of its models through the filter, shared/consumed, uploaded-model
 * and working-directory checks. It then compares the models that pass with projData.Files by
 * external id. String settings on the project decide whether shared/consumed folders and uploaded
 * models are skipped.
 */
using Telsavia.Tasks.ProjectServices;
using Telsavia.Tasks.DataAccess;
using Dalrafen.Common;
using Dalrafen.IProjectMonitor;
using Dalrafen.Product.BIM360;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.IO;

namespace Telsavia.Tasks.DataAccess
{
    /// <summary>
    /// The ExportMetadata value lets a MEF host pick this monitor by its ProjectName key, and it
    /// equals _name.
    /// </summary>
    [Export(typeof(IProjMonitor))]
    [ExportMetadata("ProjectName", "BIM360DOCS")]
    public class BIM360Monitor : IProjMonitor
    {
        static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Default crawl interval of 5; the setter below stores any value with no range check.
        /// </summary>
        private double _crawlInterval = 5;
        const string _name = "BIM360DOCS";
        const string _productName = "BIM 360 Next Gen";
        private string _connStr;
        private bool _useParallelScan = true;

        public bool UseParallelProjectScan
        {
            get => _useParallelScan;
            set => _useParallelScan = value;
        }
        /// <summary>
        /// No change events are raised, so changes are found only by calling Crawl.
        /// </summary>
        public bool HasWatchEvents => false;
        /// <summary>
        /// Always reads false and the setter discards its value, so this monitor never collects
        /// user change history.
        /// </summary>
        public bool CollectUserChangeHistory { get => false; set { } }
        public bool AllProjectIsOneRevitVersion => true;

        public double CrawlInterval
        {
            get { return _crawlInterval; }
            set { _crawlInterval = value; }
        }

        /// <summary>
        /// _name is already upper case, so this yields the same string as Name.
        /// </summary>
        public string DatabaseProjectLookup => _name.ToUpper();

        public string Name => _name;

        /// <summary>
        /// Fills changes in place. Returns true once the project has been examined, including when
        /// its BIM360 project is gone, and returns false only when no connection string is set or
        /// changes is null. The lists on changes are created only when first needed, so addedFiles,
        /// modifiedFiles or removedFiles may still be null afterwards.
        /// </summary>
        public bool Crawl(ProjectData projData, ref ProjectChanges changes)
        {
            // Initialize has not stored a connection string yet, so there is no database to read.
            if (string.IsNullOrEmpty(_connStr)) { return false; }

            if (changes == null)
            {
                _log.Error("The project " + projData.ProjectName + " has no return project changes object!");
                return false;
            }

            using (TaskDataClassesDataContext linqDc = new TaskDataClassesDataContext(_connStr))
            {
                // ExternalProjectId holds the SkyscraperId that links the Dalrafen project to its
                // BIM360 project row.
                SkyscraperProject skyscraperProject = linqDc.SkyscraperProjects.FirstOrDefault(sp =>
                    sp.SkyscraperId == projData.ExternalProjectId);

                if (skyscraperProject == null)
                {
                    _log.Warn("The project " + projData.ProjectName + " has lost its connection to the corresponding BIM360 Project!");
                    _log.Debug(_productName + " id " + projData.ExternalProjectId);
                    // No matching row means the BIM360 side no longer has the project; only the
                    // deleted flag is set and no file list is touched.
                    changes.projectDeleted = true;
                }
                else
                {
                    // A working directory starting with two backslashes is a UNC path. For such
                    // projects the working-directory check below is skipped, so every model that
                    // passes the other checks is taken.
                    bool isW360ProjectFolder = !string.IsNullOrEmpty(projData.WorkingDirectory) && projData.WorkingDirectory.StartsWith("\\\\");

                    if (isW360ProjectFolder)
                    {
                        _log.Info("Project working directory is a UNC Path for a BIM360 Project. All files will be added to the project.");
                    }
                    // Ids of tracked files matched to a model during this crawl; the removal pass
                    // after the loop reads it.
                    List<int> foundFileIds = new List<int>();
                    int count = 0;
                    // Every continue in this loop leaves the model unmatched, so a file already
                    // tracked for a skipped model is reported as removed by the pass after the
                    // loop.
                    foreach (var model in skyscraperProject.SkyscraperProjectModels)
                    {
                        FileDetails skyscraperFile = null;

                        _log.Debug($"Examining model {++count}/{skyscraperProject.SkyscraperProjectModels.Count} - {model.Name}");
                        // Path.Combine inserts the Windows separator. For example, FullPath
                        // "Project Files\Arch" and Name "A.rvt" give "Project Files\Arch\A.rvt",
                        // which the filter below sees as "Project Files/Arch/A.rvt".
                        string filePath = Path.Combine(model.FullPath, model.Name);
                        // The URN is built from model id, version and hub region, so a change in
                        // any of them changes the URN compared further down.
                        string urn = FileDetails.getFileViewableUrn(model.ModelId, model.Version, skyscraperProject.HubRegion);

                        // The project filter is checked against forward-slash paths, so
                        // backslashes are replaced first.
                        if (!projData.PassesFilter(filePath.Replace('\\', '/')))
                        {
                            _log.Debug("Model name did not pass filter: " + filePath);
                            continue; // not in the filter
                        }

                        if (!passesWorkSharedConsumedCheck(model.FullPath, projData))
                        {
                            _log.Debug("Model name did not pass shared/consumed filter: " + model.FullPath);
                            continue;
                        }

                        if (!passesIncludeUploadedModelsCheck(model.FullPath, model.ModelType, projData))
                        {
                            /// if the file is an uploaded model and we have told dalrafen to skip including uploaded models then continue;

                           _log.Debug("Model is an uploaded model " + model.FullPath + " which are not included in this project. Skipping");
                            continue;
                        }

                        // Models outside the working directory are skipped unless the project uses
                        // a UNC working directory. An empty FullPath gets a warning instead of a
                        // debug message, but the model is skipped in both cases.
                        if (!isW360ProjectFolder && !projData.IsInTheWorkingDirectory(model.FullPath))
                        {
                            if (string.IsNullOrEmpty(model.FullPath))
                            {
                                _log.Warn($"Model full path for {model.Name} is empty.  Can not find in the working directory!");
                                continue;
                            }
                            _log.Debug("Model name is not in the working directory for project: " + model.Name);
                            continue; // not in the project's working directory
                        }

                        // Models are matched to tracked files by ExternalId equal to the BIM360
                        // model id, and the first match wins.
                        skyscraperFile = projData.Files.FirstOrDefault(m => m.ExternalId == model.ModelId);

                        if (skyscraperFile == null)
                        {
                            // New File

                            _log.Debug("Detected new " + _productName + " model " + model.Name + " in Dalrafen project: " +
                                       projData.ProjectName);

                            if (changes.addedFiles == null)
                                changes.addedFiles = new List<FileDetails>();


                            // LastModifiedBy stays empty and the Revit version comes from the
                            // project, matching AllProjectIsOneRevitVersion reporting one version
                            // for the whole project.
                            FileDetails fd = new FileDetails
                            {
                                LastModifiedBy = string.Empty, // no information available
                                RevitVersion = projData.RevitVersion,
                                VersionNumber = model.Version
                            };

                            // BIM360Helper.IsBIM360 picks the stored path: folder plus file name
                            // when it returns true, the bare file name otherwise. The same rule
                            // builds relativePath for existing files, so rename checks compare
                            // like with like.
                            fd.RelativePath = BIM360Helper.IsBIM360(skyscraperProject.SkyscraperId, skyscraperProject.HubType)
                                ? Path.Combine(model.FullPath, model.Name) //for bim 360 monitor we need to store the wsfolder locations with the filename.
                                : model.Name; //for older BIM360 models preserve older behavior.
                            // New models need LastUpdated to have a value here, since Value on an
                            // empty Nullable throws InvalidOperationException.
                            fd.LastModifiedDateTime = model.LastUpdated.Value;

                            fd.ExternalId = model.ModelId;
                            fd.Size = model.Size;
                            fd.ViewableUrn = urn;

                            changes.addedFiles.Add(fd);
                        }
                        else
                        {
                            // Existing File

                            //  test for file changes.

                            foundFileIds.Add(skyscraperFile.Id);

                            string relativePath = BIM360Helper.IsBIM360(skyscraperProject.SkyscraperId, skyscraperProject.HubType)
                                ? Path.Combine(model.FullPath, model.Name) //for bim 360 monitor we need to store the wsfolder locations with the filename.
                                : model.Name; //for older BIM360 models preserve older behavior.

                            // Bit set of ProjectChanges.ModifiedType flags, which can combine. For
                            // example, a new project Revit version plus a different size yields
                            // ModifiedProperties | SizeChanged in one entry.
                            int detectedChanges = 0;

                            // The stored Revit version is compared with the project's, so changing
                            // the project's version marks every existing file as modified.
                            if (skyscraperFile.RevitVersion != projData.RevitVersion)
                            {
                                detectedChanges |= (int) ProjectChanges.ModifiedType.ModifiedProperties;
                            }

                            // Lifted comparison against a nullable date: when the model has no
                            // LastUpdated this is false, so no content change is flagged.
                            if (skyscraperFile.LastModifiedDateTime < model.LastUpdated)
                            {
                                _log.Debug("Detected model " + model.Name + " change. Old: " + skyscraperFile.LastModifiedDateTime + " New: " + model.LastUpdated);
                                detectedChanges |= (int) (ProjectChanges.ModifiedType.ModifiedContent);
                            }

                            // A new version number or a different URN, which also shifts with hub
                            // region, counts as a version change.
                            if (skyscraperFile.ViewableUrn != urn ||
                                skyscraperFile.VersionNumber != model.Version)

                            {
                                detectedChanges |= (int) (ProjectChanges.ModifiedType.VersionChanged);
                            }

                            // Both sides are upper-cased, so a change only in letter case is not
                            // treated as a rename.
                            if (skyscraperFile.RelativePath.ToUpper() != relativePath.ToUpper()) // project can be the same, path can change...
                            {
                                _log.Debug("Detected model renamed in project: " + projData.ProjectName + " Old: " +
                                           skyscraperFile.RelativePath + " New: " + relativePath);
                                detectedChanges |= (int) (ProjectChanges.ModifiedType.Renamed);
                            }

                            if (skyscraperFile.Size != model.Size)
                            {
                                detectedChanges |= (int) (ProjectChanges.ModifiedType.SizeChanged);
                            }

                            // Any flag set produces one modified entry; files with no difference
                            // are only recorded in foundFileIds.
                            if (detectedChanges > 0)
                            {
                                _log.Debug("Detected modified model: " + $"{relativePath}-{model.ModelId}");

                                if (changes.modifiedFiles == null)
                                    changes.modifiedFiles =
                                        new Dictionary<FileDetails, ProjectChanges.ModifiedType>();

                                // The entry describes the model's current state, and the stored
                                // date is kept when the model has no LastUpdated.
                                FileDetails rd = new FileDetails
                                {
                                    LastModifiedBy = string.Empty, // no information available
                                    RevitVersion = projData.RevitVersion,
                                    VersionNumber = model.Version,
                                    RelativePath = relativePath,
                                    LastModifiedDateTime = model.LastUpdated ?? skyscraperFile.LastModifiedDateTime,
                                    ExternalId = model.ModelId,
                                    Size = model.Size,
                                    ViewableUrn = urn
                                };

                                // Keyed by a newly built FileDetails, so each modified model adds
                                // its own entry.
                                changes.modifiedFiles.Add(rd, (ProjectChanges.ModifiedType) detectedChanges);
                            }
                        }
                    }

                    // Logging only. When nothing matched and nothing was added although the
                    // project has models, the model names are logged to help spot a filter that
                    // excludes everything.
                    if (foundFileIds.Count == 0)
                    {
                        if (changes.addedFiles == null || !changes.addedFiles.Any())
                        {
                            if (skyscraperProject.SkyscraperProjectModels.Any())
                            {
                                _log.DebugFormat(
                                    "Found {0} project models but none matched or added {1}.  Check file filters.", skyscraperProject.SkyscraperProjectModels.Count, string.Join(",", skyscraperProject.SkyscraperProjectModels.Select(x=>x.Name)));
                            }
                        }
                    }

                    // Every tracked file with a positive id that no model matched this crawl goes
                    // into removedFiles, whether its model vanished or now fails a check.
                    foreach (FileDetails fileDetails in projData.Files)
                    {
                        if (fileDetails.Id <= 0)
                        {
                            continue; // reserved negative values for subfile lookups
                        }

                        if (!foundFileIds.Contains(fileDetails.Id))
                        {
                            _log.Info("The model: " + Path.GetFileName(fileDetails.RelativePath) +
                                      " has been removed from project: " + projData.ProjectName);

                            if (changes.removedFiles == null)
                            {
                                changes.removedFiles = new List<FileDetails>();
                            }

                            changes.removedFiles.Add(fileDetails);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True only when the type string equals the Revit MIME type exactly, case included; that
        /// value is what marks a model as uploaded in the checks here.
        /// </summary>
        public bool isUploadedDocument(string modelType)
        {

            return (modelType == "application/vnd.autodesk.revit");
        }

        /// <summary>
        /// Reads the "Include Uploaded Models" setting. True/False and YES/NO are accepted in any
        /// letter case, while a missing key or any other text returns defaultValue. settings must
        /// not be null, since TryGetValue is called on it directly.
        /// </summary>
        internal bool includeUploadedFiles(IDictionary<string, string> settings, bool defaultValue = false)
        {

            string value = defaultValue.ToString();
            if (settings.TryGetValue("Include Uploaded Models", out value))
            {
                if (value.ToUpper() == true.ToString().ToUpper())
                    return true;

                if (value.ToUpper() == false.ToString().ToUpper())
                    return false;

                if (value.ToUpper() == "YES")
                    return true;

                if (value.ToUpper() == "NO")
                    return false;
            }

            /// default value if not found
            return defaultValue;
        }

        /// <summary>
        /// Checks the project setting for hiding work-shared items and skips shared/consumed paths when it is set.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="pData"></param>
        /// <returns></returns>
        private bool passesWorkSharedConsumedCheck(string fullPath, ProjectData pData)
        {
            // Models with no folder path pass, so this setting never hides them.
            if (string.IsNullOrEmpty(fullPath))
                return true;

            if (hideShareConsumedInBIM360(pData.Settings))
            {
                if (isSharedConsumed(fullPath))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Splits on both slash kinds and matches whole segments, ignoring case. For example,
        /// "Project Files/Consumed/A.rvt" is true, while "Project Files/SharedModels/A.rvt" is
        /// false.
        /// </summary>
        internal static bool isSharedConsumed(string absTarget)
        {
            /// takes a single path and determines if it is in a shared or consumed subfolder.
            string[] ttemp = absTarget.ToLower().Split('\\', '/');
            return (ttemp.Contains("shared") || ttemp.Contains("consumed"));
        }

        /// <summary>
        /// Handles the additional test to skip uploaded documents when the option is set.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="modelType"></param>
        /// <param name="pData"></param>
        /// <returns></returns>
        private bool passesIncludeUploadedModelsCheck(string fullPath, string modelType, ProjectData pData)
        {
            // An empty folder path lets the model through even when its type marks it as uploaded.
            if (string.IsNullOrEmpty(fullPath))
                return true;

            // Uploaded models are excluded unless the project setting turns them on, since the
            // default passed here is false.
            if (isUploadedDocument(modelType) && !includeUploadedFiles(pData.Settings,false))
                return false;

            return true;
        }

        /// <summary>
        /// Reads "Hide Shared/Consumed in BIM360" with the same True/False/YES/NO rules as the
        /// uploaded-models setting. Null settings, a missing key or any other value all keep
        /// shared/consumed models.
        /// </summary>
        private bool hideShareConsumedInBIM360(IDictionary<string, string> settings)
        {
            if (settings == null)
            {
                _log.Warn("No Settings were passed into the Shared/Consumed test on the Monitor!");
                return false;
            }

            string value = "false";
            if (settings.TryGetValue("Hide Shared/Consumed in BIM360", out value))
            {
                if (value.ToUpper() == true.ToString().ToUpper())
                    return true;

                if (value.ToUpper() == false.ToString().ToUpper())
                    return false;

                if (value.ToUpper() == "YES")
                    return true;

                if (value.ToUpper() == "NO")
                    return false;
            }

            /// default value is to include work-shared/consumed documents.
            return false;
        }



        /// <summary>
        /// Takes the first setting named CONNECTIONSTRING in any letter case and stores its value.
        /// An empty value throws ApplicationException, and if no such setting exists FirstOrDefault
        /// returns null, so reading Value throws NullReferenceException.
        /// </summary>
        public bool Initialize(IList<SettingValues> settings)
        {
            SettingValues setting = settings.FirstOrDefault(s => s.Setting.ToUpper() == "CONNECTIONSTRING");

            _connStr = setting.Value;

            if (string.IsNullOrEmpty(_connStr))
            {
                throw new ApplicationException("Invalid settings for ProjectWise category in the database.");
            }

            return true;
        }
    }
}
