/*
 * Exported through MEF under the "PROJECTWISE" name, this monitor compares a ProjectWise folder
 * tree with a project's known file list and records added, modified and removed files in a
 * ProjectChanges object. Crawl builds login settings from the project data, logs in, and resolves
 * the root folders: every top-level project when no working directory is set, otherwise the single
 * folder found at that path. For each root it walks every descendant folder. Each folder's
 * documents are first cut down to the highest version per name and project ID, then compared with
 * the known files. A dictionary of matched relative paths and their ProjectWise versions is shared
 * by all roots in one crawl. A final pass uses it to mark known files as removed when they are
 * unmatched or older than the matched version.
 */
using Dalrafen.IProjectMonitor;
using Dalrafen.ProjectWiseFileAccessor;
using log4net;
using ProjectWiseBridge;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using static Dalrafen.IProjectMonitor.ProjectChanges;

namespace Dalrafen.ProjectWiseMonitor
{
    //https://developer.bentley.com/apis/projectwiseintegration/examples/soap/native/

    [Export(typeof(IProjectMonitor.IProjMonitor))]
    [ExportMetadata("ProjectName", "PROJECTWISE")]
    public class ProjectWiseMonitor : IProjMonitor
    {
        #region Fields
        /// <summary>
        /// Connection kept across crawls; it is created on first login in logIn, and Initialize
        /// does not set it.
        /// </summary>
        private ProjectWise _pw = null;
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string _name = "ProjectWise";
        /// <summary>
        /// Holds a hash of the settings used for the last successful login.
        /// </summary>
        private string _currentLoginKey = null;
        private double _crawlInterval = 15;
        /// <summary>
        /// Replaced with a new dictionary at the start of each Crawl and shared by every root
        /// folder in that crawl. A file marked removed after one root can be taken back out of
        /// removedFiles once a later root matches it.
        /// </summary>
        private Dictionary<string, int> _crawlModelsMatched = null;
        #endregion

