using Dalrafen.IProjectMonitor;
using Dalrafen.ModelStorage;
using Dalrafen.Tasks.Helpers;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.DataServices;
using Telsavia.Tasks.Debug;
using Telsavia.Tasks.ProjectMonitors;
using log4net;
using RVTReader.RVT;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;


namespace Telsavia.Tasks
{
    /// <summary>
    /// Loads IProjMonitor plugins through MEF and gives each initialized plugin its own crawl
    /// timer. It checks each project a plugin returns and writes the changes found into the model
    /// tables.
    /// </summary>
    internal class ProjectMonitorManager : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public bool EnableVerboseLoggingOfRequestApis { get; set; } = false;

        public bool DisableFileSystemWatchers { get; set; } = false;

        public bool DisableParallelProjectScan { get; set; } = false;

        /// <summary>
        /// When true, only DLLs whose path contains FILEBASED are loaded, and SupportedProjectType
        /// accepts only "file".
        /// </summary>
        public bool RemoteMonitor { get; internal set; } = false;

        public bool ErrorOnInvalidProjectChanges { get; internal set; } = false;

        private int _minutesToOutputScanSummary = 15;
        /// <summary>
        /// Starts at construction time, so the first "currently scanning" summary appears after at
        /// least _minutesToOutputScanSummary minutes of crawling.
        /// </summary>
        private DateTime lastScanSummary = DateTime.UtcNow;

        // key is project id, value is the finish/abort time of last scan
        private ConcurrentDictionary<int, DateTime> _projectFinishedScanTimes = new ConcurrentDictionary<int, DateTime>();

        /// <summary>
        /// Gives one lock object per project id. Timer crawls, parallel scans and rescans of the
        /// same project then go through Monitor.TryEnter on the same object.
        /// </summary>
        private MultiLockObjects<int> _projectLockObjects = new MultiLockObjects<int>();

        /// <summary>
        /// Maps project id to name for projects whose crawl is underway. It is read only by the
        /// scan summary log.
        /// </summary>
        private ConcurrentDictionary<int, string> _scanningProjects = new ConcurrentDictionary<int, string>();

        /// <summary>
        /// Filled by ComposeParts in FindProjectPlugins. It stays null if composition throws, which
        /// the getters below check for.
        /// </summary>
        [ImportMany(typeof(IProjMonitor))]
        IEnumerable<IProjMonitor> _projectsToMonitor;

        /// <summary>
        /// Keys are compared to the plugin Name with the default case-sensitive comparer. A plugin
        /// without an entry gets an empty list plus the four settings added in
        /// InitProjectMonitorPlugins.
        /// </summary>
        Dictionary<string, List<string>> _typeToSettingCategories = new Dictionary<string, List<string>>()
        {
            { "ProjectWise", new List<string>() { "GENERAL", "TASK PROCESSING", "PROJECTWISE" } },
        };

        private Telsavia.Tasks.DataAccess.Settings _settings;
        private ProjectSettingsService _projectSettingsService;
        private ImmediateTasks _launchImmediate;
        private readonly string _connectionString;
        private readonly ExceptionCounts _exCounter;
        private Dictionary<string, System.Timers.Timer> _projMonitorTimers;
        private FileBasedProjectManager _fbProjectManager;
        private Telsavia.Tasks.Notifications _notifications;

        internal ProjectMonitorManager(string connStr, Telsavia.Tasks.DataAccess.Settings settings, ImmediateTasks launchImmediate, ExceptionCounts exCounter, Notifications notif, bool Remote, bool enableVerboseLogging, bool disableFileSystemWatchers, bool disableParallel, bool errorOnInvalidProject)
        {
            // These flags must be set before FindProjectPlugins below, because that call reads
            // them to filter DLLs and configure every plugin.
            this.RemoteMonitor = Remote;
            this.ErrorOnInvalidProjectChanges = errorOnInvalidProject;

            this.DisableFileSystemWatchers = disableFileSystemWatchers;
            this.EnableVerboseLoggingOfRequestApis = enableVerboseLogging;
            this.DisableParallelProjectScan = disableParallel;

            _connectionString = connStr;
            _settings = settings;
            _projectSettingsService = new ProjectSettingsService(connStr);
            _launchImmediate = launchImmediate;
            _exCounter = exCounter;
            _notifications = notif;

            FindProjectPlugins();
            _fbProjectManager = new FileBasedProjectManager(connStr, _notifications, _launchImmediate, settings);
        }

        internal IProjMonitor GetProjectMonitor(String name)
        {
            if (null == _projectsToMonitor)
            {
                return null;
            }

            // Matching is case-insensitive and returns the first plugin with that name. A null
            // name throws.
            var found = _projectsToMonitor.Where(x => x.Name.ToUpper() == name.ToUpper()).FirstOrDefault();
            if (null != found)
            {
                return found;
            }
            return null;
        }
        internal List<IProjMonitor> GetProjectMonitorWithWatchers()
        {
            if (null == _projectsToMonitor)
            {
                return null;
            }

            // ToList returns an empty list when no plugin has watch events. Only a null
            // _projectsToMonitor gives null.
            var found = _projectsToMonitor.Where(x => x.HasWatchEvents == true).ToList();
            if (null != found)
            {
                return found;
            }
            return null;
        }

        internal void InitPlugins()
        {
            InitProjectMonitorPlugins();
        }

        /// <summary>
        /// Maps plugin names to display names for log text only, ignoring case. Any other name is
        /// returned unchanged.
        /// </summary>
        private string getDisplayName(string name)
        {
            if (name.ToLower() == "skyscraper")
                return "BIM360 Teams";
            if (name.ToLower() == "bim360docs")
                return "BIM360 Docs";
            if (name.ToLower() == "file")
                return "File-Based";

            return name;
        }


        internal bool SupportedProjectType(string type)
        {
            if (this.RemoteMonitor
                )
                return type.ToLower() == "file";
            return type.ToLower() == "projectwise" || type.ToLower() == "skyscraper" || type.ToLower() == "bim360docs" || type.ToLower() == "remote" || type.ToLower() == "file";
        }

        internal static string ScanType(string type)
        {
            // These three types are returned with the caller's casing, not lowercased.
            if (type.ToLower() == "projectwise" || type.ToLower() == "skyscraper" || type.ToLower() == "bim360docs")
                return type;
            if (type.ToLower() == "remote")
                return "remoterevitserver";
            if (type.ToLower() == "file")
                return "FILEBASED";

            // Any type not listed above throws, including one that SupportedProjectType accepts.
            throw new ApplicationException("Not a valid project manager scan type: " + type);
        }

