/*
 * Discovers project-monitor plugins as MEF exports in the DLLs next to the executing assembly,
 * initializes each one with setting values, and starts one periodic timer per monitor. Each tick,
 * or each requested rescan, lists the project ids assigned to this service and scans each project,
 * in parallel or in sequence. A scan loads the project and its stored models from the database and
 * asks the monitor's Crawl to report added, modified and removed files. It then writes those
 * changes with activity items, submits them, launches immediate tasks, and sends build-change and
 * access-violation notifications. Scans of one project are serialized by a per-project lock and
 * skipped if that project finished within the last 10 seconds. The constructor performs discovery,
 * InitPlugins must then be called to start the timers, and file-watcher events are forwarded to
 * FileBasedProjectManager.
 */
using Dalrafen.Common.Assemblies;
using Dalrafen.Common.Encryption;
using Dalrafen.ModelStorage;
using Dalrafen.SysUtils;
using Dalrafen.Tasks.Helpers;
using Telsavia.Tasks;
using Telsavia.Tasks.CollectDataWatchers;
using Telsavia.Tasks.Collectors;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Debug;
using Telsavia.Tasks.DataServices;
using Telsavia.Tasks.EvaluateLicenses;
using Telsavia.Tasks.ProjectMonitors;
using Newtonsoft.Json;
using RVTExplorer;
using RVTReader.RVT;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Security.Principal;
using Dalrafen.IProjectMonitor;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Owns the discovered monitors and the timers it creates for them; Dispose stops and disposes
    /// those timers, so the instance must be disposed to end periodic crawling.
    /// </summary>
    internal class ProjectMonitorManager : IDisposable
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Filled by container.ComposeParts(this) in FindProjectPlugins. It stays null if
        /// composition fails before that call, which is why several members test it for null and
        /// return null, 0 or an empty string.
        /// </summary>
        [ImportMany(typeof(IProjMonitor))]
        private IEnumerable<IProjMonitor> _projectsToMonitor;
        private readonly Settings _settings;
        private readonly ProjectSettingsService _projectSettingsService;
        private readonly ImmediateTasks _launchImmediate;
        private readonly string _connectionString;
        private readonly ExceptionCounts _exCounter;
        /// <summary>
        /// Keyed by monitor Name plus " Timer". Created lazily by InitProjectMonitorPlugins or
        /// DoRescan, and only when at least one monitor was discovered; Dispose returns at once
        /// while it is still null.
        /// </summary>
        private Dictionary<string, System.Timers.Timer> _projMonitorTimers;
        /// <summary>
        /// Built after plugin discovery. It receives forwarded watcher events, does the
        /// missed-model check after each crawl, and performs the file-watch setup in
        /// CheckProjectFileWatches.
        /// </summary>
        private FileBasedProjectManager _fbProjectManager;
        private Notifications _notifications;
        /// <summary>
        /// These flags are set in the constructor before discovery runs. Verbose logging, parallel
        /// scanning and history collection are copied into the monitors once, during
        /// FindProjectPlugins, so setting them later here does not reach the monitors.
        /// DisableFileSystemWatchers is read again on each InitProjectMonitorPlugins call.
        /// </summary>
        public bool EnableVerboseLoggingOfRequestApis { get; set; }
        public bool DisableFileSystemWatchers { get; set; }
        public bool DisableParallelProjectScan { get; set; }
        /// <summary>
        /// In remote mode only FILEBASED and PROJECTWISEMONITOR assemblies are loaded, only "file"
        /// projects are supported, and ProjectOps filters the project list for remote mode.
        /// shouldMonitor then accepts only remote-monitored projects assigned to this machine.
        /// </summary>
        public bool RemoteMonitor { get; internal set; }
        /// <summary>
        /// When true, monitors are told to collect user change history, and
        /// checkUserForModifyingInvalidProject compares each modifying user against project access
        /// after a crawl.
        /// </summary>
        public bool ErrorOnInvalidProjectChanges { get; internal set; }

        private int _minutesToOutputScanSummary = 15; // output summary of scanning status once, subsequent scans wont output until 15 minutes later.
        /// <summary>
        /// Set at construction time, so the first scanning summary is written only after more than
        /// 15 minutes have passed since the manager was created. It is shared by all monitors and
        /// all crawl threads.
        /// </summary>
        private DateTime lastScanSummary = DateTime.UtcNow;
        /// <summary>
        /// UTC completion time of the last scan per project id. checkOneProjectForChanges writes it
        /// after every scan, failed or not, and reads it to skip a new scan that starts within 10
        /// seconds.
        /// </summary>
        private ConcurrentDictionary<int, DateTime> _projectFinishedScanTimes = new ConcurrentDictionary<int, DateTime>();
        /// <summary>
        /// The indexer hands out the object used with Monitor for a given project id; a null result
        /// aborts that project's scan with an error log.
        /// </summary>
        private MultiLockObjects<int> _projectLockObjects = new MultiLockObjects<int>();
        /// <summary>
        /// Project id to project name for scans that are running. It is filled after the lock is
        /// acquired and emptied on completion, and its values are printed in the periodic summary.
        /// </summary>
        private readonly ConcurrentDictionary<int, string> _scanningProjects = new ConcurrentDictionary<int, string>();
        /// <summary>
        /// Keys are compared with the default case-sensitive comparer against the monitor's Name,
        /// so only a monitor named exactly "ProjectWise" receives these categories. Every other
        /// monitor starts from an empty list and gets only the four values added in
        /// InitProjectMonitorPlugins.
        /// </summary>
        private Dictionary<string, List<string>> _typeToSettingCategories = new Dictionary<string, List<string>>()
        {
            {
                "ProjectWise", new List<string>(new string[] {"GENERAL", "TASK PROCESSING", "PROJECTWISE"})
            }
        };
        /// <summary>
        /// Every flag is assigned before FindProjectPlugins runs, because discovery reads
        /// RemoteMonitor to filter assemblies and pushes the logging, parallel and history flags
        /// into each monitor. Moving the discovery call earlier would give the monitors default
        /// false values.
        /// </summary>
        internal ProjectMonitorManager(string connStr, Settings settings, ImmediateTasks launchImmediate, ExceptionCounts exCounter, Notifications notif,
            bool Remote, bool enableVerboseLogging,  bool disableFileSystemWatchers, bool disableParallel, bool errorOnInvalidProject)
        {
            RemoteMonitor = Remote;
            ErrorOnInvalidProjectChanges = errorOnInvalidProject;
            DisableFileSystemWatchers = disableFileSystemWatchers;
            EnableVerboseLoggingOfRequestApis = enableVerboseLogging;
            DisableParallelProjectScan = disableParallel;

            _connectionString = connStr;
            _settings = settings;

            _projectSettingsService = new ProjectSettingsService(connStr);
            _launchImmediate = launchImmediate;
            _exCounter = exCounter;
            _notifications = notif;

            FindProjectPlugins();

            // Created after discovery, so a plugin loading failure logged by FindProjectPlugins
            // still leaves a usable FileBasedProjectManager.
            _fbProjectManager = new FileBasedProjectManager(connStr, _notifications, _launchImmediate, settings);
        }

        /// <summary>
        /// Matches by upper-casing both names, so "bim360docs" finds a monitor named "BIM360DOCS".
        /// It returns the first match, or null when nothing matches or composition never assigned
        /// the monitor list. A null name throws on ToUpper.
        /// </summary>
        internal IProjMonitor GetProjectMonitor(string name)
        {
            if (_projectsToMonitor == null)
            {
                return null;
            }

            var pm = _projectsToMonitor.Where(x => x.Name.ToUpper() == name.ToUpper()).FirstOrDefault();
            if (pm != null)
            {
                return pm;
            }

            return null;
        }

        /// <summary>
        /// Returns the monitors that report HasWatchEvents, which can be an empty list. It returns
        /// null only when the monitor list was never composed.
        /// </summary>
        internal List<IProjMonitor> GetProjectMonitorWithWatchers()
        {
            if (_projectsToMonitor == null)
            {
                return null;
            }

            var watchers = _projectsToMonitor.Where(x => x.HasWatchEvents).ToList();
            if (watchers != null)
            {
                return watchers;
            }

            return null;
        }

        /// <summary>
        /// Must be called after construction to initialize monitors and start their crawl timers;
        /// constructing the manager only discovers them.
        /// </summary>
        internal void InitPlugins()
        {
            //Initialize model (file) monitors (currently only 1 usually)
            InitProjectMonitorPlugins();
        }

        /// <summary>
        /// Case-insensitive mapping of monitor names to log labels; the crawling flag changes only
        /// the bim360docs label. For example, ("BIM360DOCS", true) gives "BIM360 Docs/ACC (Second
        /// Scan)", and an unknown name such as "ProjectWise" is returned unchanged.
        /// </summary>
        private string getDisplayName(string name, bool crawling)
        {
            if (name.ToLower() == "skyscraper") return "BIM360 Teams";
            else if (name.ToLower() == "bim360docs") return crawling ? "BIM360 Docs/ACC (Second Scan)" : "BIM360 Docs";
            else if (name.ToLower() == "file") return "File-Based";
            return name;
        }

        /// <summary>
        /// Case-insensitive. A remote monitor accepts only "file"; the normal service accepts
        /// projectwise, skyscraper, bim360docs, remote and file.
        /// </summary>
        internal bool SupportedProjectType(string type)
        {
            if (RemoteMonitor) //special case...
            {
                return type.ToLower() == "file";
            }
            else
            {
                return type.ToLower() == "projectwise"
                    || type.ToLower() == "skyscraper"
                    || type.ToLower() == "bim360docs"
                    || type.ToLower() == "remote"
                    || type.ToLower() == "file";
            }
        }

        /// <summary>
        /// The first three types are returned with the caller's casing, for example "ProjectWise"
        /// stays "ProjectWise". "remote" becomes "remoterevitserver", "file" becomes "FILEBASED",
        /// and any other value throws ApplicationException.
        /// </summary>
        internal static string ScanType(string type)
        {
            if (type.ToLower() == "projectwise"
                    || type.ToLower() == "skyscraper"
                    || type.ToLower() == "bim360docs")
                return type;

            if (type.ToLower() == "remote") return "remoterevitserver";
            if (type.ToLower() == "file") return "FILEBASED";
            throw new ApplicationException("Not a valid project manager scan type: " + type);
        }

        /// <summary>
        /// Runs a full crawl of every discovered monitor, one after another, on the caller's thread
        /// with timed=false, which changes only the log prefix. It also creates the timer
        /// dictionary if initialization has not yet done so.
        /// </summary>
        internal void DoRescan()
        {
            if (AvailableNumberOfProjects > 0 && _projMonitorTimers == null)
            {
                _projMonitorTimers = new Dictionary<string, System.Timers.Timer>();
            }

            foreach (IProjMonitor pm in _projectsToMonitor)
            {
                _log.Info("Rescanning " + getDisplayName(pm.Name, false) + " projects for changes.");
                doCrawlTimerAction(pm, false);
            }
        }

        /// <summary>
        /// Looks the monitor up case-insensitively. Without a list it crawls all of that monitor's
        /// projects. With a list it scans each given project id in turn and forces a file-version
        /// scan. It returns false only when no monitor matches, and logs the available names when a
        /// monitor list exists.
        /// </summary>
        internal bool DoRescan(string type, List<int> listofProjects=null)
        {
            var pm = GetProjectMonitor(type);
            if (pm != null)
            {
                if (listofProjects == null)
                {
                    _log.Info("Rescanning " + type + " project for changes.");
                    doCrawlTimerAction(pm, false);
                }
                else
                {
                    foreach (var pId in listofProjects)
                    {
                        _log.Info("Rescanning " + type + " project " + pId.ToString() + " for changes.");
                        // The true flag becomes ProjectData.ForceFileVersion through
                        // GetProjectDataFromDb. Timed crawls leave it false.
                        checkOneProjectForChanges(pId, pm, true); //force hard modify history scan
                    }
                }
            }
            else
            {
                if (_projectsToMonitor != null)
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

        /// <summary>
        /// Only the monitor's Name is lower-cased, so type must already be lower-case to match.
        /// First throws InvalidOperationException when no monitor matches. The list is rebuilt and
        /// reassigned rather than changed in place.
        /// </summary>
        internal void RemoveProjMonitor(string type)
        {
            var temp = _projectsToMonitor.ToList();
            temp.Remove(temp.First(pm => pm.Name.ToLower() == type));
            _projectsToMonitor = temp.AsEnumerable();
        }

        /// <summary>
        /// Each timer is stopped before it is disposed so no further Elapsed events are queued. The
        /// dictionary is then cleared. Nothing happens if no timer dictionary was ever created.
        /// </summary>
        public void Dispose()
        {
            if (_projMonitorTimers == null) return;

            foreach (var timer in _projMonitorTimers)
            {
                var t = timer.Value;
                t.Stop();
                t.Dispose();
            }
            _projMonitorTimers.Clear();
        }

        /// <summary>
        /// Builds one AggregateCatalog from every *.dll in the executing assembly's folder and
        /// composes this instance to fill the imported monitors. It then copies the manager's flags
        /// into them. A failure on one file is logged at Debug level and that file is skipped. Any
        /// other exception is logged as Fatal and swallowed, which can leave the monitor list null.
        /// </summary>
        internal void FindProjectPlugins()
        {
            try
            {
                var catalog = new AggregateCatalog();

                string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var dirInfo = new DirectoryInfo(directoryName);
                var fileInfos = dirInfo.GetFileSystemInfos("*.dll");

                _log.Debug("Checking for monitors available for " + (RemoteMonitor ? "Remote Monitor." : "Monitoring Service"));

                foreach (var file in fileInfos)
                {
                    // In remote mode, a file is kept only if its full path, upper-cased, contains
                    // FILEBASED or PROJECTWISEMONITOR. Because the test uses the full path, a
                    // matching folder name also lets a file through.
                    if (RemoteMonitor && !file.FullName.ToUpper().Contains("FILEBASED") && !file.FullName.ToUpper().Contains("PROJECTWISEMONITOR")) continue;
                    try
                    {
                        // DLLs whose file name starts with "azure." (in any case) are never loaded
                        // as catalogs.
                        if (Path.GetFileNameWithoutExtension(file.Name).ToLower().StartsWith("azure.")) continue;
                        _log.Debug("Loading file: " + Path.GetFileName(file.Name));
                        // Enumerating Parts makes the catalog inspect the assembly's types now. A
                        // type-load failure then surfaces inside this per-file try, where it can
                        // be logged and skipped, before the catalog is added to the aggregate.
                        var asmCatalog = new AssemblyCatalog(System.Reflection.Assembly.LoadFile(file.FullName));
                        var exports = asmCatalog.Parts.ToArray();
                        catalog.Catalogs.Add(asmCatalog);
                    }
                    catch (Exception ex)
                    {
                        //just skip it
                        if (ex is ReflectionTypeLoadException)
                        {
                            // Each loader exception names a type that could not be loaded and why,
                            // which the outer exception alone does not show.
                            Exception[] loaderExceptions = (ex as ReflectionTypeLoadException).LoaderExceptions;
                            _log.Debug("Exception loading file monitor " + file.FullName + " in directory " + directoryName + "! : ");
                            foreach (var loaderEx in loaderExceptions)
                            {
                                _log.Debug("Loading exception " + loaderEx.ToString());
                            }
                        }
                        _log.Debug("Invalid file " + file.FullName + " in directory " + directoryName + ".", ex);
                    }
                }

                // Composition assigns every IProjMonitor export found in the added catalogs to the
                // ImportMany field. An empty catalog yields an empty sequence.
                var container = new CompositionContainer(catalog);
                container.ComposeParts(this);

                if (AvailableNumberOfProjects > 0)
                {
                    _log.Info("Project types to monitor : " + ProjectTypeListedByNames);
                }
                else
                {
                    _log.Info("Did not find any project types to monitor");
                }

                // These four steps must follow composition, because each one enumerates the
                // monitor list and copies a manager flag or setting into the monitors.
                updateLoggingForMonitors();
                updateParallelForMonitors();
                updateRequestTimeoutForMonitors();
                updateCollectModelHistoryForMonitors();
            }
            catch (Exception e)
            {
                _log.Fatal("Error composing monitoring libraries!", e);
            }
        }

        /// <summary>
        /// Counts by enumerating the imported sequence on each call; returns 0 before composition.
        /// </summary>
        internal int AvailableNumberOfProjects
        {
            get
            {
                if (_projectsToMonitor == null)
                {
                    return 0;
                }

                return _projectsToMonitor.Count();
            }
        }

        /// <summary>
        /// Numbers each monitor out of the total, for example with monitors File and BIM360DOCS it
        /// gives "1/2 - File, 2/2 - BIM360DOCS". It returns an empty string when the monitor list
        /// is null.
        /// </summary>
        internal string ProjectTypeListedByNames
        {
            get
            {
                var result = string.Empty;

                if (_projectsToMonitor == null)
                {
                    return result;
                }

                int count = 0;
                foreach (var pm in _projectsToMonitor)
                {
                    if (count == 0)
                    {
                        result = string.Format("{0}/{1} - {2}", ++count, AvailableNumberOfProjects, pm.Name);
                        continue;
                    }
                    result += string.Format(", {0}/{1} - {2}", ++count, AvailableNumberOfProjects, pm.Name);
                }

                return result;
            }
        }

        /// <summary>
        /// For each monitor in turn it builds setting values, calls Initialize, subscribes to
        /// watcher events, and starts a self-restarting crawl timer. A monitor whose Initialize
        /// returns false, or whose DatabaseProjectLookup is empty, gets no timer. An exception for
        /// one monitor is logged and the loop moves on to the next.
        /// </summary>
        internal void InitProjectMonitorPlugins()
        {
            _log.Debug("Finding project monitors");
            if (AvailableNumberOfProjects > 0 && _projMonitorTimers == null)
            {
                _projMonitorTimers = new Dictionary<string, System.Timers.Timer>();
            }

            if (_projectsToMonitor == null)
            {
                _log.Info("No project monitors!");
                return;
            }

            // Counts only monitors that reach this loop. The first monitor gets 1, which feeds the
            // interval multiplier below.
            int sequence = 0;
            foreach (var pm in _projectsToMonitor)
            {
                try
                {
                    _log.Info("Initializing project monitor: " + getDisplayName(pm.Name, false));
                    sequence++;

                    List<string> cats;
                    List<SettingValues> settingValues;

                    // Only monitors listed in _typeToSettingCategories fetch stored setting
                    // categories; the rest start from an empty list.
                    if (_typeToSettingCategories.TryGetValue(pm.Name, out cats) && cats != null)
                    {
                        settingValues = _settings.GetSettingsCategories(cats);
                    }
                    else
                    {
                        settingValues = new List<SettingValues>();
                    }
                    // If the settings service returns null, the monitor is skipped without a log
                    // and without a timer.
                    if (settingValues != null)
                    {
                        // These four values are appended for every monitor whatever its categories
                        // are. The buffer multiple defaults to 8 when the setting is missing, and
                        // the watcher flag is passed as text such as "True".
                        settingValues.Add(new SettingValues("USERNAME", getSecretUserName(), "", ""));
                        settingValues.Add(new SettingValues("ConnectionString", _connectionString, "", ""));
                        settingValues.Add(new SettingValues("FileSystemBufferMultiple", _settings.GetInt("File System Buffer Multiple", 8).ToString(), "", ""));
                        settingValues.Add(new SettingValues("DISABLEFSWATCHERS", DisableFileSystemWatchers.ToString(), "", ""));

                        if (pm.Initialize(settingValues))
                        {
                            // Without a lookup string GetMyProjects cannot find this monitor's
                            // projects, so neither a watcher subscription nor a timer is set up.
                            if (string.IsNullOrEmpty(pm.DatabaseProjectLookup))
                            {
                                _log.Warn("No project lookup string to find project " + getDisplayName(pm.Name, false) + "!  Unable to start crawl of files!");
                                continue;
                            }
                            if (pm.HasWatchEvents)
                            {
                                // Only monitors that implement IFileSystemWatcher can raise
                                // DatabaseChanged. Other monitors with HasWatchEvents get a
                                // warning and are still crawled by their timer.
                                if (typeof(IFileSystemWatcher).IsAssignableFrom(pm.GetType()))
                                {
                                    (pm as IFileSystemWatcher).DatabaseChanged += pm_DatabaseChanged;
                                }
                                else
                                {
                                    _log.Warn("No project watcher interface for " + getDisplayName(pm.Name, false) + "!  Unable to watch files!");
                                }
                            }

                            //Timer per monitor - have it crawl the files periodically....
                            var multiplierStr = string.Format("1.{0}", sequence);
                            // The multiplier comes from the text "1." followed by the sequence,
                            // read with the invariant culture. Sequence 1 gives 1.1, 2 gives 1.2,
                            // 10 gives "1.10", which is 1.1, and 12 gives 1.12. If parsing fails,
                            // the multiplier stays 1.0.
                            double multiplier = 1.0;
                            try
                            {
                                multiplier = Convert.ToDouble(multiplierStr, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                //default it on error.
                            }
                            // CrawlInterval is taken as minutes. For example, 30 minutes for the
                            // second monitor gives 30 × 1.2 × 1000 × 60 = 2,160,000 ms, which is
                            // 36 minutes. An interval of zero or less makes the Timer constructor
                            // throw, and the per-monitor catch logs it.
                            var projTimer = new System.Timers.Timer(pm.CrawlInterval * multiplier * 1000 *  60);
                            projTimer.Elapsed += (sender, args) =>
                            {
                                // Stopping at the start and restarting in finally measures the
                                // next period from the end of this crawl, even when the crawl
                                // throws. This keeps a slow crawl from starting another timed
                                // crawl of the same monitor.
                                projTimer.Stop();
                                try
                                {
                                    //crawling time
                                    _log.Info("Crawling " + getDisplayName(pm.Name, true) + " project type.");
                                    doCrawlTimerAction(pm);
                                }
                                finally
                                {
                                    projTimer.Start();
                                }
                            };
                            projTimer.Start();
                            // Registered only after Start, so Dispose can stop and dispose it
                            // later.
                            _projMonitorTimers.Add(pm.Name + " Timer", projTimer);
                        }
                        else
                        {
                            _log.Debug("Unable to Initialize() project monitor: " + getDisplayName(pm.Name, false));
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.Error("Unable to initialize project monitor: " + getDisplayName(pm.Name, false), e);
                }
            }
        }

        /// <summary>
        /// Computed through EncryptionHelper on every call rather than cached, and passed to
        /// monitors as the USERNAME setting.
        /// </summary>
        private string getSecretUserName()
        {
            return EncryptionHelper.HashToReadableSHA("SALT_PLACEHOLDER", "HASH_VALUE_PLACEHOLDER"); //use our hashing mechanism to get username, calculate when we need it so that if guid changes, this stays updated.
        }

        /// <summary>
        /// Gets the project ids for the monitor, scans each one with checkOneProjectForChanges,
        /// then asks the file-based manager to check for models that scans missed. It may also
        /// write the scanning summary. checkOneProjectForChanges catches its own errors, so this
        /// catch mainly covers project listing and the external-model check. An empty or null
        /// project list does nothing.
        /// </summary>
        private void doCrawlTimerAction(IProjMonitor pm, bool timed = true)
        {
            try
            {
                var myProjects = GetMyProjects(pm);
                if (myProjects != null && myProjects.Count > 0)
                {
                    _log.Info((timed ? "TIMED SCAN for " : "HOST FULLSCAN REQUESTED for ") + getDisplayName(pm.Name, true) + " project type with " + myProjects.Count.ToString() + " projects " + (pm.UseParallelProjectScan ? "(parallel)." : ""));

                    //check for changes
                    if (pm.UseParallelProjectScan)
                    {
                        // Several projects can be scanned at once, but each project's own lock and
                        // its entry in _scanningProjects keep two threads from crawling the same
                        // project together.
                        Parallel.ForEach(myProjects, (p) =>
                        {
                            checkOneProjectForChanges(p, pm);
                        });
                    }
                    else
                    {
                        foreach (var p in myProjects)
                        {
                            checkOneProjectForChanges(p, pm);
                        }
                    }

                    //do timed scan of files missed by Project Monitor (error, service downtime, etc)...
                    _fbProjectManager.CheckExternalModels(myProjects);

                    // log scanning status
                    if(DateTime.UtcNow>lastScanSummary &&  DateTime.UtcNow - lastScanSummary > TimeSpan.FromMinutes(_minutesToOutputScanSummary))
                    {
                        // has scanning projects
                        if(_scanningProjects.Count > 0)
                            _log.Info("Currently Scanning projects: " + string.Join(",", _scanningProjects.Values));
                        // has no scanning projects
                        else
                            _log.Info("No projects are currently locked for scanning.");
                        
                        // Reset only when a summary is written, so across all monitors and threads
                        // at most one summary appears per 15-minute window. The time test also
                        // ignores a stored time that lies in the future.
                        lastScanSummary = DateTime.UtcNow;
                    }
                }
            }
            catch (Exception e)
            {
                _log.Warn("Error crawling project " + getDisplayName(pm.Name, true), e);
            }
        }

        /// <summary>
        /// A null monitor yields an empty list. Otherwise ProjectOps filters the projects by the
        /// monitor's DatabaseProjectLookup and by remote mode.
        /// </summary>
        internal List<int> GetMyProjects(IProjMonitor pm)
        {
            if (pm == null)
            {
                return new List<int>();
            }
            var pd = new ProjectOps(_connectionString, RemoteMonitor);
            return pd.GetFilteredList(pm.DatabaseProjectLookup);
        }

        /// <summary>
        /// Reads the basic file info stream of an .rvt file and returns null after a warning on any
        /// failure, so callers must handle null.
        /// </summary>
        public static BasicFileInfo getBasicFileInfoRVT(string rvtFile)
        {
            try
            {
                var mBasicInfo = new ModelBasicFileInfoStream(DataFormatVersion.HaveProjectInformationStream);
                return mBasicInfo.ReadFromRVTFile(rvtFile);

            }
            catch (Exception e)
            {

                _log.Warn("Unable to read basic file info for: " + rvtFile, e);
            }
            return null;
        }

        /// <summary>
        /// Validates the id and the project, checks shouldMonitor, and builds ProjectData from the
        /// database rows. Under a per-project lock, it runs the monitor's Crawl and applies the
        /// changes through modifyDatabase. The exception counter is reset after a scan that does
        /// not throw, including early returns inside the lock section. Any exception increases that
        /// counter and records the error instead of propagating.
        /// </summary>
        private void checkOneProjectForChanges(int pId, IProjMonitor pm, bool forceFileVersionScan = false)
        {
            try
            {
                // Returns at once during process shutdown, so no data context is opened.
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                // new schema - query project details from database
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connectionString))
                {
                    // verify project id
                    if (pId <= 0)
                    {
                        // In debug-test mode the missing id throws instead; the outer catch then
                        // counts it as an exception.
                        if (ProjectScanManager.DebugTest)
                            throw new DebugTestingException("The project id was not found in database. Project id: " + pId);
                        _log.Warn("The project id was not found in database. Project id: " + pId);
                        return;
                    }
                    // query project ETL
                    var p = context.Projects.Where(proj => proj.Id == pId).FirstOrDefault();
                    if (p == null)
                    {
                        if (ProjectScanManager.DebugTest)
                            throw new DebugTestingException("The project id was not found in database. Project id: " + pId);
                        _log.Warn("The project id was not found in database. Project id: " + pId);
                        return;
                    }

                    // Inactive projects, projects without a required Revit version, and projects
                    // meant for another monitoring machine end here without a scan.
                    if (!shouldMonitor(p, pm))
                    {
                        _log.Debug("Should monitor project: " + p.Name + " returned no");
                        return;
                    }

                    //to track scanning time
                    DateTime startTime = DateTime.Now;

                    //get oAuth  (first match it will use so make sure there is only one for a proejct and type)
                    int oAuthId = DataAccess.OAuthCollection.GetProjectOAuth(_connectionString, p.Id, pm.Name);

                    // The OAuth id from the lookup above is the first stored match for this
                    // project and monitor Name; it is logged here and attached to the ProjectData
                    // below.
                    _log.Info(String.Format("Examining {0}  project: {1} with oAuth {2} in second scan", getDisplayName(pm.Name, true), p.Name, oAuthId));

                    // query all model files for the project
                    var models = (from m in context.RevitServerModels
                                  where m.ProjectId == p.Id
                                  select m).ToList();
                    // Stored rows become the monitor's view of the project's known files. A null
                    // ModelSize becomes 0, and the stored URN becomes ViewableUrn.
                    var rsfileInfos = models.ConvertAll<FileDetails>(x => new FileDetails()
                    {
                        LastModifiedBy = x.LastModifiedBy,
                        LastModifiedDateTime = x.LastModified,
                        RelativePath = x.Path,
                        RevitBuild = x.RevitBuild,
                        RevitVersion = x.RevitVersion,
                        Id = x.Id,
                        ExternalId = x.ExternalId, //URN equiv
                        VersionNumber = x.VersionNumber,
                        Size = x.ModelSize ?? 0,
                        ViewableUrn = x.URN
                    });

                    // File scanning recursion comes from the project setting "Recursive", which
                    // defaults to true; project settings and supported extensions are loaded for
                    // this project.
                    ProjectData fsNow = GetProjectDataFromDb(p, forceFileVersionScan, _projectSettingsService.GetSettingBool(pId, ProjectSettingsService.ProjectSettingCategoryType.FileScanning, "Recursive", true),
                        rsfileInfos, _projectSettingsService.GetProjectSettingsForScan(p), _projectSettingsService.GetSupportedExtensions(p));
                    fsNow.OAuthTokenId = oAuthId;

                    //for changes
                    ProjectChanges projChanges = new ProjectChanges();

                    // Every thread scanning the same project id gets the same object, which is
                    // what makes the lock below exclusive per project.
                    object mylockObject = _projectLockObjects[p.Id];
                    if (mylockObject == null)
                    {
                        _log.Error("Unable to acquire lock for parallel " + getDisplayName(pm.Name, true) + " project scan for " + p.Name);
                        return;
                    }
                    bool acquiredLock = false;
                    // Second Scan is for checking modified history, we can wait 10 secs
                    int timeoutInSeconds = 10;

                    // Waits up to 10,000 ms. The ref form sets acquiredLock only when the lock was
                    // actually taken, so the finally block releases it only in that case.
                    Monitor.TryEnter(mylockObject, timeoutInSeconds * 1000 ,ref acquiredLock);
                    // Giving up here means another thread is still scanning this project. That
                    // thread's results stand, and this request does nothing.
                    if (!acquiredLock)
                    {
                        _log.Warn(string.Format("{0} ({1}) Project Second Scan: Unable to acquire a lock on the crawl process because another thread besides ours: {2}", p.Name, p.Id, Thread.CurrentThread.ManagedThreadId));
                        return;
                    }

                    try
                    {
                        if (!_scanningProjects.ContainsKey(p.Id))
                            _scanningProjects[p.Id] = p.Name;
                        if (_projectFinishedScanTimes.ContainsKey(p.Id))
                        {
                            // A scan is skipped if this project finished less than 10 seconds ago;
                            // for example, a finish 4 seconds ago means the scan is skipped. The
                            // same 10-second value also sets the lock wait.
                            if ((DateTime.UtcNow - _projectFinishedScanTimes[p.Id]).TotalSeconds < timeoutInSeconds)
                            {
                                _log.Info(String.Format("Second Scanning of Project : {0} ({1}) occured less than {2} seconds ago. Skipping.", p.Name, p.Id, timeoutInSeconds));
                                return;
                            }
                        }

                        _log.Debug(string.Format("Aquired lock - now we crawl {0} ({1}).", p.Name, p.Id));
                        // Crawl fills projChanges by reference. On false nothing is written to the
                        // database, but the finish time below is still recorded.
                        if (pm.Crawl(fsNow, ref projChanges))
                        {
                            if (projChanges != null && projChanges.HasChanges)
                            {
                                _log.InfoFormat("Found changes in second scan {0} : {1} added, {2} modified {3} removed",
                                    p.Name, projChanges.addedFiles != null ? projChanges.addedFiles.Count : 0, 
                                    projChanges.modifiedFiles != null? projChanges.modifiedFiles.Count: 0,
                                    projChanges.removedFiles != null? projChanges.removedFiles.Count: 0
                                    );
                            }
                            else
                            {
                                _log.Info("No changes found in second scan of project '" + p.Name + "'");
                            }

                            // Models added by any monitor other than FILEBASED take the project's
                            // Revit version; FILEBASED models keep the version reported per file.
                            modifyDatabase(context, p, models, projChanges, !(pm.Name.ToUpper() == "FILEBASED"));
                            TimeSpan duration = (DateTime.Now - startTime);
                            // Only durations whose minutes component is above 1 add " in N
                            // minutes" to this message.
                            _log.Info("Completed " + getDisplayName(pm.Name, true) + " second scan of Project: " + p.Name + ((projChanges != null && projChanges.HasChanges) ? " with Changes applied" : " with no changes") + showTimespan(duration) + ".");
                        }
                        else
                        {
                            _log.Info("Failed " + getDisplayName(pm.Name, true) + " second scan of Project: " + p.Name + ".");
                        }

                        // Recorded after both success and failure, so a failed scan also blocks a
                        // retry for 10 seconds.
                        _projectFinishedScanTimes[p.Id] = DateTime.UtcNow;

                        string trash;
                        if (_scanningProjects.ContainsKey(p.Id))
                            _scanningProjects.TryRemove(p.Id, out trash);
                    }
                    finally
                    {
                        if (acquiredLock)
                        {
                            _log.Debug(string.Format("{0} ({1}) Project Second Scan: Exiting MONITOR ", p.Name, p.Id));
                            // Released in finally so the project is unlocked even when Crawl or
                            // the database update throws.
                            Monitor.Exit(mylockObject);
                        }
                    }

                    // Reset exception counter if no exception was thrown in crawling
                    _exCounter.ResetExceptionCount();
                }
            }
            catch (Exception e)
            {
                // Increase exception for one
                _exCounter.IncrExceptionCount();
                // The monitor's display name and the exception go into the exception list, and the
                // caller's crawl loop continues with the next project.
                _exCounter.AddToExceptionList("Project monitor rescan type: " + getDisplayName(pm.Name, true), e);

                _log.Warn("Rescan of Project type: " + getDisplayName(pm.Name, true) + "; exception thrown: ", e);
            }
        }

        /// <summary>
        /// Uses the minutes component, not total minutes. A duration of 1 min 59 s gives "", 2 min
        /// gives " in 2 minutes", and 1 h 5 min gives " in 5 minutes".
        /// </summary>
        private string showTimespan(TimeSpan duration)
        {
            if (duration.Minutes > 1) return string.Format(" in {0} minutes", duration.Minutes);
            return "";
        }


        /// <summary>
        /// Check if the project needs scanned or if should it be pushed from another machine
        /// </summary>
        private bool shouldMonitor(Project p, IProjMonitor pm)
        {
            //Just to be safe, if our version hasn't been checked, don't do anything
            if (pm.AllProjectIsOneRevitVersion && p.ExternalProjectRevitVersion == null)
            {
                // The version check applies only when the monitor reports that all projects share
                // one Revit version; other monitors skip it.
                _log.Warn("The project version was not found in database. Project : " + p.Name);
                return false;
            }

            // Inactive means project is not monitored (not scanned or pushed)
            if (!p.Active)
            {
                _log.Debug("Project " + p.Name + " is not monitored because it is not active!");

                return false;
            }

            // In remote mode a project passes only when it is marked RemoteMonitored and its
            // RemoteMachine matches this machine. The normal service skips remote-monitored
            // projects, which are left to the remote machine.
            if (RemoteMonitor) // remote monitor action
            {
                // Skip if project is not to be remote monitored
                if (!p.RemoteMonitored)
                {
                    _log.Warn("The project " + p.Name + " is not remote monitored, skipping");
                    return false;
                }

                // If project is remote monitored, only read persisted files/pushes from this machine
                // Note: if remote machine not defined, do not push any file
                if (!isOnMyMachine(p))
                {
                    _log.Warn("The project " + p.Name + " is remote monitored on a different machine, skipping");
                    return false;
                }
            }
            else //project monitor action
            {
                //if project monitored remotely, skip.
                if (p.RemoteMonitored)
                {
                    _log.Warn("The project " + p.Name + " is remote monitored, skipping");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check to see if the machine this is running on is one configured to get Revit files from remote Revit Server
        /// </summary>
        private bool isOnMyMachine(Project p)
        {
            // An empty RemoteMachine always fails. The local machine name is upper-cased but the
            // stored value is compared as it is, so only a stored name already in upper case can
            // match.
            if (string.IsNullOrEmpty(p.RemoteMachine))
            {
                _log.Error("Remote machine is empty for the project: " + p.Name + " unable to tell if " + Environment.MachineName + " should monitor the files!");
                return false;
            }

            if (Environment.MachineName.ToUpper() == p.RemoteMachine) //is always a UNC machine name.
                return true;

            return false;
        }

        // control filtering here
        internal static ProjectData GetProjectDataFromDb(Project p, bool forceFileVersionScan = false, bool recurse = true,
            List<FileDetails> existingFileList = null, IDictionary<string, string> projectSettings = null,
            IList<string> supportedExtensions = null)
        {
            // The filter combines the project's stored file filters with the supported extensions,
            // and its TestFileAgainstFilters method is handed to ProjectData as the per-file test.
            var filter = new FilterFiles(ProjectFileFilter.CreateFromDB(p.FileFilters.ToList()), supportedExtensions);

            var moreWorkingFolders = p.AdditionalWorkingFolders.Select(x => x.WorkingFolder).ToList();

            // The Revit version prefers ExternalProjectRevitVersion and falls back to
            // RevitServerVersion when that is null or empty. The additional working folders are
            // passed alongside the main working folder.
            return new ProjectData(p.Name, p.Id, p.ExternalProjectId
                    , p.WorkingFolder, p.LastScanDate, (p.ProjectExternalDatasource != null) ? p.ProjectExternalDatasource : null
                    , (string.IsNullOrEmpty(p.ExternalProjectRevitVersion) ? p.RevitServerVersion : p.ExternalProjectRevitVersion)
                    , filter.TestFileAgainstFilters, existingFileList
                    , moreWorkingFolders, supportedExtensions)
            {                
                // FileFilterHash lets the receiver compare the current filter set against an
                // earlier one as a single number.
                Recurse = recurse,
                ForceFileVersion = forceFileVersionScan,
                FileFilterHash = getProjectFilterHash(p),
                Settings = projectSettings
            };
        }

        /// <summary>
        /// Sums the legacy hash of each filter's ToString text. Because addition ignores order, the
        /// same filters in any order give the same value. A null project, null filters or no
        /// filters give 0. In the default unchecked context a large sum wraps around instead of
        /// throwing.
        /// </summary>
        private static int getProjectFilterHash(Project p)
        {
            if (p == null) return 0;
            if (p.FileFilters == null) return 0;
            if (p.FileFilters.Count == 0) return 0;
            int sum = 0;
            foreach (var f in p.FileFilters)
            {
                int hashKey = StringMethods.GetLegacyHashCode(f.ToString());
                sum += hashKey;
            }
            return sum; // could be changed to another functions of aggregation
        }

        /// <summary>
        /// Insert/Delete/Modify all files into the Database
        /// </summary>
        /// <param name="context">Database Context to insert/delete/modify on</param>
        /// <param name="p">Database project info for this monitored type</param>
        /// <param name="models">Database files for this monitored type</param>
        /// <param name="projChanges">The changes found for this monitored type</param>
        /// <param name="useProjectVersion">If the project path versions should be used instead of one click retrieved version</param>
        private void modifyDatabase(TaskDataClassesDataContext context, Project p, List<RevitServerModel> models, ProjectChanges projChanges, bool useProjectVersion)
        {
            // Each null input throws NullReferenceException, which the scan's outer catch counts
            // and logs. The order in which changes are queued, and the project's LastScanDate, are
            // all committed by the single submit near the end.
            if (projChanges == null)
            {
                throw new NullReferenceException("No project changes input to modify database!");
            }

            if (models == null)
            {
                throw new NullReferenceException("No revit model input to modify database!");
            }

            if (context == null)
            {
                throw new NullReferenceException("No data context input to modify database!");
            }

            bool databaseChanged = false;

            List<BuildChangeNotification> notifications = new List<BuildChangeNotification>();

            // Queues deletion of every stored model of the project but does not return, so the
            // added, modified and removed lists are still processed afterwards.
            if (projChanges.projectDeleted)
            {
                _log.Info("Project: " + p.Name + " removed");
                context.RevitServerModels.DeleteAllOnSubmit(p.RevitServerModels);
                databaseChanged = true;
            }

            if (projChanges.addedFiles != null)
            {
                foreach (var fd in projChanges.addedFiles)
                {
                    // Each new model gets a fresh DalrafenModelId and is paired with a "new model"
                    // activity item built from it.
                    var rModel = buildRevitServerModel(p, fd, useProjectVersion);
                    _log.Debug("New Model " + Path.GetFileName(fd.RelativePath) + " added to Dalrafen project " + p.Name);
                    context.RevitServerModels.InsertOnSubmit(rModel);
                    databaseChanged = true;

                    //save a record of new activity
                    var actItem = ActivityItems.getActivityFromNewModel(context, rModel, true);
                    context.ActivityItems.InsertOnSubmit(actItem);
                }
            }

            // The ternary keeps databaseChanged true if it was already true, even when no modified
            // model was found in the database.
            if (projChanges.modifiedFiles != null)
            {
                // Modify RevitServerModel on path changed or versionnumber updated
                databaseChanged = modifyRevitServerModelsTable(p, projChanges.modifiedFiles, notifications, context) ? true : databaseChanged;

                // Get users who modified the model files in between the previous and current scan
                if (projChanges.userModificationHistory != null)
                {
                    _log.Info("Found " + projChanges.userModificationHistory.Count + " models changed in project " + p.Name + " since the last scan");
                }

                // Called even when the history is null; the method then returns without checking
                // users.
                checkUserForModifyingInvalidProject(p, projChanges.userModificationHistory);
            }

            //remove files (latest version?)
            if (projChanges.removedFiles != null)
            {
                foreach (var fd in projChanges.removedFiles)
                {
                    // A removed file with no matching stored model is skipped without logging.
                    var rModel = getRevitServerModel(p, fd.ExternalId, fd.RelativePath);
                    if (rModel != null)
                    {
                        _log.Info("Model " + Path.GetFileName(fd.RelativePath) + " removed from Dalrafen project " + p.Name);

                        //save a record of new activity
                        ActivityItem actItem = new ActivityItem()
                        {
                            DateStamp = DateTime.UtcNow,
                            Type = "Deletion",
                            Message = "The file: " + rModel.Path + " has been deleted..."
                        };
                        if (p != null)
                            actItem.ProjectId = p.Id;
                        context.ActivityItems.InsertOnSubmit(actItem);

                        // The model's LocalServerFiles rows are queued for deletion before the
                        // model itself is deleted.
                        if (rModel.LocalServerFiles != null)
                        {
                            foreach (var lsf in rModel.LocalServerFiles)
                            {
                                context.LocalServerFiles.DeleteOnSubmit(lsf);
                            }
                        }

                        context.RevitServerModels.DeleteOnSubmit(rModel);

                        databaseChanged = true;
                    }
                }
            }

            //submit data model changes
            if (databaseChanged)
            {

                // databaseChanged decides only whether these summary lines are written. Each list
                // shows its count and at most 10 sample paths.
                _log.Info("Completed synch to Dalrafen project models for " + p.Name + ".");

                //log changes
                if (projChanges.addedFiles != null && projChanges.addedFiles.Count > 0)
                {
                    _log.InfoFormat(" => {0} new models -  Sample Set:{1}", projChanges.addedFiles.Count,
                        string.Join(",", projChanges.addedFiles.Take(10).Select(x => x.RelativePath)));
                }

                if (projChanges.modifiedFiles != null && projChanges.modifiedFiles.Count > 0)
                {
                    _log.InfoFormat(" => {0} modified models - Sample Set: {1}", projChanges.modifiedFiles.Count,
                        string.Join(",", projChanges.modifiedFiles.Take(10).Select(x => x.Key.RelativePath)));
                }

                if (projChanges.removedFiles != null && projChanges.removedFiles.Count > 0)
                {
                    _log.InfoFormat(" => {0} removed models -  Sample Set: {1}",
                        projChanges.removedFiles.Count, string.Join(",", projChanges.removedFiles.Take(10).Select(x => x.RelativePath)));
                }
            }

            // LastScanDate is updated and changes are submitted after every successful crawl, even
            // one with no changes, and immediate task generation is requested each time.
            p.LastScanDate = DateTime.UtcNow;            
            submitChangesInProject(context, p, true);

            //email build change notifications (if there and we are told too)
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
        /// Works only when ErrorOnInvalidProjectChanges is true and history exists. Each history
        /// entry's user is looked up by name. An unregistered user is recorded with the name
        /// "UNKNOWN". A registered user without access to the project is recorded with their full
        /// name, or "UNKNOWN" if both name parts are empty. Users with access are only logged. One
        /// violation email goes out if any entries were recorded and notifications exist.
        /// </summary>
        private void checkUserForModifyingInvalidProject(
            Project p,
            IDictionary<FileDetails, IList<ModelHistory>> userModificationHistory)
        {

            if (ErrorOnInvalidProjectChanges)
            {
                _log.Debug("Error on invalid changes : " + ErrorOnInvalidProjectChanges);
            }

            if (userModificationHistory == null) return;

            if (!ErrorOnInvalidProjectChanges) return;

            var usersDal = new UsersDataAccess(_connectionString);
            IList<ModelFileHistory> userModificationHistoryList = new List<ModelFileHistory>();

            _log.Info("Gathering users that violated access permissions.");

            // Check if users have access to the project
            foreach (KeyValuePair<FileDetails, IList<ModelHistory>> idmap in userModificationHistory)
            {
                string path = idmap.Key.RelativePath;
                // A file with several history entries can produce several violation records, one
                // per entry, even for the same user.
                foreach (var userHistory in idmap.Value)
                {
                    RevitUser rUser = usersDal.GetRevitUserByName(userHistory.User);
                    if (rUser == null) // Not a registered user
                    {
                        userModificationHistoryList.Add(new ModelFileHistory(path, userHistory.User, "UNKNOWN", userHistory.Date, userHistory.Comment, userHistory.VersionNumber));
                    }
                    else // Registered user
                    {
                        // if not have access to the project
                        if (!usersDal.CanAccessProject(rUser.Id, p.Id))
                        {
                            _log.Info(userHistory.User + " violated access rules for " + path);
                            userModificationHistoryList.Add(new ModelFileHistory(path, userHistory.User, (!String.IsNullOrEmpty(rUser.Firstname) || !String.IsNullOrEmpty(rUser.Lastname)) ? String.Format("{0} {1}", rUser.Firstname, rUser.Lastname) : "UNKNOWN", userHistory.Date, userHistory.Comment, userHistory.VersionNumber));
                        }
                        else
                        {
                            _log.Info(userHistory.User + " has access to modify " + path);
                        }
                    }
                }
            }

            //send email notification
            _log.Info("Found " + userModificationHistoryList.Count + " model changes in project " + p.Name + " that were made by invalid users since the last scan .");
            if (userModificationHistoryList != null && userModificationHistoryList.Count > 0 && _notifications != null)
            {
                _notifications.SendUsersViolatingAccessEmail(p, userModificationHistoryList);
            }
        }

        /// <summary>
        /// Modifies the revit server models table for path changes, or user updates.
        /// </summary>
        private bool modifyRevitServerModelsTable(Project p, IDictionary<FileDetails, ProjectChanges.ModifiedType> modifiedFiles, List<BuildChangeNotification> notifications, TaskDataClassesDataContext context)
        {
            // For each modified file it finds the stored model by external id or path; models that
            // are not found are skipped. It then applies every flagged change. Several flags can
            // apply to one file: User|Date sets LastModifiedBy and LastModified and logs "User,
            // Date". It returns true once any model was changed.
            bool datbaseChanged = false;

            foreach (KeyValuePair<FileDetails, ProjectChanges.ModifiedType> idmap in modifiedFiles)
            {
                RevitServerModel rModel = getRevitServerModel(p, idmap.Key.ExternalId, idmap.Key.RelativePath);
                if (rModel == null)
                {
                    _log.Debug("Unable to find model in Dalrafen database by external id (" + idmap.Key.ExternalId + ") or by path (" + idmap.Key.RelativePath + ")");
                    continue;
                }

                List<string> modificationTypes = new List<string>();

                if (idmap.Value.HasFlag(ProjectChanges.ModifiedType.User))
                {
                    modificationTypes.Add(ProjectChanges.ModifiedType.User.ToString());
                    _log.Debug("Model " + Path.GetFileName(idmap.Key.RelativePath) + " has updated user");
                    rModel.LastModifiedBy = idmap.Key.LastModifiedBy;
                    datbaseChanged = true;
                }

                if (idmap.Value.HasFlag(ProjectChanges.ModifiedType.Date))
                {
                    modificationTypes.Add(ProjectChanges.ModifiedType.Date.ToString());
                    _log.Debug("Model " + Path.GetFileName(idmap.Key.RelativePath) + " has updated date");
                    // The date passes through checkDateTimeRange first, and any message it
                    // produces is logged at Info level.
                    rModel.LastModified = FileDetails.checkDateTimeRange(idmap.Key.LastModifiedDateTime, msg => _log.Info(msg));
                    datbaseChanged = true;
                }

                if (idmap.Value.HasFlag(ProjectChanges.ModifiedType.Version))
                {
                    modificationTypes.Add(ProjectChanges.ModifiedType.Version.ToString());
                    _log.Debug("Model " + Path.GetFileName(idmap.Key.RelativePath) + " has updated version");
                    // A version change also replaces the stored URN, so the viewable follows the
                    // new version.
                    rModel.VersionNumber = idmap.Key.VersionNumber;
                    rModel.URN = idmap.Key.ViewableUrn;
                    datbaseChanged = true;
                }

                if (idmap.Value.HasFlag(ProjectChanges.ModifiedType.Path))
                {
                    modificationTypes.Add(ProjectChanges.ModifiedType.Path.ToString());
                    _log.Debug("Model " + Path.GetFileName(idmap.Key.RelativePath) + " has updated path");
                    rModel.Path = idmap.Key.RelativePath;
                    datbaseChanged = true;
                }

                if (idmap.Value.HasFlag(ProjectChanges.ModifiedType.RevitVersion))
                {
                    modificationTypes.Add(ProjectChanges.ModifiedType.RevitVersion.ToString());
                    _log.Debug("Model " + Path.GetFileName(idmap.Key.RelativePath) + " has updated Revit version");
                    rModel.RevitVersion = idmap.Key.RevitVersion;
                    datbaseChanged = true;
                }

                if (idmap.Value.HasFlag(ProjectChanges.ModifiedType.Size))
                {
                    modificationTypes.Add(ProjectChanges.ModifiedType.Size.ToString());
                    _log.Debug("Model " + Path.GetFileName(idmap.Key.RelativePath) + " has updated size");
                    rModel.ModelSize = idmap.Key.Size;
                    datbaseChanged = true;
                }

                // A notification is raised only when neither the old nor the new build is
                // "UNKNOWN", compared case-insensitively. The old build is read from rModel before
                // the assignment below overwrites it, so that assignment must stay after the
                // notification is built.
                if (idmap.Value.HasFlag(ProjectChanges.ModifiedType.Build))
                {
                    //build change notification (only if we have a new build, not unknown!)
                    if (!(idmap.Key.RevitBuild.ToUpper() == "UNKNOWN" || rModel.RevitBuild.ToUpper() == "UNKNOWN")) //ignore unknowns as they are just exchanges between Revit and Model Derivative
                    {
                        BuildChangeNotification change = new BuildChangeNotification(idmap.Key.RelativePath, new RevitBuildInfo() { Build = rModel.RevitBuild, RevitVersion = rModel.RevitVersion }, new RevitBuildInfo() { Build = idmap.Key.RevitBuild, RevitVersion = idmap.Key.RevitVersion });
                        notifications.Add(change);
                        _log.Debug("Model " + Path.GetFileName(idmap.Key.RelativePath) + " has updated build");
                        if (rModel.RevitBuild == idmap.Key.RevitBuild)
                        {
                            _log.Warn("Model" + Path.GetFileName(idmap.Key.RelativePath) + " has updated build but looks the same: " + rModel.RevitBuild);
                        }
                    }
                    modificationTypes.Add(ProjectChanges.ModifiedType.Build.ToString());

                    datbaseChanged = true;
                    rModel.RevitBuild = idmap.Key.RevitBuild;
                }
                else //non-build activity log.
                {
                    // Models without a Build flag get a regular activity item. Build changes are
                    // reported through the notification list instead.
                    if (datbaseChanged)
                    {
                        _log.Debug("Found new model activity for: " + rModel.GetName());
                        ActivityItem actItem = ActivityItems.getActivityFromNewModel(context, rModel, false);
                        context.ActivityItems.InsertOnSubmit(actItem);
                    }
                }

                if (datbaseChanged) _log.DebugFormat("Model {0} Changes found: {1}", Path.GetFileName(idmap.Key.RelativePath), string.Join(", ", modificationTypes));
            }

            return datbaseChanged;
        }

        /// <summary>
        /// Validates the pending changes only when debug logging is on, and logs any validation
        /// error without stopping. It then submits with ContinueOnConflict, so every update is
        /// attempted and conflicts are reported together. Other submit errors are logged and not
        /// rethrown. Immediate task generation is requested afterwards whether or not the submit
        /// succeeded.
        /// </summary>
        private void submitChangesInProject(TaskDataClassesDataContext context, Project p, bool changesNeedImmediateTasks)
        {
            // check data changes
            if (_log.IsDebugEnabled)
            {
                _log.Debug("Validating changes to be made to the models");
                try
                {
                    context.CheckChanges();
                    _log.Debug("The selected changes appear to be valid");
                }
                catch(Exception ex)
                {
                    _log.Error("Error valid model changes(adds) in project: " + p.Name, ex);
                }
            }                

            try
            {
                context.SubmitChanges(System.Data.Linq.ConflictMode.ContinueOnConflict);
            }
            catch (System.Data.Linq.ChangeConflictException cfe)
            {
                var message = cfe.Message;
                _log.Error("Concurrency error when submitting model changes", cfe);
                _log.Error("The following objects are in conflict:");
                foreach (var conflict in context.ChangeConflicts)
                {
                    _log.Error("  - " + conflict.Object.ToString());
                }
                // Each conflict is logged first and resolved afterwards, so the log lists every
                // conflicted object. Resolve() without arguments keeps the current in-memory
                // values.
                foreach (var conflict in context.ChangeConflicts)
                {
                    conflict.Resolve();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error submitting model changes in project " + p.Name, ex);
            }

            if (changesNeedImmediateTasks)
            {
                if (_launchImmediate != null)
                {
                    _launchImmediate.GenerateImmediateTasks();
                }
                else
                {
                    _log.Debug("Unable to launch immediate tasks after crawling project " + p.Name);
                }
            }
        }

        /// <summary>
        /// Uses only the first monitor that has watch events, and only if it implements
        /// IFileSystemWatcher. It then gets that monitor's project ids and lets the file-based
        /// manager set up or refresh watches for the changed or added ids. Each failed precondition
        /// returns false, or throws instead in debug-test mode.
        /// </summary>
        internal bool CheckProjectFileWatches(List<int> changedOrAdded)
        {
            var pms = GetProjectMonitorWithWatchers();
            if (pms == null || pms.Count == 0)
            {
                if (ProjectScanManager.DebugTest)
                    throw new DebugTestingException("No file watcher project monitors found.");

                _log.Warn("No file watcher project monitors found.");
                return false;
            }

            if (_fbProjectManager == null)
            {
                if (ProjectScanManager.DebugTest)
                    throw new DebugTestingException("No file watcher manager is created!");

                _log.Warn("No file watcher manager is created!");
                return false;
            }

            var pm = pms.FirstOrDefault();
            if (pm == null)
            {
                if (ProjectScanManager.DebugTest)
                    throw new DebugTestingException("No file watcher project monitors found.");

                _log.Warn("No file watcher project monitors found.");
                return false;
            }

            if (typeof(IFileSystemWatcher).IsAssignableFrom(pm.GetType()))
            {
                var pMonitor = (pm as IFileSystemWatcher);

                var myProjects = GetMyProjects(pm);
                if (myProjects == null || myProjects.Count == 0)
                {
                    _log.Warn("No project to watch for new files on this monitoring service.");
                    return false;
                }

                var result = _fbProjectManager.CheckProjectFileWatches(pMonitor, myProjects, changedOrAdded);
               
                // A watch count that differs from the number of assigned projects is only logged
                // as a warning; the result from the file-based manager is still returned.
                if (pMonitor.WatchCount != myProjects.Count)
                {
                    _log.Warn("Watching " + pMonitor.WatchCount + " projects. But there are " + myProjects.Count + " projects assigned to this monitoring service"
                        );
                }
                else
                {
                    _log.Info("Watching " + pMonitor.WatchCount + " Projects."
                        );
                }
                return result;
            }

            return false;
        }

        /// <summary>
        /// A missing modified time becomes the current UTC time, and a present one passes through
        /// checkDateTimeRange. An empty build is stored as "UNKNOWN", which means this model never
        /// triggers build-change mail on its next build change.
        /// </summary>
        public static RevitServerModel buildRevitServerModel(Project p, FileDetails fd, bool useProjectVersion)
        {
            var dt = fd.LastModifiedDateTime.HasValue ? FileDetails.checkDateTimeRange(fd.LastModifiedDateTime, msg => _log.Info(msg)) : DateTime.UtcNow; //equals unknown.

            // add model if not matching the guid value
            return new RevitServerModel()
            {
                Path = fd.RelativePath,
                ExternalId = fd.ExternalId,
                VersionNumber = fd.VersionNumber,
                ProjectId = p.Id,
                LastModified = dt,
                LastModifiedBy = fd.LastModifiedBy,
                Priority = 0,
                RevitBuild = string.IsNullOrEmpty(fd.RevitBuild) ? "UNKNOWN" : fd.RevitBuild,
                RevitVersion = (useProjectVersion) ? p.ExternalProjectRevitVersion : fd.RevitVersion,
                ModelSize = fd.Size,
                URN = fd.ViewableUrn,
                //legacy ID's match when created (need to not equal each other eventually)
                DalrafenModelId = Guid.NewGuid()
            };
        }

        /// <summary>
        /// Searches the project's loaded models in three steps. First it matches the external id
        /// exactly, if one is given. Then it matches the path ignoring case, with forward slashes
        /// turned into backslashes, so "Folder/A.rvt" finds a stored "folder\a.rvt". Last it
        /// matches the path ignoring case as given.
        /// </summary>
        private RevitServerModel getRevitServerModel(Project p, string externalId, string path)
        {
            RevitServerModel rModel = null;

            if (!string.IsNullOrEmpty(externalId))
            {
                rModel = (p.RevitServerModels.FirstOrDefault(m => m.ExternalId == externalId));
            }

            if (rModel == null)
            {
                rModel = (p.RevitServerModels.FirstOrDefault(m => m.Path.ToUpper() == path.ToUpper().Replace("/", @"\")));
            }

            if (rModel == null)
            {
                //else where URN is null
                rModel = (p.RevitServerModels.FirstOrDefault(m => m.Path.ToUpper() == path.ToUpper()));
            }

            return rModel;
        }

        /// <summary>
        /// Runs on whatever thread raises the event and never lets an exception escape back to the
        /// monitor. Error arguments go to the error handler. Project-monitor arguments go to the
        /// add, modify and delete handlers in that order, one for each non-null list. Any other
        /// argument type is logged as an error.
        /// </summary>
        private void pm_DatabaseChanged(object sender, EventArgs e)
        {
            try
            {
                if (e is System.IO.ErrorEventArgs) //log instead.
                {
                    var evArg = e as ErrorEventArgs;
                    if (evArg != null) _fbProjectManager.pm_RevitModelError(sender, evArg);
                }
                else if (e is ProjectMonitorEventArgs)
                {
                    var evArg = e as ProjectMonitorEventArgs;
                    if (evArg == null) return;

                    if (evArg.projChanges.addedFiles != null)
                        _fbProjectManager.pm_RevitAdd(sender, evArg);

                    if (evArg.projChanges.modifiedFiles != null)
                        _fbProjectManager.pm_RevitModified(sender, evArg);

                    if (evArg.projChanges.removedFiles != null)
                        _fbProjectManager.pm_RevitDeleted(sender, evArg);
                }
                else
                {
                    throw new ApplicationException("Event args returned from the Database Changed event are not valid!");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Unable to handle file system change event! Details: " + ex.Message);
            }
        }

        /// <summary>
        /// Only FILEBASED and BIM360DOCS monitors, matched case-insensitively, take their parallel
        /// setting from the manager; every other monitor keeps its own value.
        /// </summary>
        private void updateParallelForMonitors()
        {
            foreach (var pm in _projectsToMonitor)
            {
                if (pm.Name.ToUpper() == "FILEBASED" || pm.Name.ToUpper() == "BIM360DOCS")
                {
                    pm.UseParallelProjectScan = (!DisableParallelProjectScan);
                }
            }
        }

        /// <summary>
        /// History collection is switched on for every monitor when the flag is true and left
        /// untouched when it is false.
        /// </summary>
        private void updateCollectModelHistoryForMonitors()
        {            
            if (!ErrorOnInvalidProjectChanges) return;

            foreach (var pm in _projectsToMonitor)
            {
                pm.CollectUserChangeHistory = ErrorOnInvalidProjectChanges;               
            }
        }

        /// <summary>
        /// The verbose-logging flag reaches only monitors that implement IRequestResponseAPI.
        /// </summary>
        private void updateLoggingForMonitors()
        {
            foreach (var pm in _projectsToMonitor)
            {
                if (typeof(IRequestResponseAPI).IsAssignableFrom(pm.GetType()))
                {
                    (pm as IRequestResponseAPI).EnableVerboseLoggingOfRequestApis = EnableVerboseLoggingOfRequestApis;
                }
            }
        }

        /// <summary>
        /// The timeout setting is read once, on the first monitor that implements
        /// IRequestResponseAPI, and the same value goes to all such monitors. An empty setting or
        /// one that is not an integer gives 3, so "10" gives 10 and "abc" gives 3. A settings error
        /// is ignored and leaves 3.
        /// </summary>
        private void updateRequestTimeoutForMonitors()
        {
            const int defaultTimeout = 3;

            bool gotTimeout = false;

            int iTimeout = defaultTimeout;

            foreach (var pm in _projectsToMonitor)
            {
                if (typeof(IRequestResponseAPI).IsAssignableFrom(pm.GetType()))
                {
                    var api = (pm as IRequestResponseAPI);

                    if (!gotTimeout)
                    {
                        gotTimeout = true;
                        try
                        {
                            //get timeout
                            var timeoutStr = _settings.Get("revit server data access timeout", "");
                            if (!string.IsNullOrEmpty(timeoutStr))
                            {
                                if (!int.TryParse(timeoutStr, out iTimeout))
                                {
                                    // TryParse sets iTimeout to 0 when it fails, so the default
                                    // must be restored here.
                                    iTimeout = defaultTimeout;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    api.RequestTimeout = iTimeout;
                }
            }
        }
    }

}