        #region Public Properties
        /// <summary>
        /// Always reports false; values assigned to it are discarded.
        /// </summary>
        public bool CollectUserChangeHistory
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool UseParallelProjectScan
        {
            get { return false; }
            set { /*no parallel crawl implementation*/ }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public double CrawlInterval
        {
            get
            {
                return _crawlInterval;
            }
            set
            {
                _crawlInterval = value;
            }
        }

        /// <summary>
        /// Always true and read-only.
        /// </summary>
        public bool AllProjectIsOneRevitVersion
        {
            get
            {
                return true;
            }
        }

        public string DatabaseProjectLookup
        {
            get { return "PROJECTWISE"; }
        }

        /// <summary>
        /// Always false: changes are found only by crawling.
        /// </summary>
        public bool HasWatchEvents
        {
            get { return false; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only checks that a bridge instance can be constructed; that instance is not kept, and
        /// settings is not read. A DllNotFoundException gets its own log message, and any exception
        /// makes the method return false.
        /// </summary>
        public bool Initialize(IList<SettingValues> settings)
        {
            try
            {
                ProjectWise testInit = null;
                {
                    try
                    {
                        testInit = new ProjectWise();
                    }
                    catch
                    {
                        throw;
                    }
                }
                if (testInit == null)
                {
                    _log.Warn("ProjectWise file accessor Initialize: Unable to create Projectwise Bridge instance.");
                }
            }
            catch (Exception ex)
            {
                if (ex is DllNotFoundException)
                {
                    _log.Fatal("Unable to initialize ProjectWise monitor!  Check that the ProjectWise Explorer is installed.", ex);
                }
                else
                {
                    _log.Fatal("Unable to initialize ProjectWise monitor!", ex);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when changes is null, a project scan reports failure or an exception is
        /// thrown. Exceptions are logged.
        /// </summary>
        public bool Crawl(ProjectData projData, ref ProjectChanges changes)
        {
            bool res = true;

            if (changes == null)
            {
                _log.Error("The project " + projData.ProjectName + " has no return project changes object!");

                return false;
            }

            try
            {
                // Login values come from the project's external data source and settings, and
                // messages produced while resolving them are logged at info level.
                var pluginSettings = ProjectWisePluginSettings.Get(
                    projData.ExternalDataSource,
                    projData.Settings,
                    m => _log.Info(m));
                // logIn never throws, so success is checked through IsLoggedIn; if login failed,
                // the crawl is skipped, changes stays untouched and the method still returns true.
                this.logIn(pluginSettings);

                if (_pw != null && _pw.IsLoggedIn)
                {
                    var mainProjects = getProjects(projData.WorkingDirectory, pluginSettings);

                    var sw = new Stopwatch();
                    sw.Start();

                    _log.Info("Getting all projectwise documents");
                    // Reset for each crawl so that matches from an earlier crawl cannot suppress
                    // this crawl's removals.
                    _crawlModelsMatched = new Dictionary<string, int>();

                    foreach (var mainFolder in mainProjects)
                    {
                        var docSuccess = getAllDocumentsInProject(mainFolder, projData, ref changes);
                        // Once any root reports failure, res stays false, but the remaining roots
                        // are still processed.
                        res = res ? docSuccess : false;
                    }
                    sw.Stop();
                    _log.Debug(String.Format("Time elapsed Find changes: {0}", sw.Elapsed));
                }
            }
            catch (Exception ex)
            {
                _log.Fatal("Error Crawling ProjectWise folders!", ex);
                res = false;
            }
            return res;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// An empty working directory yields every top-level project. Otherwise the result has at
        /// most one folder, and an unresolved path gives an empty list, so Crawl then finds no
        /// documents.
        /// </summary>
        private IList<ProjectWiseProject> getProjects(string workingDirectory, ProjectWisePluginSettings loginSettings)
        {
            if (string.IsNullOrEmpty(workingDirectory))
            {
                _log.Info("Getting all top level projects for root ProjectWise");
                return _pw.GetProjects();
            }

            _log.Info("Getting main folder in ProjectWise : " + workingDirectory);
            // Example: Server "srv" and DataSource "ds" produce "pw:\srv:ds" for the serverDb
            // argument.
            var mainFolder = getFolderByPath(_pw, workingDirectory, String.Format("pw:\\{0}:{1}", loginSettings.Server, loginSettings.DataSource));
            if (mainFolder == null)
            {
                _log.Warn("Unable to connect to " + workingDirectory
                    + " working directory! Last Error: " + _pw.LastErrorMessage
                );
                return new List<ProjectWiseProject>();//empty
            }

            return new List<ProjectWiseProject>() { mainFolder };
        }

        /// <summary>
        /// Errors are logged and swallowed, never thrown; callers must check _pw.IsLoggedIn.
        /// Invalid settings are only logged at debug level, and the login is still attempted. The
        /// password goes through Decrypt, so prefixed values are decrypted and any other value is
        /// used as is.
        /// </summary>
        private void logIn(ProjectWisePluginSettings inputSettings)
        {
            try
            {
                if (!inputSettings.isValid())
                {
                    _log.Debug("Invalid login values!");
                }
                if (_pw == null)
                {
                    _pw = new ProjectWise();
                }

                // IMS login support is switched on before every attempt, including on a reused
                // connection.
                _pw.SupportsIMSLogin = true;

                _log.Info("Logging into ProjectWise with Datasource "
                    + ProjectWiseMonitoringConsts.FormatDSName(inputSettings.Server, inputSettings.DataSource) + " with user: " + inputSettings.User);
                if (_pw.Login(
                    inputSettings.User,
                    Decrypt(inputSettings.Password),
                    ProjectWiseMonitoringConsts.FormatDSName(inputSettings.Server, inputSettings.DataSource),
                    (m, b) => { _log.Info(m); }
                    )
                )
                {
                    _currentLoginKey = ProjectWisePluginSettings.GetHash(inputSettings);
                    _log.Debug("Logged In");
                }
                else
                {
                    _log.Error(String.Format("LogIn(): Unable to log into {0} as user {1}. Error: {2}({3})",
                        inputSettings.DataSource, inputSettings.User, _pw.LastErrorMessage, _pw.LastErrorId));
                }
            }
            catch (Exception ex)
            {
                _log.Error($"LogIn(): An error occured logging into {inputSettings.DataSource} as user {inputSettings.User}", ex);
            }
        }

        /// <summary>
        /// get ProjectWise project object base on path
        /// </summary>
        /// <param name="pw">ProjectWise connection</param>
        /// <param name="path">path of project in project wise</param>
        /// <param name="serverDb">serverDb=servrname:dbname (list from projectwise menu File|Connection MANAGER) </param>
        /// <returns>null if project wise folder not found</returns>
        private ProjectWiseProject getFolderByPath(ProjectWise pw, string path, string serverDb)
        {
            // The lookup and path cleanup happen in ProjectWiseSystemIO; this wrapper only adds an
            // error log when nothing is found.
            var mainFolder = ProjectWiseSystemIO.getFolderByPath(pw, path);

            if (mainFolder == null)
            {
                _log.Error("ProjectWise Monitor: Projectwise folder " + path + " was not found.");
                return null;
            }

            return mainFolder;
        }

        /// <summary>
        /// Recursively get all projectwise files from a root ProjectWise prject path
        /// </summary>
        /// <param name="mainFolder">ProjectWise folder</param>
        /// <param name="projData"></param>
        /// <param name="changes"></param>
        /// <returns></returns>
        private bool getAllDocumentsInProject(ProjectWiseProject mainFolder, ProjectData projData, ref ProjectChanges changes)
        {
            // Keyed by folder Guid, so the order of the loop below follows Guid order, not tree
            // order.
            var allChildFolders = new SortedList<Guid, ProjectWiseProject>();
            _log.Debug("Getting all level children for " + mainFolder.Name);
            // A depth of -1 collects descendant folders at all levels into the list.
            mainFolder.GetChildren(-1, ref allChildFolders);//all levels

            _log.Info("Found " + allChildFolders.Count.ToString() + "  ProjectWise folders.");

            //Keep track of models found by path.. then loop thru project data to find models that aren't there
            var modelsMatched = _crawlModelsMatched ?? new Dictionary<string, int>();

            _log.Info("Examining main project " + mainFolder.Name);
            var allDocumentsInProject = _pw.GetDocuments(mainFolder);
            _log.Debug("Found " + allDocumentsInProject.Count.ToString() + "  ProjectWise documents in Root folder.");

            // Root documents are compared first. Relative paths here and for every child folder
            // are computed against mainFolder's path, so a child document gets a path such as
            // "Sub\m.rvt".
            QueryDocumentsInFolder(mainFolder, projData, changes, modelsMatched, getMaximumDocumentOnly(allDocumentsInProject));

            _log.Info(String.Format("Examining {0} ProjectWise folders in : {1}", allChildFolders.Count, mainFolder));
            int curCount = 0;
            // Null entries are skipped without advancing curCount.
            foreach (var child in allChildFolders)
            {
                if (child.Value != null)
                {
                    _log.Debug(String.Format("Examining folder {0}/{1} - {2}", ++curCount, allChildFolders.Count, child.Value.Name));
                    var allDocumentiInFolder = _pw.GetDocuments(child.Value);
                    if (allDocumentiInFolder.Count > 0)
                    {
                        _log.Debug(String.Format("Found {0} in folder {1}", allDocumentiInFolder.Count, child.Value));
                    }
                    QueryDocumentsInFolder(mainFolder, projData, changes, modelsMatched, getMaximumDocumentOnly(allDocumentiInFolder));
                }
            }

            //loop thru all models and find models not matched
            foreach (var model in projData.Files)
            {
                // A known file is removed when no ProjectWise document matched its relative path
                // in this crawl.
                var removeFile = !modelsMatched.ContainsKey(model.RelativePath);
                // It is also removed when the matched ProjectWise version is newer than this
                // entry. Example: known entries "a.rvt" v2 and v3 with ProjectWise v3 → v2 is
                // removed (3 > 2) and v3 is kept (3 > 3 is false).
                if (modelsMatched.ContainsKey(model.RelativePath) && modelsMatched[model.RelativePath] > model.VersionNumber)
                {
                    _log.Info(string.Format("The model: {0} has another copy with a less version v{1} that needs removal",
                        Path.GetFileName(model.RelativePath), model.VersionNumber));
                    removeFile = true;
                }

                if (removeFile)
                {
                    //this file is not matched to a document in ProjectWise or is not the highest version on projectwise so remove it from the project data
                    _log.Info("The model: " + Path.GetFileName(model.RelativePath) + " has been removed from folder: " + projData.ProjectName);
                    if (changes.removedFiles == null)
                    {
                        changes.removedFiles = new List<Dalrafen.IProjectMonitor.FileDetails>();
                    }
                    // A file can already be in the list from an earlier root in the same crawl, so
                    // it is added only once.
                    if (!changes.removedFiles.Contains(model))
                    {
                        changes.removedFiles.Add(model);
                    }
                }
                else if (changes.removedFiles != null)
                {
                    // Now matched, so any removal recorded while processing an earlier root is
                    // withdrawn.
                    changes.removedFiles.Remove(model);
                }
            }

            // Always returns true; exceptions, such as a document outside the root's path, pass up
            // to Crawl's catch block and make the crawl fail.
            return true;
        }

        /// <summary>
        /// Each document that passes the project filter is either added as new, or compared with
        /// the highest-versioned known file that matches it by relative path or by ExternalId. Any
        /// differences are recorded in changes.modifiedFiles as combined ModifiedType flags.
        /// modelsMatched is updated as a side effect so the caller's removal pass can tell which
        /// known files are still present.
        /// </summary>
        private void QueryDocumentsInFolder(ProjectWiseProject mainFolder, ProjectData projData, ProjectChanges changes, Dictionary<string, int> modelsMatched, List<ProjectWiseDocument> docs)
        {
            var count = 0;
            int added = 0, modified = 0;
            foreach (ProjectWiseDocument pwd in docs)
            {
                _log.Debug(String.Format("Examining file {0}/{1} - {2}", ++count, docs.Count, pwd.FileName));
                // Forward slashes are used only for the filter check; the relative path below is
                // built from the original backslash path.
                var fpath = pwd.FilePath.Replace('\\', '/');
                //check if this is a supported model name
                if (projData.PassesFilter(fpath))
                {
                    // Throws when the document does not lie under mainFolder's path, ending the
                    // whole crawl.
                    var relativePath = extractRelativePath(mainFolder.FullPath, pwd.FilePath);
                    _log.Debug("Relative Path: " + relativePath);

                    // Matching on DocGuid as well as on path lets a document that was moved or
                    // renamed in ProjectWise find its existing entry.
                    var fileDetails = projData.Files.Where(m => m.RelativePath == relativePath || m.ExternalId == pwd.DocGuid.ToString()).ToList();
                    if (fileDetails == null || fileDetails.Count() == 0)
                    {
                        //new
                        _log.Debug("New Model: " + pwd.FileName);
                        if (changes.addedFiles == null)
                        {
                            changes.addedFiles = new List<Dalrafen.IProjectMonitor.FileDetails>(); ;
                        }
                        var newFile = getFileDetails(pwd, relativePath);
                        changes.addedFiles.Add(newFile);
                        added++;
                    }
                    else
                    {
                        //get the max version from the project files (not the ProjectWise file path) 
                        //it's possible that different version have the same file names
                        var maxVersion = fileDetails.Max(x => x.VersionNumber);
                        var fd = fileDetails.FirstOrDefault(x => x.VersionNumber == maxVersion);

                        if (modelsMatched.ContainsKey(relativePath))
                        {
                            // Records the ProjectWise version under the document's current path; a
                            // later document with the same path overwrites it.
                            modelsMatched[relativePath] = pwd.VersionNo;
                        }
                        else
                        {
                            modelsMatched.Add(relativePath, pwd.VersionNo);
                        }
                        // When the match came through the GUID under a different path, the old
                        // path is also recorded with its own version, so the removal pass keeps
                        // that entry instead of removing it.
                        if (relativePath != fd.RelativePath && !modelsMatched.ContainsKey(fd.RelativePath))
                        {
                            modelsMatched.Add(fd.RelativePath, fd.VersionNumber);
                        }

                        // Flags are OR-ed into one value. Example: a later update time plus a
                        // different size gives DateModified | Size.
                        var mods = 0;

                        //if they are not equal or are equal, but the file size is different..
                        if (Convert.ToDateTime(pwd.FileUpdateTime) > fd.LastModifiedDateTime.Value)
                        {
                            // Only a later ProjectWise update time counts; an earlier one sets no
                            // flag.
                            mods |= (int)ModifiedType.DateModified;
                        }

                        // User names are compared without regard to case.
                        if (_pw.GetUserName(pwd.UpdaterID).ToUpper() != fd.LastModifiedBy.ToUpper())
                        {
                            mods |= (int)ModifiedType.UserModified;
                        }

                        if ((long)pwd.Size != fd.Size)
                        {
                            mods |= (int)ModifiedType.Size;
                        }

                        // Only a higher ProjectWise version sets the flag; a lower one does not.
                        if (pwd.VersionNo > fd.VersionNumber)
                        {
                            mods |= (int)ModifiedType.Version;
                        }

                        // The comparison ignores case, so a change only in letter case is not
                        // treated as a rename.
                        if (relativePath.ToUpper() != fd.RelativePath.ToUpper())
                        {
                            _log.Debug("ProjectWise Model Renamed? Project: " + projData.ProjectName + " Old: " + fd.RelativePath + " New: " + relativePath);
                            mods |= (int)ModifiedType.Renamed;
                        }

                        if (mods > 0)
                        {
                            if (changes.modifiedFiles == null)
                            {
                                changes.modifiedFiles = new Dictionary<Dalrafen.IProjectMonitor.FileDetails, ProjectChanges.ModifiedType>();
                            }

                            // The entry describes the ProjectWise document (its path, user, time,
                            // size and version), not the previously known file.
                            changes.modifiedFiles.Add(getFileDetails(pwd, relativePath), (ProjectChanges.ModifiedType)mods);
                            modified++;
                        }
                    }
                }
                else
                {
                    _log.Debug("Did not pass filter: " + pwd.FilePath);
                }
            }
            if (added > 0 || modified > 0)
            {
                _log.Info(String.Format("Folder change summary: {0} added files and {1} modified files.", added, modified));
            }
        }

        /// <summary>
        /// Groups documents by Name and ProjectID and keeps the one with the highest VersionNo,
        /// taking the first on ties; documents with a unique Name and ProjectID pass through as
        /// they are. checkDups holds Name, ProjectID, DocGuid and VersionNo keys for every member
        /// of a multi-document group, so the later members are skipped. Example: "a.rvt" v1 and v2
        /// in one project → the first pass adds v2 and marks both, and the second is skipped,
        /// leaving one document. Each document scans the whole list, so the cost grows with the
        /// square of the folder's document count.
        /// </summary>
        private List<ProjectWiseDocument> getMaximumDocumentOnly(List<ProjectWiseDocument> docsInProject)
        {
            if (docsInProject.Count == 0)
            {
                return new List<ProjectWiseDocument>();//empty list
            }

            var filtered = new List<ProjectWiseDocument>();
            var checkDups = new List<string>();

            foreach (var doc in docsInProject)
            {
                var name = string.Format("{0}__{1}__{2}__{3}", doc.Name, doc.ProjectID, doc.DocGuid, doc.VersionNo);
                if (checkDups.Contains(name))
                {
                    _log.Debug("Skipping check for " + name);
                    continue;
                }

                var dups = docsInProject.Where(x => x.Name == doc.Name && x.ProjectID == doc.ProjectID).ToList();
                var maxVersionNew = dups.Max(x => x.VersionNo);
                var pwFileVersion = dups.FirstOrDefault(x => x.VersionNo == maxVersionNew);

                if (dups.Count > 1)
                {
                    foreach (var d in dups)
                    {
                        name = string.Format("{0}__{1}__{2}__{3}", d.Name, d.ProjectID, d.DocGuid, d.VersionNo);
                        if (!checkDups.Contains(name))
                        {
                            checkDups.Add(name);
                        }
                    }
                }

                filtered.Add(pwFileVersion);
            }

            if (docsInProject.Count != filtered.Count)
            {
                _log.Info(String.Format("Filtered duplicate versions of documents from {0} to {1}", docsInProject.Count, filtered.Count));
            }
            return filtered;
        }

        private string extractRelativePath(string workingFolder, string fullPath)
        {
            // The prefix check ignores case and trims the working folder, so trailing spaces in
            // the folder path do not cause a mismatch.
            if (!fullPath.ToUpper().StartsWith(workingFolder.Trim().ToUpper()))
            {
                throw new ApplicationException("Model Path: " + fullPath + " does not fall within project working folder: " + workingFolder);
            }

            // Example: workingFolder "Proj\A" and fullPath "Proj\A\Sub\m.rvt" → "\Sub\m.rvt", and
            // one leading separator is then cut to give "Sub\m.rvt".
            var relativePath = fullPath.Substring(workingFolder.Trim().Length);
            if (relativePath.StartsWith("\\") || relativePath.StartsWith("/"))
            {
                relativePath = relativePath.Substring(1); //cut off the "\"
            }

            return relativePath;
        }

        /// <summary>
        /// Builds a known-file record from a ProjectWise document; each call asks the bridge for
        /// the updater's user name.
        /// </summary>
        private Dalrafen.IProjectMonitor.FileDetails getFileDetails(ProjectWiseDocument pwd, string relativePath)
        {
            var newFile = new Dalrafen.IProjectMonitor.FileDetails()
            {
                LastModifiedBy = _pw.GetUserName(pwd.UpdaterID),
                RelativePath = relativePath,
                LastModifiedDateTime = Convert.ToDateTime(pwd.FileUpdateTime),
                ExternalId = pwd.DocGuid.ToString(),
                VersionNumber = pwd.VersionNo,
                Size = (long)pwd.Size
            };
            return newFile;
        }
        #endregion

        #region Encryption / Decryption

        /// <summary>
        /// Both constants are Base64 text, decoded and joined by getCK.
        /// </summary>
        internal const string ckAltTwo = "S0VZS0VZ";
        internal const string ckAltOne = "UExBQ0VIT0xE";

        /// <summary>
        /// Prefixes are matched without regard to case: "aes|||" selects AES, and "sha256|||"
        /// selects DecryptSHA256 with its flag set to true. Both receive the remainder of the
        /// string and the key from getCK. Null gives null, and any other value is returned
        /// unchanged as plain text.
        /// </summary>
        public static string Decrypt(string value)
        {
            if (value == null)
            {
                return null;
            }

            if (value.StartsWith("aes|||", StringComparison.OrdinalIgnoreCase))
            {
                return Dalrafen.Tasks.Helpers.EncryptionHelper.DecryptAES(value.Substring("aes|||".Length), getCK());
            }

            if (value.StartsWith("sha256|||", StringComparison.OrdinalIgnoreCase))
            {
                return Dalrafen.Tasks.Helpers.EncryptionHelper.DecryptSHA256(value.Substring("sha256|||".Length), getCK(), true);
            }

            return value;
        }

        /// <summary>
        /// The key is ckAltOne's decoded UTF-8 text followed by ckAltTwo's; swapping the order
        /// would produce a different key.
        /// </summary>
        private static string getCK()
        {
            var rawTwo = Convert.FromBase64String(ckAltOne);
            var rawArray = Convert.FromBase64String(ckAltTwo);

            return Encoding.UTF8.GetString(rawTwo) + Encoding.UTF8.GetString(rawArray);
        }

        #endregion
    }
}