        /// <summary>
        /// Crawls every plugin at once, outside the timers. A null _projectsToMonitor makes the
        /// foreach throw.
        /// </summary>
        internal void DoRescan()
        {
            if (AvailableNumberOfProjects > 0 && null == _projMonitorTimers)
            {
                _projMonitorTimers = new Dictionary<string, System.Timers.Timer>();
            }
            foreach (var plugin in _projectsToMonitor)
            {
                _log.Info("Rescanning " + getDisplayName(plugin.Name) + " projects for changes.");
                doCrawlTimerAction(plugin, false);
            }
        }
        /// <summary>
        /// Without a list, this runs a normal full crawl. With a list, each project is checked with
        /// forceFileVersionScan set. Returns false only when no plugin has that name.
        /// </summary>
        internal bool DoRescan(string type, List<int> listofProjects = null)
        {
            IProjMonitor found = GetProjectMonitor(type);
            if (null != found)
            {
                if (listofProjects == null)
                {
                    _log.Info("Rescanning " + type + " project for changes.");
                    doCrawlTimerAction(found, false);
                }
                else
                {
                    foreach (var item in listofProjects)
                    {
                        _log.Info("Rescanning " + type + " project " + item.ToString() + " for changes.");
                        checkOneProjectForChanges(item, found, true);
                    }

                }

            }
            else
            {
                if (null != _projectsToMonitor)
                {
                    _log.Info("Unable to find " + type + " project for rescanning.  Found: " + string.Join(",", _projectsToMonitor.Select(x => x.Name)));
                }
                else
                {
                    _log.Info("Unable to find projects to monitor!");
                }
                return false;
            }

            return true;
        }


        internal void RemoveProjMonitor(string type)
        {
            var monitors = _projectsToMonitor.ToList();
            // Name is lowercased but type is not, so type must already be lowercase. First throws
            // when nothing matches.
            monitors.Remove(monitors.First(pm => pm.Name.ToLower() == type));
            _projectsToMonitor = monitors.AsEnumerable();
        }


        /// <summary>
        /// Only timers created in InitProjectMonitorPlugins are stopped. Plugins and their watchers
        /// are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (null == _projMonitorTimers)
            {
                return;
            }
            foreach (var t in _projMonitorTimers)
            {
                var timer = t.Value;
                timer.Stop();
                timer.Dispose();
            }
            _projMonitorTimers.Clear();
        }

        internal void FindProjectPlugins()
        {
            try
            {
                var catalog = new AggregateCatalog();
                // Every DLL in the folder of the executing assembly is a candidate plugin.
                var dirPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var di = new DirectoryInfo(dirPath);
                var exeDlls = di.GetFileSystemInfos("*.dll");
                _log.Info("Checking for monitors available for " + (RemoteMonitor ? "Remote Monitor." : "Monitoring Service"));
                foreach (var file in exeDlls)
                {
                    // The match is on the full path, ignoring case.
                    if (RemoteMonitor && !file.FullName.ToUpper().Contains("FILEBASED"))
                        continue;
                    try
                    {
                        _log.Debug("Loading file: " + Path.GetFileName(file.Name));
                        var catalogger = new AssemblyCatalog(System.Reflection.Assembly.LoadFile(file.FullName));
                        // Enumerating Parts loads the types, so a DLL that cannot load throws
                        // here. It is then left out of the catalog instead of failing ComposeParts
                        // for every plugin.
                        var q = catalogger.Parts.ToArray();
                        catalog.Catalogs.Add(catalogger);
                    }
                    catch (Exception ex)
                    {

                        if (ex is ReflectionTypeLoadException)
                        {
                            var typeLoadException = ex as ReflectionTypeLoadException;
                            var loaderExceptions = typeLoadException.LoaderExceptions;
                            _log.Info("Exception loading file monitor " + file.FullName + " in directory " + dirPath + "! : ");
                            foreach (var ex2 in loaderExceptions)
                            {
                                _log.Info("Loading exception " + ex2.ToString());
                            }
                        }
                        _log.Debug("Invalid file " + file.FullName + " in directory " + dirPath + ".", ex);
                    }
                }

                CompositionContainer container = new CompositionContainer(catalog);
                // Fills _projectsToMonitor. The update calls below iterate it without a null
                // check, so they rely on this succeeding.
                container.ComposeParts(this);
                if (AvailableNumberOfProjects > 0)
                {
                    _log.Info("Found " + AvailableNumberOfProjects.ToString() + " project types to monitor : " + this.ProjectTypeListedByNames);
                }
                else
                {
                    _log.Info("Did not find any project types to monitor");
                }
                // These run before InitProjectMonitorPlugins, so every plugin has its logging,
                // parallel, timeout and history flags before Initialize is called.
                updateLoggingForMonitors();
                updateParallelForMonitors();
                updateRequestTimeoutForMonitors();
                updateCollectModelHistoryForMonitors();
            }
            catch (Exception ex)
            {
                _log.Fatal("Error composing monitoring libraries!", ex);
            }
        }

        internal int AvailableNumberOfProjects
        {
            get
            {
                if (null == _projectsToMonitor)
                {
                    return 0;
                }
                return _projectsToMonitor.Count();
            }
        }

        /// <summary>
        /// For two plugins this gives text such as "1/2 - File, 2/2 - BIM360Docs".
        /// </summary>
        internal string ProjectTypeListedByNames
        {
            get
            {
                var ret = string.Empty;
                if (null == _projectsToMonitor)
                {
                    return ret;
                }
                int count = 0;
                foreach (var item in _projectsToMonitor)
                {
                    if (count == 0)
                    {
                        ret = string.Format("{0}/{1} - {2}", ++count, AvailableNumberOfProjects, item.Name);
                    }
                    else
                    {
                        ret += string.Format(", {0}/{1} - {2}", ++count, AvailableNumberOfProjects, item.Name);
                    }
                }
                return ret;
            }
        }

        internal void InitProjectMonitorPlugins()
        {
            _log.Info("Finding project monitors");
            if (AvailableNumberOfProjects > 0 && null == _projMonitorTimers)
            {
                _projMonitorTimers = new Dictionary<string, System.Timers.Timer>();
            }
            if (null == _projectsToMonitor)
            {
                _log.Info("No project monitors!");
                return;
            }
            int count = 0;
            foreach (var pm in _projectsToMonitor)
            {
                try
                {
                    _log.Info("Initializing project monitor: " + getDisplayName(pm.Name));
                    // Counts every plugin attempted, including ones that fail later, so each
                    // plugin's multiplier follows its position in the enumeration.
                    ++count;
                    var settingCat = new List<string>();
                    List<SettingValues> settings = null;
                    // TryGetValue sets settingCat to null when the name has no entry, which sends
                    // it to the empty-list branch.
                    if (_typeToSettingCategories.TryGetValue(pm.Name, out settingCat) && null != settingCat)
                    {
                        settings = _settings.GetSettingsCategories(settingCat);
                    }
                    else
                    {
                        settings = new List<SettingValues>();
                    }
                    if (null != settings)
                    {
                        settings.Add(new SettingValues("USERNAME", getSecretUserName(), "", ""));
                        settings.Add(new SettingValues("ConnectionString", this._connectionString, "", ""));
                        // Falls back to 8 when the setting is absent.
                        settings.Add(new SettingValues("FileSystemBufferMultiple", _settings.GetInt("File System Buffer Multiple", 8).ToString(), "", ""));
                        settings.Add(new SettingValues("DISABLEFSWATCHERS", this.DisableFileSystemWatchers.ToString(), "", ""));
                        if (pm.Initialize(settings))
                        {
                            // Without a lookup string, the plugin gets no timer and never crawls
                            // on a schedule.
                            if (string.IsNullOrEmpty(pm.DatabaseProjectLookup))
                            {
                                _log.Warn("No project lookup string to find project " + getDisplayName(pm.Name) + "!  Unable to start crawl of files!");
                            }
                            else
                            {
                                if (pm.HasWatchEvents)
                                {
                                    if (typeof(IFileSystemWatcher).IsAssignableFrom(pm.GetType()))
                                    {
                                        var pm2 = pm as IFileSystemWatcher;
                                        // make sure to modify pm_DatabaseChanged if you change how this is connected
                                        pm2.DatabaseChanged += pm_DatabaseChanged;
                                    }
                                    else
                                    {
                                        _log.Warn("No project watcher interface for " + getDisplayName(pm.Name) + "!  Unable to watch files!");
                                    }
                                }
                                double multiplier = 1.0;
                                try
                                {
                                    // Gives 1.1 for the first plugin, 1.2 for the second, and so
                                    // on. This staggers plugins with equal intervals. The tenth
                                    // gives "1.10", which is 1.1 again.
                                    multiplier = Convert.ToDouble(String.Format("1.{0}", count), CultureInfo.InvariantCulture);
                                }
                                catch { }
                                // CrawlInterval is in minutes and the timer takes milliseconds.
                                // For example, 5 minutes for the second plugin gives 5 × 1.2 ×
                                // 60000 = 360000 ms. An interval of 0 or less makes the
                                // constructor throw, which the catch below logs.
                                var projTimer = new System.Timers.Timer(pm.CrawlInterval * multiplier * 1000 * 60);
                                projTimer.Elapsed += new System.Timers.ElapsedEventHandler((object sender, System.Timers.ElapsedEventArgs args) =>
                                {
                                    // Stopping before the crawl and restarting in finally means
                                    // crawls never overlap. The next interval counts from the end
                                    // of the previous crawl, even if that crawl threw.
                                    projTimer.Stop();
                                    try
                                    {
                                        _log.Debug("Crawling " + getDisplayName(pm.Name) + " project type.");
                                        doCrawlTimerAction(pm);
                                    }
                                    finally
                                    {
                                        projTimer.Start();
                                    }
                                });
                                projTimer.Start();
                                // Keys must be unique per plugin name. Add throws for a repeated
                                // name, and the catch below logs it.
                                _projMonitorTimers.Add(pm.Name + " Timer", projTimer);
                            }
                        }
                        else
                        {
                            _log.Debug("Unable to Initialize() project monitor: " + getDisplayName(pm.Name));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Unable to initialize project monitor: " + getDisplayName(pm.Name), ex);
                }
            }
        }

        /// <summary>
        /// Built from fixed inputs, so every plugin receives the same value.
        /// </summary>
        private string getSecretUserName()
        {
            return EncryptionHelper.HashToReadableSHA("Dalrafen", "NorlaZo");
        }

        /// <summary>
        /// timed only changes the log prefix. A failure here is logged but not added to _exCounter,
        /// which checkOneProjectForChanges updates itself.
        /// </summary>
        private void doCrawlTimerAction(IProjMonitor pm, bool timed = true)
        {
            try
            {
                var myProjects = this.GetMyProjects(pm);
                if (null != myProjects && myProjects.Count > 0)
                {
                    _log.Info((timed ? "TIMED SCAN for " : "HOST FULLSCAN REQUESTED for ") + getDisplayName(pm.Name) + " project type with " + myProjects.Count.ToString() + " projects " + (pm.UseParallelProjectScan ? "(parallel)." : ""));
                    if (pm.UseParallelProjectScan)
                    {
                        // Projects run on pool threads. The per-project lock in
                        // checkOneProjectForChanges still keeps one project from being crawled
                        // twice at once.
                        Parallel.ForEach(myProjects, (p) =>
                        {
                            this.checkOneProjectForChanges(p, pm);
                        });
                    }
                    else
                    {
                        foreach (var p in myProjects)
                        {
                            this.checkOneProjectForChanges(p, pm);
                        }
                    }
                    // Runs after every project in the list has been checked, using the same list.
                    _fbProjectManager.CheckExternalModels(myProjects);

                    // Prints at most one summary per _minutesToOutputScanSummary minutes, and only
                    // from a crawl that had projects. Requiring now to be after lastScanSummary
                    // skips the summary if the clock has moved back.
                    if (DateTime.UtcNow > lastScanSummary &&
                      DateTime.UtcNow - lastScanSummary > TimeSpan.FromMinutes(_minutesToOutputScanSummary))

                    {
                        if (_scanningProjects.Count > 0)
                        {
                            _log.Info("Currently Scanning projects: " + string.Join(",", _scanningProjects.Values));
                        }
                        else
                        {
                            _log.Info("No projects are currently locked for scanning.");
                        }
                        lastScanSummary = DateTime.UtcNow;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Error crawling project " + getDisplayName(pm.Name), ex);
            }
        }

        internal List<int> GetMyProjects(IProjMonitor pm)
        {
            var p = new ProjectOps(this._connectionString, this.RemoteMonitor);
            return p.GetFilteredList(pm.DatabaseProjectLookup);
        }

        /// <summary>
        /// Any read failure is logged and gives null, never an exception.
        /// </summary>
        public static BasicFileInfo getBasicFileInfoRVT(string rvtFile)
        {
            try
            {
                var fileStorage = new ModelBasicFileInfoStream(DataFormatVersion.HaveProjectInformationStream);
                return fileStorage.ReadFromRVTFile(rvtFile);
            }
            catch (Exception ex)
            {
                _log.Warn("Unable to read basic file info for: " + rvtFile, ex);
            }
            return null;
        }

        /// <summary>
        /// Steps run in this order: shutdown check, id check, project load, shouldMonitor, then
        /// building ProjectData, all outside the lock. Then come the lock, the 10-second
        /// recent-scan check, the crawl, the database write and the finish time. Any exception
        /// increments _exCounter. Reaching the end resets it.
        /// </summary>
        private void checkOneProjectForChanges(int pId, IProjMonitor pm, bool forceFileVersionScan = false)
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                using (var context = new TaskDataClassesDataContext(_connectionString))
                {
                    // Ids of 0 or less are rejected before any query. Under DebugTest this throws
                    // instead of logging.
                    if (pId <= 0)
                    {
                        if (ProjectScanManager.DebugTest)
                        {
                            throw new DebugTestingException("The project id was not found in database. Project id: " + pId.ToString());
                        }
                        _log.Warn("The project id was not found in database. Project id: " + pId);

                        return;
                    }
                    var p = context.Projects.Where(proj => proj.Id == pId).FirstOrDefault();

                    if (null == p)
                    {
                        if (ProjectScanManager.DebugTest)
                        {
                            throw new DebugTestingException("The project id was not found in database. Project id: " + pId.ToString());
                        }
                        _log.Warn("The project id was not found in database. Project id: " + pId);
                        return;
                    }
                    if (!shouldMonitor(p, pm))
                    {
                        _log.Debug("Should monitor project: " + p.Name + " returned no");

                        return;
                    }

                    DateTime startTime = DateTime.Now;
                    _log.Info("Examining " + getDisplayName(pm.Name) + " project: " + p.Name);
                    var models = context.RevitServerModels.Where(m => m.ProjectId == p.Id).ToList<RevitServerModel>();
                    // A null ModelSize becomes size 0.
                    var revitmodels = models.ConvertAll<FileDetails>(x => new FileDetails()
                    {
                        LastModifiedBy = x.LastModifiedBy,
                        LastModifiedDateTime = x.LastModified,
                        RelativePath = x.Path,
                        RevitBuild = x.RevitBuild,
                        RevitVersion = x.RevitVersion,
                        Id = x.Id,
                        ExternalId = x.ExternalId,
                        VersionNumber = x.VersionNumber,
                        Size = (long)(x.ModelSize == null ? 0 : x.ModelSize),
                        ViewableUrn = x.URN
                    });
                    // This reads project settings from the database before the lock is taken, so a
                    // check that is skipped later has still paid for these reads.
                    var projects = GetProjectDataFromDb(p, forceFileVersionScan, _projectSettingsService.GetSettingBool(pId, ProjectSettingsService.ProjectSettingCategoryType.FileScanning, "Recursive", true), revitmodels, _projectSettingsService.GetProjectSettingsForScan(p), _projectSettingsService.GetSupportedExtensions(p));
                    _log.Debug("Valid Extensions for Crawl: " + string.Join(", ", Dalrafen.IProjectMonitor.FileExtensionsConverter.GetFilterExtensions(projects.ValidExtensions)));
                    var changes = new ProjectChanges();

                    var lckObject = this._projectLockObjects[p.Id];
                    // A null lock object ends the check without crawling.
                    if (null == lckObject)
                    {
                        _log.Error("Unable to acquire lock for parallel " + getDisplayName(pm.Name) + " project scan for " + p.Name);
                        return;
                    }
                    bool lockWasTaken = false;
                    int projectLockWaitTimeInSeconds = 10;
                    // Waits up to 10 seconds for another crawl of the same project to finish
                    // before giving up.
                    Monitor.TryEnter(lckObject, projectLockWaitTimeInSeconds * 1000, ref lockWasTaken);

                    if (!lockWasTaken)
                    {
                        _log.Warn(String.Format("{0} ({1}) Project Crawl: Unable to acquire a lock on the crawl process because another thread besides ours: {2}", p.Name, p.Id, Thread.CurrentThread.ManagedThreadId));
                        return;
                    }
                    try
                    {
                        if (!_scanningProjects.ContainsKey(p.Id))
                        {
                            _scanningProjects[p.Id] = p.Name;
                        }

                        if (_projectFinishedScanTimes.ContainsKey(p.Id))
                        {
                            // The same 10 seconds doubles as a minimum gap between scans. If a
                            // scan finishes at time t, a check that gets the lock before t + 10 s
                            // is skipped.
                            if (DateTime.UtcNow - _projectFinishedScanTimes[p.Id] < TimeSpan.FromSeconds(projectLockWaitTimeInSeconds))
                            {
                                _log.Info(string.Format("Scanning of Project : {0} ({1}) occured less than {2} seconds ago. Skipping.", p.Name, p.Id, projectLockWaitTimeInSeconds));
                                return;
                            }
                        }

                        _log.Debug(String.Format("Aquired lock - now we crawl {0} ({1}).", p.Name, p.Id));
                        // Crawl fills changes through ref. A false result still records a finish
                        // time below, so a failed crawl also starts the 10-second gap.
                        if (pm.Crawl(projects, ref changes))
                        {
                            if (changes != null)
                            {
                                if (changes.addedFiles != null ||
                                    changes.modifiedFiles != null ||
                                    changes.removedFiles != null)
                                {
                                    _log.InfoFormat("Found changes crawling {0} : {1} added, {2} modified {3} removed",
                                        p.Name,
                                        changes.addedFiles != null ? changes.addedFiles.Count : 0,
                                        changes.modifiedFiles != null ? changes.modifiedFiles.Count : 0,
                                        changes.removedFiles != null ? changes.removedFiles.Count : 0
                                        );
                                }
                            }

                            // The database write happens inside the lock, so writes for one
                            // project are serialized with its crawls. Only the FILEBASED plugin
                            // takes the Revit version from the project instead of the file.
                            modifyDatabase(context, p, models, changes, pm.Name.ToUpper() == "FILEBASED"); // use project version if filebased
                            var endtime = DateTime.Now;
                            var duration = endtime - startTime;

                            _log.Info("Completed Successful " + getDisplayName(pm.Name) + " rescan of Project: " + p.Name + showTimespan(duration) + ".");
                        }
                        else
                        {
                            _log.Info("Failed " + getDisplayName(pm.Name) + " rescan of Project: " + p.Name + ".");
                        }

                        // Not reached when Crawl or modifyDatabase throws, so a thrown scan leaves
                        // no finish time and the next check is not held back.
                        _projectFinishedScanTimes[p.Id] = DateTime.UtcNow;
                        string dummy = "";
                        if (_scanningProjects.ContainsKey(p.Id))
                        {
                            _scanningProjects.TryRemove(p.Id, out dummy);
                        }
                    }
                    finally
                    {
                        if (lockWasTaken) { _log.Debug(String.Format("{0} ({1}) Project Crawl: Exiting MONITOR ", p.Name, p.Id)); Monitor.Exit(lckObject); }
                    }
                    // Any check that gets this far resets the count, including one skipped by the
                    // 10-second gap.
                    _exCounter.ResetExceptionCount();
                }
            }
            catch (Exception ex)
            {
                _exCounter.IncrExceptionCount();
                _exCounter.AddToExceptionList("Project monitor rescan type: " + getDisplayName(pm.Name), ex);
                _log.Warn("Rescan of Project type: " + getDisplayName(pm.Name) + "; exception thrown: ", ex);
            }
        }

        private string showTimespan(TimeSpan duration)
        {
            // Minutes is only the minutes part of the TimeSpan. 90 seconds gives "", and 2 hours 5
            // minutes gives " in 5 minutes".
            if (duration.Minutes > 1)
            {
                return string.Format(" in {0} minutes", duration.Minutes);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Checks run in this order: project version when the plugin needs one, then Active, then
        /// the remote rules below. The first failure decides.
        /// </summary>
        private bool shouldMonitor(Project p, IProjMonitor pm)
        {
            if (pm.AllProjectIsOneRevitVersion && null == p.ExternalProjectRevitVersion)
            {
                _log.Warn("The project version was not found in database. Project : " + p.Name);
                return false;
            }
            if (!p.Active)
            {
                _log.Debug("Project " + p.Name + " is not monitored because it is not active!");
                return false;
            }

            // logic goes like this : 
            // if this is the remote monitor
            //    then project must be remote monitored true and must be for my machine
            // if this is the local monitor
            //    then project must be remote monitored false

            if (this.RemoteMonitor)
            {
                if (!p.RemoteMonitored)
                {
                    _log.Warn("The project " + p.Name + " is not remote monitored, skipping");
                    return false;
                }
                else
                {
                    if (!isOnMyMachine(p))
                    {
                        _log.Warn("The project " + p.Name + " is remote monitored on a different machine, skipping");
                        return false;
                    }
                }
            }
            else
            {
                if (!p.RemoteMonitored)
                {
                    ;// good to go
                }
                else
                {
                    _log.Warn("The project " + p.Name + " is remote monitored, skipping");
                    return false;
                }
            }
            return true;
        }

        private bool isOnMyMachine(Project p)
        {
            if (string.IsNullOrEmpty(p.RemoteMachine))
            {
                _log.Error("Remote machine is empty for the project: " + p.Name + " unable to tell if " + Environment.MachineName + " should monitor the files!");
                return false;
            }
            // The machine name is uppercased, but RemoteMachine is compared as stored, so it must
            // be stored in upper case.
            if (Environment.MachineName.ToUpper() == p.RemoteMachine)
            {
                return true;
            }
            return false;
        }

        internal static ProjectData GetProjectDataFromDb(Project p, bool forceFileVersionScan = false, bool recurse = true, List<FileDetails> existingFileList = null, IDictionary<string, string> projectSettings = null, IList<string> supportedExtensions = null)
        {

            var fl = new FilterFiles(ProjectFileFilter.CreateFromDB(p.FileFilters.ToList()), supportedExtensions);
            var extraFolders = p.AdditionalWorkingFolders.Select(x => x.WorkingFolder).ToList();
            // ExternalProjectRevitVersion is used when it is non-empty. Otherwise the version
            // comes from RevitServerVersion.
            var ret = new ProjectData(p.Name, p.Id, p.ExternalProjectId, p.WorkingFolder, p.LastScanDate, p.ProjectExternalDatasource, string.IsNullOrEmpty(p.ExternalProjectRevitVersion) ? p.RevitServerVersion : p.ExternalProjectRevitVersion,
                fl.TestFileAgainstFilters, existingFileList, extraFolders, supportedExtensions)
            {
                Recurse = recurse,
                ForceFileVersion = forceFileVersionScan,
                FileFilterHash = ProjectMonitorManager.getProjectFilterHash(p)
            };
            ret.Settings = projectSettings;
            return ret;
        }

        /// <summary>
        /// Sums the string hashes, so the result does not depend on filter order. Overflow wraps in
        /// the default unchecked context. A project with no filters gives 0.
        /// </summary>
        private static int getProjectFilterHash(Project p)
        {
            if (p == null)
                return 0;
            if (p.FileFilters == null)
                return 0;
            if (p.FileFilters.Count == 0)
                return 0;
            var ret = 0;

            foreach (var item in p.FileFilters)
            {
                var hash = item.ToString().GetHashCode();
                ret += hash;
            }

            return ret;
        }

        /// <summary>
        /// Null inputs throw before anything changes. Otherwise the steps are: project deletion,
        /// added files, modified files, removed files, then LastScanDate and submit. Build
        /// notifications go out only after the submit.
        /// </summary>
        private void modifyDatabase(TaskDataClassesDataContext context, Project p, List<RevitServerModel> models, ProjectChanges projChanges, bool useProjectVersion)
        {

            if (null == projChanges)
            {
                throw new NullReferenceException("No project changes input to modify database!");
            }
            if (null == models)
            {
                throw new NullReferenceException("No revit model input to modify database!");
            }
            if (null == context)
            {
                throw new NullReferenceException("No data context input to modify database!");
            }
            bool hasModifications = false;
            List<BuildChangeNotification> notifications = new List<BuildChangeNotification>();

            if (projChanges.projectDeleted)
            {
                _log.Info("Project: " + p.Name + " removed");
                // Deleting all models does not stop the added, modified and removed lists from
                // being processed afterwards.
                context.RevitServerModels.DeleteAllOnSubmit(p.RevitServerModels);
                hasModifications = true;
            }
            if (null != projChanges.addedFiles)
            {
                foreach (var item in projChanges.addedFiles)
                {
                    var newModel = ProjectMonitorManager.buildRevitServerModel(p, item, useProjectVersion);
                    _log.Debug("New Model " + Path.GetFileName(item.RelativePath) + " added to Dalrafen project " + p.Name);
                    context.RevitServerModels.InsertOnSubmit(newModel);
                    hasModifications = true;
                    ActivityItem act = ActivityItems.getActivityFromNewModel(context, newModel, true);

                    context.ActivityItems.InsertOnSubmit(act);
                }
            }
            if (null != projChanges.modifiedFiles)
            {
                // The call comes before the ||, so it runs even when hasModifications is already
                // true. Swapping the operands would skip it.
                hasModifications = modifyRevitServerModelsTable(p, projChanges.modifiedFiles, notifications, context) || hasModifications;
                if (projChanges.userModificationHistory != null)
                {
                    _log.Info("Found " + projChanges.userModificationHistory.Count.ToString() + " models changed in project " + p.Name + " since the last scan");
                }
                // Called even when the history is null. It returns early in that case or when
                // ErrorOnInvalidProjectChanges is off.
                checkUserForModifyingInvalidProject(p, projChanges.userModificationHistory);
            }
            if (null != projChanges.removedFiles)
            {
                foreach (var item in projChanges.removedFiles)
                {
                    var oldModel = this.getRevitServerModel(p, item.ExternalId, item.RelativePath);
                    if (oldModel != null)
                    {
                        _log.Info("Model " + Path.GetFileName(item.RelativePath) + " removed from Dalrafen project " + p.Name);
                        ActivityItem act = new ActivityItem()
                        {
                            DateStamp = DateTime.UtcNow,
                            Type = "Deletion",
                            Message = "The file: " + oldModel.Path + " has been deleted..."
                        };
                        if (p != null)
                        {
                            act.ProjectId = p.Id;
                        }
                        context.ActivityItems.InsertOnSubmit(act);

                        // Child LocalServerFiles rows are queued for deletion along with the
                        // model.
                        if (oldModel.LocalServerFiles != null)
                        {
                            foreach (var item2 in oldModel.LocalServerFiles)
                            {
                                context.LocalServerFiles.DeleteOnSubmit(item2);
                            }
                        }
                        context.RevitServerModels.DeleteOnSubmit(oldModel);

                        hasModifications = true;
                    }
                }
            }
            if (hasModifications)
            {
                _log.Info("Completed synch to Dalrafen project models for " + p.Name + ".");

                if (projChanges.addedFiles != null && projChanges.addedFiles.Count > 0)
                {
                    _log.InfoFormat(" => {0} new models - {1}", projChanges.addedFiles.Count, string.Join(",", (from x in projChanges.addedFiles select x.RelativePath).ToList()));
                }
                if (projChanges.modifiedFiles != null && projChanges.modifiedFiles.Count > 0)
                {
                    _log.InfoFormat(" => {0} modified models - {1}", projChanges.modifiedFiles.Count, string.Join(",", (from x in projChanges.modifiedFiles select x.Key.RelativePath).ToList()));
                }
                if (projChanges.removedFiles != null && projChanges.removedFiles.Count > 0)
                {
                    _log.InfoFormat(" => {0} removed models - {1}", projChanges.removedFiles.Count, string.Join(",", (from x in projChanges.removedFiles select x.RelativePath).ToList()));
                }
            }

            // Set on every call, even with no changes, so a crawl that found nothing still moves
            // the scan date and submits.
            p.LastScanDate = DateTime.UtcNow;
            // Always passes true, so immediate tasks are generated after every successful crawl.
            submitChangesInProject(context, p, true);

            // Sending defaults to on when the setting is absent.
            if (notifications.Count > 0 && _settings.GetBool("Send Build Change Notifications", true))
            {
                if (_notifications != null)
                {
                    _notifications.SendBuildChangeNotifications(p, notifications);
                }
                else
                {
                    _log.Warn("Unable to send build change notifications after crawling files in " + p.Name);
                }
            }


        }

        /// <summary>
        /// Does anything only when ErrorOnInvalidProjectChanges is true and a history was
        /// collected. A user name with no RevitUser row always counts as a violation, with display
        /// name UNKNOWN.
        /// </summary>
        private void checkUserForModifyingInvalidProject(Project p, IDictionary<FileDetails, IList<ModelHistory>> userModificationHistory)
        {
            if (ErrorOnInvalidProjectChanges)
            {
                _log.Debug("Error on invalid changes : " + this.ErrorOnInvalidProjectChanges.ToString());
            }
            if (null == userModificationHistory)
            {
                return;
            }
            if (!ErrorOnInvalidProjectChanges)
            {
                return;
            }
            var usersDA = new UsersDataAccess(_connectionString);
            IList<ModelFileHistory> invalidUsersChanged = new List<ModelFileHistory>();
            _log.Info("Gathering users that violated access permissions.");
            foreach (var modHistory in userModificationHistory)
            {
                var path = modHistory.Key.RelativePath;
                foreach (var item in modHistory.Value)
                {
                    var revitUser = usersDA.GetRevitUserByName(item.User);
                    if (null != revitUser)
                    {
                        if (!usersDA.CanAccessProject(revitUser.Id, p.Id))
                        {
                            _log.Info(item.User + " violated access rules for " + path);
                            // The display name is "First Last". If only one part is set, a leading
                            // or trailing space is left. If both are empty, the name is UNKNOWN.
                            invalidUsersChanged.Add(new ModelFileHistory(path, item.User, !string.IsNullOrEmpty(revitUser.Firstname) || !string.IsNullOrEmpty(revitUser.Lastname) ? string.Format("{0} {1}", revitUser.Firstname, revitUser.Lastname) :
                                "UNKNOWN", item.Date, item.Comment, item.VersionNumber));
                        }
                        else
                        {
                            _log.Info(item.User + " has access to modify " + path);
                        }
                    }
                    else
                    {
                        invalidUsersChanged.Add(new ModelFileHistory(path, item.User, "UNKNOWN", item.Date, item.Comment, item.VersionNumber));
                    }
                }
            }
            _log.Info("Found " + invalidUsersChanged.Count.ToString() + " model changes in project " + p.Name + " that were made by invalid users since the last scan .");

            if (null != invalidUsersChanged && invalidUsersChanged.Count > 0 && null != this._notifications)
            {
                _notifications.SendUsersViolatingAccessEmail(p, invalidUsersChanged);
            }
        }

        /// <summary>
        /// Returns true if any modified file changed a stored field. ModifiedType is tested flag by
        /// flag, so one entry can update several fields.
        /// </summary>
        private bool modifyRevitServerModelsTable(Project p, IDictionary<FileDetails, ProjectChanges.ModifiedType> modifiedFiles, List<BuildChangeNotification> notifications, TaskDataClassesDataContext context)
        {
            bool ret = false;
            foreach (var pair in modifiedFiles)
            {
                var oldModel = this.getRevitServerModel(p, pair.Key.ExternalId, pair.Key.RelativePath);
                if (oldModel == null)
                {
                    _log.Debug("Unable to find model in Dalrafen database by external id (" + pair.Key.ExternalId + ") or by path (" + pair.Key.RelativePath + ")");
                    continue;
                }
                List<string> changesConcise = new List<string>();

                if (pair.Value.HasFlag(ProjectChanges.ModifiedType.LastModifiedBy))
                {
                    changesConcise.Add(ProjectChanges.ModifiedType.LastModifiedBy.ToString());
                    _log.Debug("Model " + Path.GetFileName(pair.Key.RelativePath) + " has updated user");
                    oldModel.LastModifiedBy = pair.Key.LastModifiedBy;
                    ret = true;
                }
                if (pair.Value.HasFlag(ProjectChanges.ModifiedType.LastModifiedDate))
                {
                    changesConcise.Add(ProjectChanges.ModifiedType.LastModifiedDate.ToString());
                    _log.Debug("Model " + Path.GetFileName(pair.Key.RelativePath) + " has updated date");
                    oldModel.LastModified = FileDetails.checkDateTimeRange(pair.Key.LastModifiedDateTime, (string msg) => { _log.Info(msg); });
                    ret = true;
                }
                if (pair.Value.HasFlag(ProjectChanges.ModifiedType.Version))
                {
                    changesConcise.Add(ProjectChanges.ModifiedType.Version.ToString());
                    _log.Debug("Model " + Path.GetFileName(pair.Key.RelativePath) + " has updated version");
                    oldModel.VersionNumber = pair.Key.VersionNumber;
                    oldModel.URN = pair.Key.ViewableUrn;
                    ret = true;
                }
                if (pair.Value.HasFlag(ProjectChanges.ModifiedType.Path))
                {
                    changesConcise.Add(ProjectChanges.ModifiedType.Path.ToString());
                    _log.Debug("Model " + Path.GetFileName(pair.Key.RelativePath) + " has updated path");
                    oldModel.Path = pair.Key.RelativePath;
                    ret = true;
                }
                if (pair.Value.HasFlag(ProjectChanges.ModifiedType.RevitVersion))
                {
                    changesConcise.Add(ProjectChanges.ModifiedType.RevitVersion.ToString());
                    _log.Debug("Model " + Path.GetFileName(pair.Key.RelativePath) + " has updated Revit version");
                    oldModel.RevitVersion = pair.Key.RevitVersion;
                    ret = true;
                }
                if (pair.Value.HasFlag(ProjectChanges.ModifiedType.Size))
                {
                    changesConcise.Add(ProjectChanges.ModifiedType.Size.ToString());
                    _log.Debug("Model " + Path.GetFileName(pair.Key.RelativePath) + " has updated size");
                    oldModel.ModelSize = pair.Key.Size;
                    ret = true;
                }
                if (pair.Value.HasFlag(ProjectChanges.ModifiedType.RevitBuild))
                {
                    // A notification is made only when both the old and the new build are known,
                    // meaning neither is "UNKNOWN".
                    if (pair.Key.RevitBuild.ToUpper() != "UNKNOWN" && oldModel.RevitBuild.ToUpper() != "UNKNOWN")
                    {
                        BuildChangeNotification notif = new BuildChangeNotification()
                        {
                            OldBuild = oldModel.RevitBuild,
                            NewBuild = pair.Key.RevitBuild,
                            Filename = pair.Key.RelativePath
                        };
                        notifications.Add(notif);
                        _log.Debug("Model " + Path.GetFileName(pair.Key.RelativePath) + " has updated build");
                        if (oldModel.RevitBuild == pair.Key.RevitBuild)
                        {
                            _log.Warn("Model" + Path.GetFileName(pair.Key.RelativePath) + " has updated build but looks the same: " + oldModel.RevitBuild);
                        }
                    }
                    changesConcise.Add(ProjectChanges.ModifiedType.RevitBuild.ToString());
                    ret = true;
                    // Assigned after the notification has captured OldBuild. Moving this above it
                    // would make both builds equal.
                    oldModel.RevitBuild = pair.Key.RevitBuild;
                }
                else
                {
                    if (ret)
                    {
                        _log.Debug("Found new model activity for: " + oldModel.GetName());
                        ActivityItem act = ActivityItems.getActivityFromNewModel(context, oldModel, false);
                        context.ActivityItems.InsertOnSubmit(act);
                    }
                }
                if (ret) _log.DebugFormat("Model {0} Changes found: {1}", Path.GetFileName(pair.Key.RelativePath), string.Join(", ", changesConcise));


            }
            return ret;
        }


        private void submitChangesInProject(TaskDataClassesDataContext context, Project p, bool changesNeedImmediateTasks)
        {
            // The extra validation runs only with debug logging on. Its failure is only logged,
            // and the submit below still runs.
            if (_log.IsDebugEnabled)
            {
                _log.Debug("Validating changes to be made to the models");
                try
                {
                    context.CheckChanges();
                    _log.Debug("The selected changes appear to be valid");
                }
                catch (Exception ex)
                {
                    _log.Error("Error valid model changes(adds) in project: " + p.Name, ex);
                }
            }
            try
            {
                // ContinueOnConflict attempts every change and reports all conflicts together in
                // one ChangeConflictException.
                context.SubmitChanges(System.Data.Linq.ConflictMode.ContinueOnConflict);
            }
            catch (System.Data.Linq.ChangeConflictException ex)
            {
                var msg = ex.Message;
                _log.Error("Concurrency error when submitting model changes", ex);
                _log.Error("The following objects are in conflict:");
                foreach (System.Data.Linq.ObjectChangeConflict changeConflict in context.ChangeConflicts)
                {

                    _log.Error("  - " + changeConflict.Object.ToString());
                }
                foreach (System.Data.Linq.ObjectChangeConflict changeConflict in context.ChangeConflicts)
                {
                    // Conflicts are resolved but not submitted again in this method.
                    changeConflict.Resolve();
                }

            }
            catch (Exception ex)
            {
                _log.Error("Error submitting model changes in project " + p.Name, ex);
            }
            // Runs even when the submit above failed, because every submit exception is caught.
            if (changesNeedImmediateTasks)
            {
                if (null != this._launchImmediate)
                {
                    this._launchImmediate.GenerateImmediateTasks();// called when files added
                }
                else
                {
                    _log.Debug("Unable to launch immediate tasks after crawling project " + p.Name);
                }
            }
        }

        /// <summary>
        /// Called to see if the given project has the expected watches in place and if the service has the appropriate permissions
        /// </summary>
        /// <returns>whether the watcher was assigned or not.</returns>
        internal bool CheckProjectFileWatches(List<int> changedOrAdded = null)
        {
            // Only the first plugin with watch events is used. Returns false when there is nothing
            // to watch, or when that plugin is not an IFileSystemWatcher.
            var watchers = this.GetProjectMonitorWithWatchers();
            if (null == watchers || watchers.Count == 0)
            {
                if (ProjectScanManager.DebugTest)
                    throw new DebugTestingException("No file watcher project monitors found.");
                else
                    _log.Warn("No file watcher project monitors found.");
                return false;
            }
            if (null == _fbProjectManager)
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugTestingException("No file watcher manager is created!");
                }
                else
                    _log.Warn("No file watcher manager is created!");
                return false;
            }
            var monitor = watchers.FirstOrDefault();
            if (null == monitor)
            {
                if (ProjectScanManager.DebugTest)
                    throw new DebugTestingException("No file watcher project monitors found.");
                else
                    _log.Warn("No file watcher project monitors found.");
                return false;
            }

            if (typeof(IFileSystemWatcher).IsAssignableFrom(monitor.GetType()))
            {
                var fileWatcher = monitor as IFileSystemWatcher;
                var myProjects = this.GetMyProjects(monitor);
                if (null == myProjects || myProjects.Count == 0)
                {
                    _log.Warn("No project to watch for new files on this monitoring service.");
                    return false;
                }
                var ret = _fbProjectManager.CheckProjectFileWatches(fileWatcher, myProjects, changedOrAdded);

                // A count mismatch only logs a warning. The result still comes from
                // _fbProjectManager.
                if (fileWatcher.WatchCount != myProjects.Count)
                {
                    _log.Warn("Watching " + fileWatcher.WatchCount.ToString() + " projects. But there are " + myProjects.Count.ToString() + " projects assigned to this monitoring service");
                }
                else
                {
                    _log.Info("Watching " + fileWatcher.WatchCount.ToString() + " Projects.");
                }

                return ret;
            }
            return false;
        }

        public static RevitServerModel buildRevitServerModel(Project p, FileDetails fd, bool useProjectVersion)
        {
            // A missing date becomes the current UTC time. A present one goes through
            // checkDateTimeRange.
            DateTime dt = fd.LastModifiedDateTime != null ? FileDetails.checkDateTimeRange(fd.LastModifiedDateTime.Value, (string msg) => { _log.Info(msg); }) : DateTime.UtcNow;


            RevitServerModel model = new RevitServerModel()
            {
                Path = fd.RelativePath,
                ExternalId = fd.ExternalId,
                VersionNumber = fd.VersionNumber,
                ProjectId = p.Id,
                LastModified = dt,
                LastModifiedBy = fd.LastModifiedBy,
                Priority = 0,
                RevitBuild = string.IsNullOrEmpty(fd.RevitBuild) ? "UNKNOWN" : fd.RevitBuild,
                RevitVersion = useProjectVersion ? p.ExternalProjectRevitVersion : fd.RevitVersion,
                ModelSize = fd.Size,
                URN = fd.ViewableUrn
            };

            return model;

        }

        /// <summary>
        /// Looks a model up by ExternalId first, then by path with "/" turned into "\", then by the
        /// raw path. Both path matches ignore case. For example, "a/b.rvt" finds a stored
        /// "A\B.RVT".
        /// </summary>
        private RevitServerModel getRevitServerModel(Project p, string externalId, string path)
        {
            RevitServerModel oldModel = null;
            if (!string.IsNullOrEmpty(externalId))
            {
                oldModel = p.RevitServerModels.FirstOrDefault<RevitServerModel>(m => m.ExternalId == externalId);
            }
            if (null == oldModel)
            {

                oldModel = p.RevitServerModels.FirstOrDefault<RevitServerModel>(m => m.Path.ToUpper() == path.ToUpper().Replace("/", "\\"));
            }
            if (null == oldModel)
            {
                // last resort... try falling back to the path
                oldModel = p.RevitServerModels.FirstOrDefault<RevitServerModel>(m => m.Path.ToUpper() == path.ToUpper());
            }
            return oldModel;
        }

        /// <summary>
        /// Detects when the file system watcher updates files in the database
        /// </summary>
        private void pm_DatabaseChanged(object sender, EventArgs e)
        {
            // Raised from plugin watchers, so every failure is caught and logged with its message
            // only, never thrown back into the watcher.
            try
            {
                if (e is System.IO.ErrorEventArgs)
                {
                    var errEvent = e as System.IO.ErrorEventArgs;
                    if (null != errEvent)
                        _fbProjectManager.pm_RevitModelError(sender, errEvent);
                }
                else if (e is ProjectMonitorEventArgs)
                {
                    var args = e as ProjectMonitorEventArgs;
                    if (null == args)
                        return;
                    // One event can carry added, modified and removed files. They are handled in
                    // that order.
                    if (args.projChanges.addedFiles != null)
                    {
                        _fbProjectManager.pm_RevitAdd(sender, args);
                    }
                    if (args.projChanges.modifiedFiles != null)
                    {
                        _fbProjectManager.pm_RevitModified(sender, args);
                    }
                    if (args.projChanges.removedFiles != null)
                    {
                        _fbProjectManager.pm_RevitDeleted(sender, args);
                    }
                }
                else
                {
                    // Unrecognized event args land in the catch below and are only logged.
                    throw new ApplicationException("Event args returned from the Database Changed event are not valid!");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Unable to handle file system change event! Details: " + ex.Message);
            }
        }

        private void updateParallelForMonitors()
        {
            foreach (var pm in _projectsToMonitor)
            {
                // Only these two plugins are switched. All others keep their own
                // UseParallelProjectScan.
                if (pm.Name.ToUpper() == "FILEBASED" || pm.Name.ToUpper() == "BIM360DOCS")
                {
                    pm.UseParallelProjectScan = !this.DisableParallelProjectScan;
                }
            }
        }

        private void updateCollectModelHistoryForMonitors()
        {
            // Only ever sets the flag to true. When the option is off, plugins keep their own
            // value.
            if (!this.ErrorOnInvalidProjectChanges)
            {
                return;
            }
            foreach (var pm in _projectsToMonitor)
            {
                pm.CollectUserChangeHistory = ErrorOnInvalidProjectChanges;
            }
        }

        private void updateLoggingForMonitors()
        {
            foreach (var pm in _projectsToMonitor)
            {
                if (typeof(IRequestResponseAPI).IsAssignableFrom(pm.GetType()))
                {
                    var reqResp = pm as IRequestResponseAPI;
                    reqResp.EnableVerboseLoggingOfRequestApis = this.EnableVerboseLoggingOfRequestApis;
                }
            }
        }




        private void updateRequestTimeoutForMonitors()
        {
            // The setting is read once and shared by every request/response plugin. An empty,
            // non-numeric or unreadable value leaves 3.
            int timeout = 3;
            bool hasAttemptedToParse = false;
            foreach (var pm in _projectsToMonitor)
            {
                if (typeof(IRequestResponseAPI).IsAssignableFrom(pm.GetType()))
                {
                    var reqResp = pm as IRequestResponseAPI;

                    if (!hasAttemptedToParse)
                    {
                        hasAttemptedToParse = true;
                        try
                        {

                            var strVal = _settings.Get("revit server data access timeout", "");
                            if (!string.IsNullOrEmpty(strVal))
                            {
                                if (!int.TryParse(strVal, out timeout))
                                {
                                    timeout = 3;
                                }
                            }
                        }
                        catch { }
                    }
                    reqResp.RequestTimeout = timeout;
                }
            }
        }
    }
}
