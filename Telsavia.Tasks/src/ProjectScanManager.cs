/*
 * Runs the background scanning service. The constructor builds settings, notification, assignment
 * and Revit Server helpers from one connection string. Start then creates System.Timers timers
 * whose Elapsed handlers drive Revit Server crawls, BIM360/ACC API scans, webhook and sync-time
 * checks, file-project sanity rescans, dormant and repeatedly erroring task checks, analytics and
 * metric sharing. Most recurring handlers stop their timer, work inside try/catch and restart it
 * in finally, so a tick never overlaps itself. The BIM360 monitor and its three timers are built
 * lazily by initializeBIM360Sync, which reloads OAuth tokens on each call; options set on this
 * class reach only the timers and monitors built after they are set.
 */
using Telsavia.Tasks.DataServices;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Models;
using Telsavia.Tasks.ProjectMonitors;
using Telsavia.Tasks.ProjectServices;
using Telsavia.Tasks.Services;
using Dalrafen.SkyScraperApiProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;
using Timer = System.Timers.Timer;
using Telsavia.Tasks.Helpers;
using System.Threading.Tasks;
using Dalrafen.OAuth;
using Dalrafen.IProjectMonitor;

namespace Telsavia.Tasks
{
    public class ProjectScanManager
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Revit Server crawl timer. It runs only when a Revit Server is installed locally, and
        /// Rescan reads its Enabled state to decide whether to crawl.
        /// </summary>
        private Timer _crawlTimer;
        /// <summary>
        /// Created by startBIM360Timers and set back to null by freeBIM360Timers, so every use of
        /// it goes through the null-conditional operator.
        /// </summary>
        private Timer _bim360ApiTimer;
        /// <summary>
        /// Webhook check period in minutes, never changed: 70 minutes becomes 4,200,000 ms in
        /// startBIM360Timers.
        /// </summary>
        private readonly double _bim360WebHooksCheckInterval = 70;
        /// <summary>
        /// Minutes between BIM360 API crawls; SetPollingIntervalsInMinutes raises any value below
        /// 15 to 15.
        /// </summary>
        private double _skyScraperApiInterval = 10.0;
        private double _BIM360SyncChangesInterval = 10.0;
        private double _skyScraperCrawlInterval = 10.0;
        private double _revitServerCrawlInterval = 5.0;
        private double _bim360ProjectListCrawlTime = 240.0; // In minutes
        private double _bim360FullRescan = 23.6; // In minutes
        private double _projectWiseCrawlInterval = 5.0;
        private string _oAuthHttpAddress = "";
        private string _metricDataSharingAddress = "";
        private double _fileSystemCrawlInterval = 60.8;
        private double _projectAssignmentInterval = 60.0;
        private double _lastScanNotificationStaleHours = 24.0; //1 day
        private Timer _bim360CheckWebHooksTimer;
        private Timer _bim360CheckSyncTimesTimer;
        private Timer _startupActionsTimer;
        private Timer _exceptionHandlerReset;
        private Timer _cleanupOnceADay;
        private Timer _analyticsTimer;
        private Timer _usersAddedToProjectTimer;
        private Timer _fileProjectScanSanityTimer;
        private Timer _genericSanityTimer;
        private Timer _supportingFilesCheckTimer;
        private Timer _dormantTimer;
        private Timer _metricDataSharingTimer;
        private Notifications _notifications;
        private Telsavia.Tasks.DataServices.ServerProcessService _serverProcessService;
        private ProjectMonitorManager _projManager;
        private Telsavia.Tasks.ProjectMonitors.BIM360ApiCrawlManager _bim360ApiMonitor;
        private readonly ImmediateTasks _launchImmediate;
        private ProjectAssignments _projectAssignments;
        private Telsavia.Tasks.ProjectMonitors.RSProjectMonitor _revitServerProjectMonitor;
        /// <summary>
        /// Shared with ProjectMonitorManager. Timer handlers increment it and record the exception
        /// when they fail and reset it when they succeed, and the 67-second timer clears it
        /// regardless.
        /// </summary>
        private ExceptionCounts _exceptionCounter = new ExceptionCounts();
        /// <summary>
        /// Reloaded from the database by every initializeBIM360Sync call and handed to the BIM360
        /// monitor; RefreshOAuthToken walks this list.
        /// </summary>
        private List<OAuthTokenDataAccess> _oAuthTokenDataAccess = null;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first API tick always picks a regular Scan and
        /// resets the marker; see _bim360_ApiTimer_Elapsed for the 6- and 12-hour rules.
        /// </summary>
        private DateTime _lastMidLevelScanOperationTime; //Times for the mid level scan to run
        private Settings _settings;
        private readonly string _connectionString;
        /// <summary>
        /// Keeps scan markers between runs: whether full paths have been populated and when the
        /// last BIM360 full scan happened. The same instance is handed to the BIM360 monitor.
        /// </summary>
        private MonitoringSessionIsolatedStorage _scanIsolatedStorage = new MonitoringSessionIsolatedStorage();

        /// <summary>
        /// Reading this drains the BIM360 request counter: it returns the count and resets it, so
        /// two reads in a row give the count and then 0. The analytics handler resets the same
        /// counter, so each consumer sees only the requests made since the other last read. It
        /// needs the BIM360 monitor to have been created.
        /// </summary>
        public int RequestCountAndRefresh
        {
            get
            {
                int val = _bim360ApiMonitor.RequestCounter.NumRequests();
                _bim360ApiMonitor.RequestCounter.Reset();
                return val;
            }
        }
        public double LastScanNotificationStaleHours
        {
            get { return _lastScanNotificationStaleHours; }
            set { _lastScanNotificationStaleHours = value; }
        }
        /// <summary>
        /// Consecutive analytics failures. A success sets it back to 0, and the fourth failure in a
        /// row stops the analytics timer.
        /// </summary>
        private int _analyticsErrorCount;
        /// <summary>
        /// These flags are copied into ProjectMonitorManager and BIM360ApiCrawlManager when those
        /// are built, so they have to be set before Start to take effect.
        /// </summary>
        private bool _disableFileSystemWatchers = false;
        private bool _disableParallelProjectScan = false;
        private bool _enableVerboseLoggingOfRequestApis = false;
        private bool _useDetailsForModelName = false;
        private bool _useNameForFolderName = false;
        private bool _errorOnInvalidProjectChanges = false;
        private bool _enableDWGScan = false;

        public bool DisableFileSystemWatchers
        {
            get { return _disableFileSystemWatchers; }
            set { _disableFileSystemWatchers = value; }
        }
        public bool DisableParallelProjectScan
        {
            get { return _disableParallelProjectScan; }
            set { _disableParallelProjectScan = value; }
        }
        public string OAuthHttpAddress
        {
            get { return _oAuthHttpAddress; }
            set { _oAuthHttpAddress = value; }
        }

        public bool EnableVerboseLoggingOfRequestApis
        {
            get { return _enableVerboseLoggingOfRequestApis; }
            set { _enableVerboseLoggingOfRequestApis = value; }
        }

        public bool UseDetailsForModelName
        {
            get { return _useDetailsForModelName; }
            set { _useDetailsForModelName = value; }
        }

        public bool UseNameForFolderName
        {
            get { return _useNameForFolderName; }
            set { _useNameForFolderName = value; }
        }
        public bool ErrorOnInvalidProjectChanges
        {
            get { return _errorOnInvalidProjectChanges; }
            set { _errorOnInvalidProjectChanges = value; }
        }
        public string MetricDataSharingAddress
        {
            get { return _metricDataSharingAddress; }
            set { _metricDataSharingAddress = value; }
        }

        public bool EnableDWGScan
        {
            get { return _enableDWGScan; }
            set { _enableDWGScan = value; }
        }
        /// <summary>
        /// Days of task history to look back over, and the number of straight errors per definition
        /// and target needed to flag it, both used by RepeatedlyErroringScheduledTasksCheck.
        /// </summary>
        public int RepeatedErrorLookback { get; set; } = 60;
        public int RepeatedErrorCount { get; set; } = 3;

        
        /// <summary>
        /// These options are copied into the BIM360 monitor only when initBIM360ApiSyncMonitor
        /// first creates it, so later changes don't reach an existing monitor.
        /// FolderContentScanInACC is a comma-separated list.
        /// </summary>
        public string DefaultRevitVersionForAutocreateProjects { get; set; } = string.Empty;
        public bool NewIncrementalModelScanning { get; set; } = false;
        public string FolderContentScanInACC { get; set; } = string.Empty;
        public bool FullPathScanning { get; set; } = true;
        public int MaxContentDepthBeforeSearch { get; set; } = 3;
        public bool SavePublishModelDateAsModificationDateIfLater { get; set; } = true;
        private string debugTestBIM360CrawlProjectID = "";
        public ProjectScanManager Instance { get; }
        /// <summary>
        /// Static, so SetDebugTest changes it for every instance in the process.
        /// </summary>
        public static bool DebugTest = false;
        public void SetDebugTest(bool b)
        {
            DebugTest = b;
        }
        /// <summary>
        /// The order matters here. Settings is built first because ImmediateTasks, Notifications
        /// and the Revit Server monitor all take it, and Notifications must exist before
        /// ProjectAssignments and RSProjectMonitor receive it. No timers start here; timers and the
        /// BIM360 and project monitors are only created in Start.
        /// </summary>
        public ProjectScanManager(string server, string connStr)
        {
            Instance = this;
            
            _log.Info("*******************************************************************");
            _log.Info("Initializing ProjectScanManager. Server=" + server);
            _log.Info("*******************************************************************");

            _connectionString = connStr;
            _log.Info("Connecting to Database");
            if (!RevitServerInfo.IsAnyRevitServerInstalled())
            {
                _log.Info("No Revit Server versions found on this machine: " + Environment.MachineName);
            }
            _settings = new Settings(connStr, false);

            _log.Info("Initializing Immediate Tasks Manager");
            _launchImmediate = new ImmediateTasks(_connectionString, _settings);

            _log.Info("Initializing Notifications");
            // The sender address and the email template folder are read from settings, and the
            // built-in defaults apply when those settings are absent.
            _notifications = new Notifications(_connectionString, _settings, _settings.Get("Smtp From Email", "noreply@notifications.example"), _settings.Get("Email Template Folder", "C:\\inetpub\\wwwroot\\CentralAdministrator\\EmailTemplates\\"));

            _log.Info("Initializing Project Assignments");
            _serverProcessService = new Telsavia.Tasks.DataServices.ServerProcessService(_connectionString);
            _projectAssignments = new ProjectAssignments(_connectionString, _notifications);
            _revitServerProjectMonitor = new RSProjectMonitor(_connectionString, _launchImmediate, _notifications, _settings);

            // Discover all of the local RS servers and add any new ones to db
            _revitServerProjectMonitor.DetermineRevitServerInfo();            
        }

        /// <summary>
        /// All values are minutes, and they are only stored here: timers read them when Start or
        /// startBIM360Timers builds them. The BIM360 API interval is raised to at least 15, so
        /// passing 10 stores 15 and logs the override. The other values are stored without checks;
        /// Start runs the crawl values through ScheduleTimeUtils.CheckInterval.
        /// </summary>
        public void SetPollingIntervalsInMinutes(double projAssign, double a360Api, double ssCrawl
            , double rsCrawl, double fileSystemCrawl, double pwCrawl
            , double bim360FullRescan
            , double bim360ProjectListCrawlTime
            , double bim360SyncCrawl)
        {
            _projectAssignmentInterval = projAssign;
            _skyScraperApiInterval = a360Api;
            if (_skyScraperApiInterval < 15)
            {
                _log.Info($"Override default BIM360 api scan interval to 15 minutes because initial {_skyScraperApiInterval} minutes is too frequent and will cause issues.");
                _skyScraperApiInterval = 15;
            }
            _skyScraperCrawlInterval = ssCrawl;
            _revitServerCrawlInterval = rsCrawl;
            _fileSystemCrawlInterval = fileSystemCrawl;
            _projectWiseCrawlInterval = pwCrawl;
            _bim360ProjectListCrawlTime = bim360ProjectListCrawlTime;
            _bim360FullRescan = bim360FullRescan;
            _BIM360SyncChangesInterval = bim360SyncCrawl;
            _log.Info("Scanning timers: ");
            _log.Info("  BIM360 API = " + _skyScraperApiInterval);            
            _log.Info("  BIM360 Project Models = " + _skyScraperCrawlInterval);
            _log.Info("  BIM360 Sync to Central = " + _BIM360SyncChangesInterval);
            _log.Info("  BIM360 Full Rescan = " + _bim360FullRescan);
            _log.Info("  BIM360 Project List Refresh = " + _bim360ProjectListCrawlTime);
            _log.Info("  Revit Server Files = " + _revitServerCrawlInterval);
        }

        /// <summary>
        /// Builds and starts the timers in order. initializeBIM360Sync(true) and
        /// initializeProjectMonitors run before the 15-second startup timer is created, so its
        /// handler finds the BIM360 monitor (when tokens allow one) and _projManager already set.
        /// Each call creates and starts new timers without stopping earlier ones, so call it once.
        /// </summary>
        public void Start()
        {
            // On every tick the handler clears the shared exception count.
            _exceptionHandlerReset = new Timer(67000); // 67 seconds -- slightly different than other services to make this unique
            _exceptionHandlerReset.Elapsed += _exceptionHandlerReset_Elapsed;
            _exceptionHandlerReset.Start();
            
            // The interval is the Revit Server crawl minutes in milliseconds, passed through
            // ScheduleTimeUtils.CheckInterval: 5 minutes gives 300,000 ms. The timer auto-resets
            // and its handler never stops it; the handler takes a lock instead, so overlapping
            // ticks run one at a time.
            _crawlTimer = new Timer      // Share Revit Server crawl timer here
                ( ScheduleTimeUtils.CheckInterval("Revit Server Crawl Timer", _revitServerCrawlInterval * 60 * 1000)
                );
            _crawlTimer.Elapsed += _crawlTimer_Elapsed;
            // Without a local Revit Server the timer is created but never started, so Rescan sees
            // Enabled as false and skips the crawl.
            if (RevitServerInfo.IsAnyRevitServerInstalled())
            {
                _crawlTimer.Start();
            }

            // tonight is 00:30 tomorrow. Started at 14:00, the first interval is 10 h 30 min. The
            // sanity handler then switches the timer to a 24-hour period, so later runs stay near
            // 00:30.
            var tonight = DateTime.Today.AddDays(1).AddMinutes(30);
            var IntervalUntil_Tonight = tonight - DateTime.Now;

            _genericSanityTimer = new Timer
                ( IntervalUntil_Tonight.TotalMilliseconds
                );
            _genericSanityTimer.Elapsed += _genericSanityScanTimer_Elapsed;
            _genericSanityTimer.Start();
            _log.Info("Generic Sanity Scan check initial interval: " + ScheduleTimeUtils.TSToNiceString(IntervalUntil_Tonight));

            AnalyticsManager.Initialize(_connectionString, LicenseUtils.getLicenseType());
            // The analytics and metric-sharing timers fire once a day from the moment Start runs.
            // Their handlers read the settings on each tick, so turning a setting on or off takes
            // effect at the next tick without a restart.
            _analyticsTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _analyticsTimer.Elapsed += _analyticsTimer_Elapsed;
            _analyticsTimer.Start();
            MetricDataSharingManager.Initialize(_connectionString, MetricDataSharingAddress);
            _metricDataSharingTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _metricDataSharingTimer.Elapsed += _metricDataSharingTimer_Elapsed;
            _metricDataSharingTimer.Start();


            // TomorrowPM is 00:25 tomorrow, moved ahead by the frequency in days. With the default
            // 3, starting Monday at 14:00 gives Friday 00:25, about 3 days 10 h 25 min away. A
            // frequency of 0 or less leaves _supportingFilesCheckTimer null, and its handler
            // allows for that.
            var TomorrowPM = tonight.AddMinutes(-5);
            int iSupportFileScanFrequency = _settings.GetInt("Large Support File Scan Frequency", 3);
            if (iSupportFileScanFrequency > 0)
            {
                TomorrowPM = TomorrowPM.AddDays(iSupportFileScanFrequency);
                IntervalUntil_Tonight = TomorrowPM - DateTime.Now;
                _supportingFilesCheckTimer = new Timer(ScheduleTimeUtils.CheckInterval("Supporting Files Check Timer", IntervalUntil_Tonight.TotalMilliseconds));
                _supportingFilesCheckTimer.Elapsed += _supportingFilesCheckTimer_Elapsed;
                // Like the crawl timer, the supporting-file check only runs on a machine with
                // Revit Server installed. The startup actions also call its handler once directly
                // under the same condition.
                if (RevitServerInfo.IsAnyRevitServerInstalled())
                {
                    _supportingFilesCheckTimer.Start(); // Run the timer
                }
            }

            // Share filesystem timer with RS, using the RS scheduling plan and sanity checks... the interval comes from args/settings for non-revit server installations
            double checkInterval = _fileSystemCrawlInterval; // only used for monitors that don't do rs.
            // The file check interval in minutes: the configured file system crawl time (default
            // 60.8), or a fixed 10 when file system watchers are disabled. The same value,
            // converted back to minutes, becomes the FileBased monitor's crawl interval in
            // initializeProjectMonitors.
            if (_disableFileSystemWatchers)
            {
                checkInterval = 10;
            }
            double intervalMS = ScheduleTimeUtils.CheckInterval("File Check Interval", ScheduleTimeUtils.MinToMS(checkInterval));
            _log.Info("File Sanity Scan check initial interval: " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromMilliseconds(intervalMS)));
            // The first tick comes after intervalMS. The sanity handler then resets the period to
            // 24 hours, so only the first scan uses the shorter interval.
            _fileProjectScanSanityTimer = new Timer(intervalMS);   // Shared File System crawl timer
            _fileProjectScanSanityTimer.Elapsed += _fileScanSanityTimer_Elapsed;
            _fileProjectScanSanityTimer.Start(); // Run the timer

            // Check for dormant projects on a timer
            _dormantTimer = new Timer(ScheduleTimeUtils.HourToMS(1));    // Dormant project check
            // The dormant check first runs one hour after Start, and its handler then reschedules
            // it to the configured number of days.
            _dormantTimer.Elapsed += _dormantTimer_Elapsed;
            _dormantTimer.Start();
            
            // The top level BIM360 Sync
            initializeBIM360Sync(true);

            // Initialize and start the project monitoring 
            initializeProjectMonitors(ScheduleTimeUtils.MSToMin(intervalMS));

            // Check for new users and groups assigned to projects for notification
            _usersAddedToProjectTimer = new Timer(ScheduleTimeUtils.MinToMS(ScheduleTimeUtils.CheckInterval("User Added to Project Timer", _projectAssignmentInterval)));
            // Here the project assignment minutes go through ScheduleTimeUtils.CheckInterval
            // before conversion to milliseconds, the reverse of the other timers, which check a
            // value already in milliseconds.
            _usersAddedToProjectTimer.Elapsed += _usersAddedToProjectTimer_Elapsed;
            _usersAddedToProjectTimer.Start();

            // One-shot: the handler stops this timer on entry and never restarts it, so the
            // startup actions run once, 15 seconds after Start.
            _startupActionsTimer = new Timer(15000); 
            _startupActionsTimer.Elapsed += _startupActionsTimer_Elapsed;
            _startupActionsTimer.Start();
            _log.Debug("Starting Project Scan Timers...Done");
        }

        /// <summary>
        /// Clears the shared exception count every 67 seconds, so the count only reflects failures
        /// since the last clear. On shutdown it returns early, but finally still restarts the
        /// timer.
        /// </summary>
        private void _exceptionHandlerReset_Elapsed(object sender, ElapsedEventArgs e)
        {
            _exceptionHandlerReset.Stop();  // Schedule our next execution
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                _log.Debug("Polling for local servers");                
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception crEx)
            {
                _log.Error("Unable to reset exception count in ProjectScanManager: " + crEx.Message);
            }
            finally
            {
                _exceptionHandlerReset.Start();
            }
        }
        private void _cleanupOnceADay_Elapsed(object sender, ElapsedEventArgs e)
        {
            _cleanupOnceADay.Stop();  // Schedule our next execution

            try
            {
                // Actually doing the scheduling thru *this* task - leaving the actual notification 
                // code all intact.  Just making "this" task do all of the work and managing the schedule
                _log.Info("Checking and notifying if any projects are stale...(scheduled to run once a day)");
                notifyUnsyncedProjects();
            }
            finally
            {
                _cleanupOnceADay.Start();
            }
        }
        /// <summary>
        /// Returns early when SendAnalytics is false, but finally still resets the BIM360 request
        /// counter, so requests counted while analytics are off are dropped each day. One to three
        /// straight failures keep the timer running; the fourth stops it, and nothing in this class
        /// starts it again.
        /// </summary>
        private void _analyticsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!_settings.GetBool("SendAnalytics", true))
                {
                    return;
                }
                _log.Info("Sending Anonymized Analytics Data...");
                // _bim360ApiMonitor is null when no BIM360 OAuth setup exists, and a null counter
                // is passed in that case.
                AnalyticsManager.Summarize(_bim360ApiMonitor?.RequestCounter);
                _log.Info("Sending Analytics: Completed");
                _analyticsErrorCount = 0;
            }
            catch (Exception scex)
            {
                _analyticsErrorCount++;
                _log.Error("Error in sending analytics data", scex);
                if (_analyticsErrorCount > 3)
                {
                    _log.Error("Disabling Analytics Publishing due to errors...");
                    _analyticsTimer.Stop();
                }
            }
            finally
            {
                _bim360ApiMonitor?.RequestCounter.Reset();
            }
        }
        
        /// <summary>
        /// Off by default: sharing only happens when 'Share Metric Data' is true. Errors are only
        /// logged, so unlike analytics this timer keeps running after repeated failures.
        /// </summary>
        private void _metricDataSharingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!_settings.GetBool("Share Metric Data", false))
                {
                    return;
                }
                _log.Info("Sending Anonymized Shared Metric Data...");
                MetricDataSharingManager.ShareMetricData();
                _log.Info("Sending Shared Metric Data: Completed");
            }
            catch (Exception scex)
            {
                _log.Error("Error in sending shared metric data", scex);
            }
        }
        /// <summary>
        /// Lets offline project databases that are reachable again come back online (and the
        /// reverse), on request from outside.
        /// </summary>
        public void CheckProjectDBOffline()
        {
            new OfflineProjectService(_connectionString).UpdateStatus();
        }

        /// <summary>
        /// Each startup step has its own try/catch, so a failure in one doesn't skip the rest. The
        /// steps are: offline database recovery, stale project notices, plugin init, BIM360
        /// full-path population or a crawl plus webhooks, project assignments, file-based project
        /// setup, pending rescans, and the first metric share.
        /// </summary>
        private void _startupActionsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _log.Info("Performing Startup Actions for project sync...");
            _startupActionsTimer.Stop();  // run this only once, on startup

            try
            {
                // Opportunity for any offline projects to recover
                _log.Info("Testing offline database status on startup...");
                OfflineProjectService offProjSvc = new OfflineProjectService(_connectionString);
                offProjSvc.UpdateStatus();
            }
            catch (Exception ex)
            {
                _log.Error("Exception checking offline/online status for projects", ex);
            }

            try
            {
                // Notify any about unsynced projects on startup
                notifyUnsyncedProjects();
            }
            catch (Exception notex)
            {
                _log.Error("Exception notifying unsynced projects", notex);
            }

            try
            {
                // Run the plugin for a startup init if configured.
                if (_projManager != null)
                {
                    _projManager.InitPlugins();
                }
            }
            catch (Exception plex)
            {
                _log.Error("Exception Initializing Monitor Plugins", plex);
            }

            // With no monitor, or with no API setup, BIM360 is skipped entirely at startup,
            // including webhook registration.
            if (_bim360ApiMonitor == null || !_bim360ApiMonitor.HasA360ApiSetup())
            {
                _log.Info("No BIM360 OAuth data set for monitoring.");
            }
            else
            {
                _log.Info("Reading isolated storage.");
                var boolFullPathsPopulated = _scanIsolatedStorage.GetPopulatedFullPaths();

                // Defaults to a full scan; the else branch below may lower it to a partial Scan.
                BIM360Helper.BIM360ScanType bIM360ScanType = BIM360Helper.BIM360ScanType.FullScan;

                /// Check if full path scan default <see cref="FullPathScanning"/> is on and the sanity check in isolated storage : <see cref="MonitoringSessionIsolatedStorage.GetPopulatedFullPaths"/>
                if (FullPathScanning && !boolFullPathsPopulated)
                {
                    // Population runs a full API crawl and then rescans the BIM360DOCS project
                    // monitor, so Revit Server models are rebuilt with full paths. The flag in
                    // isolated storage is set only when both succeed, so a failure leaves it unset
                    // and population is tried again at the next startup.
                    _log.Info("Full Path Population is needed!");

                    try
                    {
                        _log.Info("1/2 Full Path Population Reading BIM360/ACC models from APS");
                        //Only populate full path, no sync or check web hook for now on startup
                        _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.FullScan);
                        _log.Info("2/2 Full Path Population Recreating Revit Server Models");
                        _projManager.DoRescan("BIM360DOCS");
                        _log.Info("Full Path Population is finished!");
                        _scanIsolatedStorage.SetPopulatedFullPathsOccurred();
                    }
                    catch (Exception ex)
                    {
                        _log.Info($"Full Path Population failed: {ex.GetType()} - {ex.Message}). Will try again later on full scan or project selected rescan");
                    }
                }
                else
                {
                    // Picks the scan type from the last full scan time kept in isolated storage. A
                    // full scan 3 hours ago gives a partial Scan; 10 hours ago, or no stored date,
                    // keeps FullScan. The elapsed time is measured against UtcNow, so the stored
                    // value is read as UTC.
                    var fullScanDateInIsolatedStorage = _scanIsolatedStorage.GetBIM360LastDateFullScan();
                    if (fullScanDateInIsolatedStorage.HasValue)
                    {
                        TimeSpan timeElapsed = DateTime.UtcNow - fullScanDateInIsolatedStorage.Value;
                        if (timeElapsed.TotalHours < 8)
                        {
                            _log.Info("Startup: BIM360 full scan occurred only " + TimeElapsed.InHours(timeElapsed.TotalHours) + " ago. Only a partial scan is needed.");
                            bIM360ScanType = BIM360Helper.BIM360ScanType.Scan;
                        }
                        else
                        {
                            _log.Info("Startup: BIM360 full scan occurred " + TimeElapsed.InHours(timeElapsed.TotalHours) + " ago. Full Scan is needed.");
                        }
                    }

                    _log.Info($"BIM360 is initialized for monitoring. {bIM360ScanType} in startup actions.");
                    try
                    {
                        _bim360ApiMonitor.SkyScraperApiCrawl(bIM360ScanType);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Exception during startup BIM360 crawl", ex);
                    }
                    // Webhooks are checked even if the crawl above threw, because each call has
                    // its own try/catch.
                    _log.Info("BIM360 is initialized for monitoring. Check and init webhooks in startup.");
                    try
                    {
                        _bim360ApiMonitor.CheckAndAddDataAndSyncWebHooks();
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Exception checking BIM360 webhooks in startup", ex);
                    }
                }
            }
            
            // Project assignments are set up after the BIM360 step; a failure is logged and
            // startup continues.
            try
            {
                _projectAssignments.Init();
            }
            catch (Exception ex)
            {
                _log.Error("Exception Initializing Project Assignments", ex);
            }

            try
            {
                _log.Info("Checking on/setting up File-based Projects");
                // A false result from DoRescan is logged as the file-based monitor being absent;
                // the file watches are checked either way.
                if (_projManager != null)
                {
                    if (!_projManager.DoRescan("FileBased"))
                    {
                        _log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
                    }

                    //Check the file watchers
                    _projManager.CheckProjectFileWatches();
                }
                if (RevitServerInfo.IsAnyRevitServerInstalled())
                {
                    // Only do th support file search on the initial load.
                    _log.Info("Startup check of Revit Server Support File sizes.");
                    // Calls the timer handler directly, with this handler's arguments, for an
                    // immediate first check; the timer still fires on its own schedule.
                    _supportingFilesCheckTimer_Elapsed(sender, e);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception checking on/setting up File-based Projects", ex);
            }
            try
            {
                // First, reset any stalled requests from web portal
                _log.Info("Check pending project scans...");
                // Pending processes are reset here before RescanProject runs, and RescanProject
                // resets them again in its finally once processing ends.
                _serverProcessService.ResetAllPending();
                // Check for anything waiting to be scanned (just resetting in case of DB failovers)
                RescanProject();
            }
            catch (Exception ex)
            {
                _log.Error("Error checking pending project scans.", ex);
            }
            try
            {
                // Run the metrics sharing initial send
                if (!_settings.GetBool("Share Metric Data", false))
                {
                    return;
                }
                _log.Info("Sending Anonymized Shared Metric Data on startup...");
                MetricDataSharingManager.ShareMetricData();
                _log.Info("Sending Shared Metric Data: Completed");
            }
            catch (Exception ex)
            {
                _log.Error("Sending Shared Metric Data", ex);
            }

            _log.Info("Done with startup actions.");
        }


        private bool doDebugTestCrawl()
        {
            return false;
        }
        /// <summary>
        /// Stopping and restarting around the work keeps ticks from overlapping. When
        /// CheckSyncWebTimes reports a change and project monitors exist, the BIM360DOCS monitor
        /// rescans so local models follow the new sync times. Success clears the shared exception
        /// count; a failure increments it and records the exception, and the timer restarts either
        /// way.
        /// </summary>
        private void _bim360CheckSyncTimesTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _bim360CheckSyncTimesTimer.Stop();  // Schedule our next execution

            try
            {
                if (_bim360ApiMonitor != null)
                {
                    _log.Info("Checking BIM360 sync times in event");
                    bool changedSyncTimes = _bim360ApiMonitor.CheckSyncWebTimes();
                    if (changedSyncTimes && _projManager != null)
                    {
                        // Force a full rescan
                        _log.Info("Found BIM360 changed sync times, update the Dalrafen models.");
                        _projManager.DoRescan("BIM360DOCS");
                    }
                }
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception crEx)
            {
                _exceptionCounter.IncrExceptionCount();
                _exceptionCounter.AddToExceptionList("Check BIM360 sync times scan.", crEx);
            }
            finally
            {
                _bim360CheckSyncTimesTimer.Start();
            }
        }
        /// <summary>
        /// Every 70 minutes, checks for and adds the data and sync webhooks. The exception count is
        /// cleared even when the monitor is null and nothing ran.
        /// </summary>
        private void _bim360CheckWebHooksTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _bim360CheckWebHooksTimer.Stop();  // Schedule our next execution

            try
            {
                _log.Info("Check and add web hooks in event");
                if (_bim360ApiMonitor != null)
                {
                    _bim360ApiMonitor.CheckAndAddDataAndSyncWebHooks();
                }
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception crEx)
            {
                _exceptionCounter.IncrExceptionCount();
                _exceptionCounter.AddToExceptionList("Check and Add webhooks scan.", crEx);
            }
            finally
            {
                _bim360CheckWebHooksTimer.Start();
            }
        }
        /// <summary>
        /// Reschedules itself before doing the work, using 'Dormant Project Scan Frequency' in
        /// days: 30 when the setting is absent, 90 when it is zero or negative. A value of 14 gives
        /// an interval of about 1,209,600,000 ms. The finally block restarts the timer even if
        /// rescheduling or the check throws.
        /// </summary>
        private void _dormantTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _dormantTimer.Stop();  // Schedule our next execution

            try
            {
                // Default to 90 days or the user defined value
                double schedule = _settings.GetInt("Dormant Project Scan Frequency", 30);
                if (schedule <= 0) schedule = 90;
                var nextTime = DateTime.Now.AddDays(schedule);
                ScheduleTimeUtils.SetInterval(_dormantTimer, "Dormant Timer", (nextTime - DateTime.Now).TotalMilliseconds);
                _log.Info(string.Format("Doing dormant project check...(Scheduled every {0} days)", schedule));
                DormantProjectsScheduledTasksCheck();
            }
            finally
            {
                _dormantTimer.Start();
            }
        }
        /// <summary>
        /// The timer is not stopped while this runs. The first tick comes at 00:30 from the
        /// interval Start computed. The interval is then set to exactly 24 hours (86,400,000 ms)
        /// whenever it differs by more than 1 ms. Sundays run the repeated-error check and the 1st
        /// of each month runs the unused BIM360 cleanup; both run when a Sunday falls on the 1st.
        /// </summary>
        private void _genericSanityScanTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Info("System Sanity Checks Starting...");
                double DaySinceRunMS = TimeSpan.FromHours(24).TotalMilliseconds;
                if (_genericSanityTimer == null)
                {
                    _log.Fatal("Sanity timer was not initialized properly in startup!");
                }
                else
                {
                    // Make sure we are still on the proper schedule; time passes and daylight savings, leap seconds (ugh) come into play and we will drift over time.
                    if (Math.Abs(_genericSanityTimer.Interval - DaySinceRunMS) > 1) //MS
                    {
                        _log.Info("Resetting generic sanity check timer to new interval: " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromMilliseconds(DaySinceRunMS)));
                        ScheduleTimeUtils.SetInterval(_genericSanityTimer, "Sanity Timer", DaySinceRunMS);
                    }
                }

                if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
                {
                    _log.Info("Doing weekly cleanup of task that failed multiple times...");
                    RepeatedlyErroringScheduledTasksCheck();
                }
                if (DateTime.Now.Day == 1)
                {
                    _log.Info("Doing monthly clean up of unused BIM360 projects and models...");
                    cleanupUnusedSkyscraperProjectsAndModels();
                }
                else
                {
                    _log.Debug("Note: Not checking dormant projects today...");
                }
            }
            catch (Exception gex)
            {
                _log.Error("Exception during sanity timer check for changes", gex);
            }
        }

        /// <summary>
        /// Re-anchors to 24 hours like the generic sanity handler, but the first tick comes after
        /// Start's file check interval rather than at a clock time. Each tick re-checks the file
        /// watches and then rescans file-based projects through ProjectMonitorManager.
        /// </summary>
        private void _fileScanSanityTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Info("File Project Sanity Scan Starting...");
                double DaySinceRunMS = TimeSpan.FromHours(24).TotalMilliseconds;
                if (_fileProjectScanSanityTimer == null)
                {
                    _log.Fatal("File projects sanity timer was not initialized properly in startup!");
                }
                else
                {
                    // Make sure we are still on the proper schedule; time passes and daylight savings, leap seconds (ugh) come into play and we will drift over time.
                    if (Math.Abs(_fileProjectScanSanityTimer.Interval - DaySinceRunMS) > 1) //MS
                    {
                        _log.Info("Resetting file project sanity timer to new interval: " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromMilliseconds(DaySinceRunMS)));
                        ScheduleTimeUtils.SetInterval(_fileProjectScanSanityTimer, "File Projects Sanity Scan Timer", DaySinceRunMS);
                    }
                }

                if (_projManager != null)
                {
                    _log.Info("Sanity Checking for project file watchers...");
                    _projManager.CheckProjectFileWatches();
                    _log.Info("Sanity Check: Rescan file based project monitors...");
                    if (!_projManager.DoRescan("FileBased"))
                    {
                        _log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
                    }
                }
            }
            catch (Exception gex)
            {
                _log.Error("Exception during file scan sanity timer check for changes", gex);
            }
        }
        /// <summary>
        /// Uses IncrementalScan only when NewIncrementalModelScanning is on and less than 6 hours
        /// have passed since _lastMidLevelScanOperationTime, and Scan otherwise; the marker moves
        /// to now once 12 hours have passed. With 15-minute ticks and incremental mode on, the
        /// marker resets at T0 with a Scan. Ticks up to T0+5h45 are incremental, ticks from T0+6h
        /// to T0+11h45 are Scans, and T0+12h scans and resets.
        /// </summary>
        private void _bim360_ApiTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _bim360ApiTimer?.Stop();  // Schedule our next execution

            try
            {
                var BIM360ScanType = (DateTime.Now - _lastMidLevelScanOperationTime).TotalHours >= 6 || !this.NewIncrementalModelScanning ? BIM360Helper.BIM360ScanType.Scan : BIM360Helper.BIM360ScanType.IncrementalScan;

                if ((DateTime.Now - _lastMidLevelScanOperationTime).TotalHours >= 12)
                { 
                    _lastMidLevelScanOperationTime = DateTime.Now;
                }

                _bim360ApiMonitor?.SkyScraperApiCrawl(BIM360ScanType);
                _exceptionCounter.ResetExceptionCount();
            }
            catch (AccessTokenException accEx)
            {
                _log.Info("Access Token Exception: " + accEx.Message);
                return;
            }
            catch (Exception crEx)
            {
                _exceptionCounter.IncrExceptionCount();
                _exceptionCounter.AddToExceptionList("BIM360 Api scan.", crEx);
            }
            finally
            {
                _bim360ApiTimer?.Start();
            }
        }

        /// <summary>
        /// The timer is not stopped while this runs. A setting below 1 day disables the check
        /// without stopping the timer. Otherwise the period is aligned to the configured days (3
        /// days is 259,200,000 ms), replacing the longer first interval Start computed. A direct
        /// call at startup applies the same alignment.
        /// </summary>
        private void _supportingFilesCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                int days = _settings.GetInt("Large Support File Scan Frequency", 3);
                if (days < 1) return; // Disabled

                _log.Debug("Checking for large supporting files warning...");
                // Update the scan time if the setting has changed (in days)
                double daysInMS = TimeSpan.FromDays(days).TotalMilliseconds;
                if (_supportingFilesCheckTimer != null && _supportingFilesCheckTimer.Interval != daysInMS)
                {
                    _log.Debug("Resetting the large support files warning interval");
                    ScheduleTimeUtils.SetInterval(_supportingFilesCheckTimer, "Supporting Files Check Timer", daysInMS);
                }

                _revitServerProjectMonitor.ScanForLargeFilesInAllVersions();
            }
            catch (Exception scex)
            {
                _log.Error("Exception during checking of RS supporting file sizes...", scex);
            }
        }

        /// <summary>
        /// Runs only when 'Send New Project User Notification' is true. The return inside try still
        /// passes through finally, so the timer keeps polling and picks the setting up when it
        /// changes.
        /// </summary>
        private void _usersAddedToProjectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _usersAddedToProjectTimer.Stop();  // Schedule our next execution

            try
            {
                if (!_settings.GetBool("Send New Project User Notification", false))
                {
                    return;
                }
                _log.Info("Checking for users/groups added to projects for notification.");
                _projectAssignments.UsersAddedToProject();
            }
            catch (Exception crEx)
            {
                _log.Error("Error during Notification of Users Added to Project(s)", crEx);
            }
            finally
            {
                _usersAddedToProjectTimer.Start();
            }
        }

        /// <summary>
        /// lock(this) serialises crawls between auto-resetting timer ticks and direct calls from
        /// Rescan, so two crawls through this handler never run at once. A tick that arrives during
        /// a crawl waits for the lock.
        /// </summary>
        private void _crawlTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                _log.Info("Crawling Files...");
                _revitServerProjectMonitor.Crawl();
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception crEx)
            {
                _exceptionCounter.IncrExceptionCount();
                _log.Error("Exception in CrawlFiles timed callback", crEx);

                _exceptionCounter.AddToExceptionList("Crawling Files", crEx);
            }
            }
        }
        /// <summary>
        /// Processes rescan requests queued as server processes. BIM360/ACC requests are read by
        /// project type and sent to the API monitor as one ProjectInput batch. Each active rescan
        /// request then goes through the project monitors or a Revit Server crawl and is marked in
        /// progress, completed or in error. The API timer is paused throughout, and finally resets
        /// pending processes and restarts it.
        /// </summary>
        public void RescanProject()
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                ProjectService projectSvc = new ProjectService(_connectionString);
                IList<ServerProcess> rescanProcesses = _serverProcessService?.GetAllRescanActive();
                if (rescanProcesses != null && rescanProcesses.Count > 0)
                {
                    _log.Info($"PROJECT rescan request of {rescanProcesses.Count} projects (252)");
                }

                /// Process ACC/BIM360 single projects in batch if there is any.
                var bim360ProjectsToRescan = _serverProcessService?
                    .GetAllByProjectType(BIM360Helper.AllBIM360Types());

                // initializeBIM360Sync runs first, with its result ignored, to reload tokens and
                // refresh the monitor. It may also create the API timer, which is why the stop
                // comes after it; whether the batch runs then depends on the monitor check below.
                if (bim360ProjectsToRescan?.Count > 0)
                {
                    //Make sure the oAuths are all correct first in case tokens were updated.
                    //They might not have been updated because we stopped running background tasks.
                    initializeBIM360Sync();
                    _bim360ApiTimer?.Stop();

                    if (_bim360ApiMonitor != null && _bim360ApiMonitor.HasA360ApiSetup())
                    {
                        //Get the projects for each request, get batch size projects at a time
                        DateTime processingScanRequestDT = DateTime.Now;

                        _log.Info($"Processing PROJECT FORGE API rescan request: {String.Join(", ", bim360ProjectsToRescan.Select(x => x.Name))} (252)");
                        _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.ProjectInput, bim360ProjectsToRescan);

                        TimeSpan processingScanRequestTimeSpan = DateTime.Now - processingScanRequestDT;
                        _log.Info($"Completed PROJECT FORGE API rescan request: {String.Join(", ", bim360ProjectsToRescan.Select(x => x.Name))} in {ScheduleTimeUtils.TSToNiceString(processingScanRequestTimeSpan)} (252)");
                    }
                    else
                    {
                        _log.Warn("NO bim360 api monitor intialized!");
                    }
                }
                if (rescanProcesses != null && rescanProcesses.Count > 0)
                {
                    // Each request has its own try, so a failing project is marked in error and
                    // the loop moves on. The monitor type comes from the project's
                    // RevitServerVersion in lower case. A supported type rescans only that
                    // project's Id, and a false result marks the request in error and skips
                    // MarkCompleted.
                    foreach (ServerProcess rescanRequest in rescanProcesses)
                    {
                        Project rescanProject = projectSvc.Get(rescanRequest.ProjectId.Value);
                        try
                        {
                            _serverProcessService.MarkInProgress(rescanRequest);

                            DateTime processingScanRequestDT = DateTime.Now;
                            _log.Info($"Processing PROJECT MONITOR rescan request for '{rescanProject.Name}' (252)");
                            if (_projManager.SupportedProjectType(rescanProject.RevitServerVersion.ToLower()))
                            {
                                if (!_projManager.DoRescan(ProjectMonitorManager.ScanType(rescanProject.RevitServerVersion.ToLower()), new List<int>(){ rescanProject.Id }))
                                {
                                    _serverProcessService?.MarkInError(rescanRequest);
                                    continue;
                                }
                            }
                            else
                            {
                                // We don't have a project monitor (yet?) for other RS project types like Collaborator, 2019, 2020?  just trigger a crawl of Revit Server file system
                                _log.Info("re-scan triggering a crawl thru Dalrafen Connect Revit Server project " + rescanProject.Name);
                                // An unsupported type falls back to crawling the Revit Server
                                // version the project names, and the request is then marked
                                // completed.
                                _revitServerProjectMonitor.Crawl(RevitServerInfo.GetServerVersion(rescanProject.RevitServerVersion));
                            }
                            _serverProcessService?.MarkCompleted(rescanRequest);

                            TimeSpan processingScanRequestTimeSpan = DateTime.Now - processingScanRequestDT;
                            _log.Info($"Completed PROJECT MONITOR rescan request: {rescanProject.Name} in {ScheduleTimeUtils.TSToNiceString(processingScanRequestTimeSpan)} (252)");
                        }
                        catch (Exception notify2ex)
                        {
                            _serverProcessService?.MarkInError(rescanRequest);
                            _log.Error($"An exception occurred when trying to do a forced re-scan of project {rescanRequest.ProjectId.ToString()}", notify2ex);
                        }
                    }
                }
            }
            catch (Exception notifyex)
            {
                _log.Error($"An exception occurred when trying to do a forced re-scan", notifyex);
            }
            finally
            {
                //Reset all server processes since we're done processing.
                _serverProcessService?.ResetAllPending();
                _bim360ApiTimer?.Start();
            }
        }
        /// <summary>
        /// A full rescan in three stages: a Revit Server crawl if the crawl timer is enabled, a
        /// BIM360 FullScan if initializeBIM360Sync succeeds, then a rescan of every project
        /// monitor. A failed BIM360 init skips only the API stage; the project monitors still
        /// rescan. The crawl handler doesn't read its event arguments, so passing null is fine.
        /// </summary>
        public void Rescan()
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                if (_crawlTimer.Enabled)
                {
                    _log.Info($"FULL rescan request: re-scan triggering a crawl thru Revit Server projects (255)");
                    _crawlTimer_Elapsed(this, null);
                }
                //Init in case tokens have updated.  By stopping dalrafen services we also stop refreshing tokens.
                if (initializeBIM360Sync())
                {
                    // Stopped after init because init may have just created the timer; finally
                    // restarts it.
                    _bim360ApiTimer?.Stop();

                    if (_bim360ApiMonitor != null && _bim360ApiMonitor.HasA360ApiSetup())
                    {
                        DateTime processingScanRequestDT = DateTime.Now;
                        _log.Info($"Processing PROJECT FORGE API FULL rescan request (255)");

                        _log.Info($"FULL rescan request: re-scan of Forge BIM360 Projects (255)");
                        _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.FullScan);

                        TimeSpan processingScanRequestTimeSpan = DateTime.Now - processingScanRequestDT;
                        _log.Info($"Completed PROJECT FORGE API FULL rescan request in {ScheduleTimeUtils.TSToNiceString(processingScanRequestTimeSpan)} (255)");
                    }
                    else
                    {
                        _log.Warn("NO bim360 api monitor intialized!");
                    }
                }
                if (_projManager != null)
                {
                    DateTime processingScanRequestDT = DateTime.Now;
                    _log.Info($"FULL PROJECT MONITOR rescan request: re-scan of BIM360, File-Based Projects (255)");
                    _projManager.DoRescan();
                    TimeSpan processingScanRequestTimeSpan = DateTime.Now - processingScanRequestDT;
                    _log.Info($"Completed FULL PROJECT MONITOR rescan request in {ScheduleTimeUtils.TSToNiceString(processingScanRequestTimeSpan)} (255)");
                }
            }
            catch (Exception notifyex)
            {
                _log.Error($"An exception occurred when trying to do a forced re-scan", notifyex);
            }
            finally
            {
                // always reset all server processes since we're done processing.
                _serverProcessService.ResetAllPending();
                _bim360ApiTimer?.Start();
            }
        }
        /// <summary>
        /// Refreshes only the list of BIM360/ACC projects (a ProjectsList scan). The timer is
        /// stopped before init here. If init creates a new timer, it starts already running, and
        /// the finally block starts whichever timer exists.
        /// </summary>
        public void ScanBIM360Projects()
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                _bim360ApiTimer?.Stop();
                //Make sure the oAuths are all correct first in case tokens were updated.
                //They might not have been updated because we stopped running background tasks.
                if (initializeBIM360Sync())
                {
                    if (_bim360ApiMonitor != null && _bim360ApiMonitor.HasA360ApiSetup())
                    {
                        DateTime processingScanRequestDT = DateTime.Now;
                        _log.Info($"Processing PROJECTLIST FORGE API rescan request: rescan of ACC (250)");
                        _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.ProjectsList);

                        TimeSpan processingScanRequestTimeSpan = DateTime.Now - processingScanRequestDT;
                        _log.Info($"Completed ROJECTLIST FORGE API rescan request in {ScheduleTimeUtils.TSToNiceString(processingScanRequestTimeSpan)} (250)");
                    }
                    else
                    {
                        _log.Info("Unable to scan BIM360 projects.");
                    }
                }
            }
            catch (Exception crEx)
            {
                _log.Error("An exception occurred when trying to do a forced re-scan of available Projects and Hubs", crEx);
            }
            finally
            {
                _bim360ApiTimer?.Start();
            }
        }
        /// <summary>
        /// Reloads tokens through initializeBIM360Sync and refreshes each one that reports
        /// IsExpired. Invalid tokens are skipped with a log, because they cannot be refreshed. When
        /// a refresh changes the primary token's expiry date, the BIM360 monitor is told to take up
        /// the new primary token; refreshes of other tokens leave the monitor alone.
        /// </summary>
        public void RefreshOAuthToken()
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                if (!initializeBIM360Sync())
                {
                    return;
                }

                _log.Info($"REFRESH OAUTH TOKEN request: refresh oAuth token for {_oAuthTokenDataAccess?.Count} active tokens. (200)");
                if (_oAuthTokenDataAccess?.Count == 0)
                {
                    _log.Info($"No BIM360 tokens to refresh. (200)");
                    return;
                }

                foreach (OAuthTokenDataAccess oAuthTokenDataAccess in _oAuthTokenDataAccess)
                {
                    ITokenResult currentToken = oAuthTokenDataAccess.GetAuthToken();
                    if (currentToken.Token.Invalid)
                    {
                        _log.Info($"REFRESH OAUTH TOKEN request: Invalid token in database can not be refreshed : {oAuthTokenDataAccess.PrintableInfo} (200)");
                        continue;
                    }
                    //Note dodgy design pattern, modifying the associated data of the model to mark the access token has been edited.
                    _log.Info($"REFRESH OAUTH TOKEN request: Generating a new oAuth Token : {oAuthTokenDataAccess.PrintableInfo} (200)");
                    if (currentToken.Token.IsExpired)
                    {
                        _log.Debug($"REFRESH OAUTH TOKEN request: OAuth token {oAuthTokenDataAccess.PrintableInfo} is expiring soon.  Refresh...(200)");
                        // The refresh failure tally is cleared before each refresh made here.
                        oAuthTokenDataAccess.TotalRefreshFailures = 0;
                        ITokenResult updated = oAuthTokenDataAccess.RefreshAuthToken(currentToken.Token);
                        // Comparing expiry dates shows whether the refresh produced a new token;
                        // an unchanged date means there is nothing new to give the monitor.
                        if (updated.Token.ExpireDate != currentToken.Token.ExpireDate && oAuthTokenDataAccess.IsPrimary)
                        {
                            if (_bim360ApiMonitor == null)
                            {
                                _log.Error($"REFRESH OAUTH TOKEN request: No BIM360 API monitoring is set up!  Unable to generate a new oAuth (200)");
                            }
                            else
                            {
                                _log.Info($"REFRESH OAUTH TOKEN request: Setting a new oAuth Token in monitor. {oAuthTokenDataAccess.PrintableInfo} (200)");
                                _bim360ApiMonitor.RefreshPrimaryToken();
                            }
                        }
                    }
                    else
                    {
                        _log.Debug($"REFRESH OAUTH TOKEN request: OAuth token {oAuthTokenDataAccess.PrintableInfo} is not expiring soon.  Skipping refresh....(200)");
                    }
                }
            }
            catch (Exception notify2ex)
            {
                _log.Error($"REFRESH OAUTH TOKEN request: An exception occurred when trying to do a forced oAuth token regenerate.  Details: {notify2ex.Message} (200)");
            }
        }
        /// <summary>
        /// Reloads all OAuth records on every call, then sets up or updates the API monitor.
        /// Returns false when there are no tokens (the exception thrown below is caught here), when
        /// none is primary, or when monitor setup fails. onStartup is only passed on to
        /// GetAllOAuths.
        /// </summary>
        private bool initializeBIM360Sync(bool onStartup = false)
        {
            _log.Info($"Reinitialze the list of OAuths.");
            //Note: Using a model and initializing queries to dalrafen was intended to (later) allow switching between sandbox users without reboot of server / stop watching Model directory.
            try
            {
                _oAuthTokenDataAccess = BIM360OAuthCollection.GetAllOAuths(_connectionString, _oAuthHttpAddress, _settings, onStartup);
                if (_oAuthTokenDataAccess?.Count == 0) throw new ApplicationException($"NO bim360 tokens to initialize!");
                //No valid token to run wih.
                if (BIM360OAuthCollection.GetPrimary(_oAuthTokenDataAccess) == null)
                {
                    return false;
                }
                return initBIM360ApiSyncMonitor();
            }
            catch (Exception ex)
            {
                _log.Error($"An exception occurred when trying to do initialize BIM360 Forge.  Details: {ex.Message}");
                return false;
            }
        }
        /// <summary>
        /// Creates the BIM360ApiCrawlManager once, copying the current options; later calls only
        /// hand it the reloaded tokens. Access is then tested through SkyscraperProjectService. On
        /// failure the three BIM360 timers are torn down and false is returned; otherwise the
        /// timers start. An invalid primary token throws after that point, so false is returned
        /// while the timers keep running.
        /// </summary>
        private bool initBIM360ApiSyncMonitor()
        {
            try
            {
                if (string.IsNullOrEmpty(_oAuthHttpAddress))
                {
                    _log.Info("No Dalrafen authorization http address!");
                    return false;
                }
                if (_bim360ApiMonitor == null)
                {
                    _log.Info("Initializing BIM360 API Crawl Manager");

                    _bim360ApiMonitor = new BIM360ApiCrawlManager(_connectionString, _enableVerboseLoggingOfRequestApis, _useDetailsForModelName, _useNameForFolderName
                        , _oAuthTokenDataAccess, _bim360FullRescan, _bim360ProjectListCrawlTime, this.MaxContentDepthBeforeSearch, _scanIsolatedStorage, this.DefaultRevitVersionForAutocreateProjects);
                    _bim360ApiMonitor.FullPathScanning = this.FullPathScanning;
                    _bim360ApiMonitor.UseNewModelScanAlgorithm = this.NewIncrementalModelScanning;

                    if (!String.IsNullOrEmpty(FolderContentScanInACC))
                    {
                        // Split on commas with empty entries dropped and no trimming:
                        // 'Plans,,Specs' gives Plans and Specs, 'Plans, Specs' gives 'Plans' and '
                        // Specs', and ',,' gives no parts and only a log line.
                        var parts = FolderContentScanInACC.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length > 0)
                        {
                            _log.Info($"Setting Content Folder Scan: {FolderContentScanInACC}");
                            _bim360ApiMonitor.FolderContentScan = parts.ToList();
                        }
                        else
                        {
                            _log.Info($"No Content Folder Scan After Splitting Input: {FolderContentScanInACC}");
                        }
                    }
                    else
                    {
                        _log.Info($"No Content Folder Scan");
                    }

                }
                else
                {
                    _log.Info("Setting Tokens in BIM360 API Crawl Manager");
                    _bim360ApiMonitor.ResetTokens(_oAuthTokenDataAccess);
                }

                SkyscraperProjectService sProjSvc = new SkyscraperProjectService(_connectionString);
                if (_bim360ApiMonitor == null || !sProjSvc.TestAccess())
                {
                    _log.Error("BIM360 API connection failed.  Unable to monitor for changes.");
                    freeBIM360Timers();
                    return false;
                }

                startBIM360Timers();
                OAuthTokenDataAccess primary = BIM360OAuthCollection.GetPrimary(_oAuthTokenDataAccess);
                if (primary != null && primary.Token.Invalid)
                {
                    throw new ApplicationException($"Invalid token could not be refreshed! Manual refresh is needed.");
                }
            }
            catch (Exception ex)
            {
                _log.Warn($"Unable to initialize the bim360 monitor.  Details: {ex.Message}");
                return false;
            }
            return true;
            
        }
        /// <summary>
        /// Creates each BIM360 timer only when its field is null, so repeated init calls don't
        /// stack timers or handlers. Minutes convert to milliseconds: the 15-minute minimum API
        /// interval is 900,000 ms and the default 10-minute sync check is 600,000 ms.
        /// </summary>
        private void startBIM360Timers()
        {
            if (_bim360ApiTimer == null)
            {
                _bim360ApiTimer = new Timer
                    ( _skyScraperApiInterval * 60 * 1000
                    );
                _bim360ApiTimer.Elapsed += _bim360_ApiTimer_Elapsed;
                _bim360ApiTimer.Start();
            }
            if (_bim360CheckSyncTimesTimer == null)
            {
                _bim360CheckSyncTimesTimer = new Timer
                    ( _BIM360SyncChangesInterval * 60 * 1000
                    );
                _bim360CheckSyncTimesTimer.Elapsed += _bim360CheckSyncTimesTimer_Elapsed;
                _bim360CheckSyncTimesTimer.Start();
            }
            if (_bim360CheckWebHooksTimer == null)
            {
                _bim360CheckWebHooksTimer = new Timer
                    ( _bim360WebHooksCheckInterval * 60 * 1000
                    );
                _bim360CheckWebHooksTimer.Elapsed += _bim360CheckWebHooksTimer_Elapsed;
                _bim360CheckWebHooksTimer.Start();
            }
        }
        /// <summary>
        /// Stops each timer, removes its handler and nulls the field, so the next successful init
        /// builds fresh timers. The mid-level marker is set to now, so for the first 6 hours after
        /// the timers are rebuilt, API ticks can use IncrementalScan when that mode is on.
        /// </summary>
        private void freeBIM360Timers()
        {
            if (_bim360ApiTimer != null)
            {
                _lastMidLevelScanOperationTime = DateTime.Now;

                _bim360ApiTimer.Stop();
                _bim360ApiTimer.Elapsed -= _bim360_ApiTimer_Elapsed;
                _bim360ApiTimer = null;
            }
            if (_bim360CheckWebHooksTimer != null)
            {
                _bim360CheckWebHooksTimer.Stop();
                _bim360CheckWebHooksTimer.Elapsed -= _bim360CheckWebHooksTimer_Elapsed;
                _bim360CheckWebHooksTimer = null;
            }
            if (_bim360CheckSyncTimesTimer != null)
            {
                _bim360CheckSyncTimesTimer.Stop();
                _bim360CheckSyncTimesTimer.Elapsed -= _bim360CheckSyncTimesTimer_Elapsed;
                _bim360CheckSyncTimesTimer = null;
            }

        }

        /// <summary>
        /// Cleanup any BIM360 projects that have no activity in X days
        /// </summary>
        private void cleanupUnusedSkyscraperProjectsAndModels()
        {
            try
            {
                SkyscraperProjectService cp = new SkyscraperProjectService(_connectionString);
                _log.Info("cleaning up BIM360 Projects and Models unused in 30 days.");
                // The 30-day window for projects is fixed here; no day count is passed for models.
                cp.CleanupSkyscraperProjectsUnusedInDays(30);
                cp.CleanupSkyscraperModelsUnused();
            }
            catch (Exception fex)
            {
                _log.Error("Error cleaning up BIM360 Projects and Models.", fex);
            }
        }

        /// <summary>
        /// Notify administrators about stale (unsynced) projects
        /// Looking for any projects with no last scan time and those with last scan time more than the stale hours threshold
        /// </summary>
        private void notifyUnsyncedProjects()
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                // The stale threshold comes from LastScanNotificationStaleHours, 24 by default,
                // and is read on each call, so a change applies to the next check.
                ProjectSyncNotification projectSyncNotification = new ProjectSyncNotification(_connectionString, _settings, LastScanNotificationStaleHours, _notifications);
                projectSyncNotification.CheckProjectSyncAlerts();
            }
            catch (Exception ex)
            {
                _log.Error("Error notifying stale projects!", ex);
            }
        }

        //2019.0.8015.22160 -- updated to gather a stat no matter if notify or not
        public int DormantProjectsScheduledTasksCheck()
        {
            // Returns the number of dormant projects found; if an error interrupts the check, it
            // returns the count reached so far. A project is dormant when it is active, has at
            // least one model, and no model changed within 'Dormant Project Alert Days' (default
            // 60). It must also have had scheduled tasks (RevitUserId 0) created in the last 7
            // days. A project whose newest model is 75 days old and that ran 4 such tasks this
            // week raises an alert; without recent tasks it is skipped.
            int dormantCount = 0;

            try
            {
                double numberOfDays = _settings.GetInt("Dormant Project Alert Days", 60);  // 2 months
                double taskTolerance = 7; // If any scheduled tasks run in X days, ignore Dormancy (they are trying!)

                var dormants = new List<DormantProjectInfo>();

                using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connectionString))
                {
                    foreach (var prj in dc.Projects)
                    {
                        if (!prj.Active)
                        {
                            _log.Debug($"Project {prj.Name} is not active. Skip dormat checks...");
                            continue;
                        }
                        _log.Debug($"Checking for Dormant Project: {prj.Name}");
                        if (prj.RevitServerModels.Count > 0)
                        {
                            // Model times are compared against UtcNow and task times against local
                            // Now, so LastModified is read as UTC and DateCreated as local time.
                            if (prj.RevitServerModels.Where(r => r.LastModified > DateTime.UtcNow.AddDays(0 - numberOfDays)).Count() == 0)
                            {
                                // Old project
                                var lastModel = prj.RevitServerModels.OrderByDescending(m => m.LastModified).First();
                                var recent = DateTime.Now.AddDays(0 - taskTolerance);
                                var taskCount = dc.Tasks.Count(t => t.ProjectId == prj.Id && t.RevitUserId == 0 && t.DateCreated > recent);
                                if (taskCount <= 0)
                                {
                                    continue;
                                }
                                _log.Info($"Dormant Project Alert: Project: {prj.Name} has had no model activity since: {lastModel.LastModified} but has had {taskCount} scheduled tasks run since {recent}");
                                _log.Info("  => Sending Notification.");

                                dormantCount++;
                                var project = new DormantProjectInfo(prj, lastModel.LastModified, recent, taskCount);
                                dormants.Add(project);
                                // Each dormant project gets its own notification here, and one
                                // summary of all of them follows after the loop.
                                _notifications.SendDormantNotification(project);
                                continue;
                            }
                        }
                        _log.Debug($"Project {prj.Name} is not dormant...");
                    }

                    if (dormants.Count > 0)
                    {
                        _notifications.SendDormantNotification(dormants, (int)Math.Round(numberOfDays));
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error during Dormant Projects Scheduled Task Check.", ex);
            }
            return dormantCount;
        }

        public void RepeatedlyErroringScheduledTasksCheck()
        {
            // Finds task definitions whose most recent runs on a target failed several times in a
            // row, groups them by project, and sends a notification for each project. In Disable
            // mode it also turns those schedules off.
            try
            {
                // An option of 'none', in any letter case, ends the check. Disable mode further
                // down needs an exact match with the enum name; any other value only notifies.
                var option = _settings.Get("Erroring Task Cleanup Alert", ErrTaskType.Warning.ToString());
                if (option.ToLower() == "none") return;

                int lookback = this.RepeatedErrorLookback;
                int minError = this.RepeatedErrorCount; // 2019.0.8009.23510 change:  Now using default of 3+ straight errors

                var timeStarted = DateTime.Now;
                DateTime lookbackTo = DateTime.Now.AddDays(-1 * lookback);

                using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connectionString))
                {
                    _log.Info($"RecentErrorReview: Starting, looking back to {lookbackTo} for tasks with {minError} straight errors.");

                    // Get all recent project tasks for same Task Definition and target.
                    var projectTasks = dc.Tasks.Where(t => t.RevitUserId <= 0 && t.ProjectId > 0 && t.DateCreated > lookbackTo)
                        .OrderByDescending(t => t.Id);
                    // Tasks come by descending Id, so each definition and target streak is counted
                    // from the latest run backwards.
                    _log.Info($"RecentErrorReview: Considering {projectTasks.Count()} tasks");

                    // Key is Definition + '@' + Target, value is the count of straight errors (-1 once a completion has been seen)
                    var recents = new Dictionary<string, int>();
                    var potNotify = new Dictionary<int, RecentlyErroringTask>();
                    foreach (var task in projectTasks)
                    {
                        // A key looks like '12@target'. Its counter grows on each Error until a
                        // Completed sets it to -1 or it reaches RepeatedErrorCount, and older
                        // tasks for that key are then ignored. With a count of 3, newest first:
                        // Error, Error, Error flags the target on the third. Error, Completed,
                        // Error, Error stops at -1 and never flags. Tasks with other statuses
                        // leave the count unchanged.
                        var key = $"{task.DefinitionId}@{task.Target}";

                        // Create a new entry, but only one if it's not already been tagged K=-1 (Completed-Seen)
                        if (!recents.ContainsKey(key)) recents[key] = 0;

                        if (recents[key] != -1 && recents[key] < minError)
                        {
                            // No success action first seen
                            if (task.Status == "Error")
                            {
                                // 2019.0.8069.24712
                                // Porting in fix from 2019.0.8011.25336 -- filtering out recently erroring tasks 
                                // that have been disabled externally with an Active check of the definition
                                var def = dc.TaskSchedules.FirstOrDefault(s => s.Id == task.DefinitionId);
                                // Errors on a disabled definition are skipped without counting, so
                                // they neither build nor break a streak.
                                if (def != null && !def.Enabled)
                                {
                                    _log.Info($"Task schedule {def.Name} is disabled, but still has recent errors.  Ignoring.");
                                    continue;
                                }

                                recents[key]++;
                                if (recents[key] >= minError)
                                {
                                    // First time seeing a problem and no action taken
                                    if (!potNotify.ContainsKey(task.DefinitionId))
                                    {
                                        // Entries are keyed by definition only, so the first
                                        // flagged task sets the ProjectId, and each further
                                        // flagged target of that definition adds to its counts and
                                        // FailedTargets.
                                        potNotify[task.DefinitionId] = new RecentlyErroringTask
                                        {
                                            DefinitionId = task.DefinitionId,
                                            ProjectId = task.ProjectId.Value
                                        };
                                        if (def != null)  // Already did this query above - but just reusing it here.
                                        {
                                            potNotify[task.DefinitionId].DefinitionName = def.Name;
                                        }
                                    }
                                    potNotify[task.DefinitionId].TargetCount++;
                                    potNotify[task.DefinitionId].FailedTargets.Add(task.Target);
                                    potNotify[task.DefinitionId].FailedTargetCount++;
                                    continue;
                                }
                            }
                            if (task.Status == "Completed")
                            {
                                // First success after a failure, ignore this problem - mark it as completed/seen
                                recents[key] = -1;
                                continue;
                            }
                        }
                    }

                    // Count up the targets for each task def:
                    _log.Debug($"RecentErrorReview: Considering {recents.Count} unique Task Definitions/Targets and {potNotify.Count} failures.");
                    int defId = 0;
                    // Second pass: the definition Id is the text before '@'. Targets that
                    // recovered (value -1) add to TargetCount of flagged definitions, so
                    // TargetCount ends as flagged plus recovered targets, and targets still below
                    // the threshold aren't counted. With 2 flagged targets and 1 recovered,
                    // TargetCount is 3 and FailedTargetCount is 2.
                    foreach (KeyValuePair<string, int> errs in recents)
                    {
                        defId = int.Parse(errs.Key.Substring(0, errs.Key.IndexOf('@')));
                        if (potNotify.ContainsKey(defId) && errs.Value < 0)
                            ++potNotify[defId].TargetCount;
                    }

                    // Project our list of people to notify by Project.
                    foreach (var project in from f in potNotify.Values group f by f.ProjectId)
                    {
                        // Each project group has its own try, so one project's failed update or
                        // notice doesn't stop the rest. Projects not found in the table, and those
                        // with 'template' anywhere in the name (any letter case), are skipped.
                        try
                        {
                            // Find the project
                            var prj = dc.Projects.FirstOrDefault(pr => pr.Id == project.Key);
                            if (prj == null) // didn't find a record?
                            {
                                _log.Error($"RecentlyErroredTasks: Project did not exist? {project.Key}");
                                continue;
                            }
                            if (prj.Name.ToLower().Contains("template"))
                            {
                                _log.Info($"RecentlyErroredTasks: Skipping template project {prj.Name}");
                                continue;
                            }
                            // Only definitions whose schedule row was found carry a name, and a
                            // group without any named entry sends nothing.
                            if (project.Any(s => !string.IsNullOrEmpty(s.DefinitionName)))
                            {
                                // table TaskSchedule - in form fields are actually names (descr)
                                // 2019.0.8011.25336:  Previously there was a mismatch in the Id field and the displayed value (lowercase)
                                // Now fixed so that Id field will be the actual displayed value for consistency.
                                if (option == ErrTaskType.Disable.ToString())
                                {
                                    _log.Info($"RecentlyErroredTasks: Disabling {project.Count()} recently erroring tasks in project {prj.Name}");
                                    // In Disable mode each still-enabled schedule is turned off
                                    // and a note is appended. Changes are submitted once per
                                    // project, and only when something changed. The notification
                                    // then lists every entry of the group, including those without
                                    // a name.
                                    var modified = false;
                                    foreach (var t in project)
                                    {
                                        if (!string.IsNullOrEmpty(t.DefinitionName))
                                        {
                                            var entity = dc.TaskSchedules.FirstOrDefault(s => s.Id == t.DefinitionId);
                                            if (entity != null)
                                                if (entity.Enabled)
                                                {
                                                    entity.Enabled = false; // Disable this sucker...
                                                    entity.Notes += Environment.NewLine + "NOTE: Disabled by Dalrafen Monitoring Service / Repeatedly Erroring Tasks Monitor on " + DateTime.Now;
                                                    modified = true;
                                                }
                                        }
                                    }
                                    if (modified)
                                        dc.SubmitChanges();
                                }
                                _log.Info($"RecentlyErroredTasks: Sending notification about {project.Count()} recently erroring tasks in project {prj.Name}");
                                _notifications.SendRecentErrorsNotification(project.ToList(), prj, option == ErrTaskType.Disable.ToString() ? "- the tasks have been DISABLED." : "");
                            }
                            else
                            {
                                _log.Error("RecentlyErroredTasks: Failing Task Schedules no longer exist?");
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error sending/updating Recently Errored Task monitor", ex);
                        }
                    }

                    _log.Info("RecentlyErrored Task Review completed. Elapsed Time: " + (DateTime.Now - timeStarted).TotalSeconds + " sec");
                }

            }
            catch (Exception ex)
            {
                _log.Error("RepeatedlyErroringScheduledTaskCheck: Unexpected error: " + ex, ex);
            }
        }

        /// <summary>
        /// Builds ProjectMonitorManager with the shared services and flags, then sets crawl
        /// intervals on monitors looked up by name; any monitor that isn't found is left as it is.
        /// The skyscraper and bim360docs monitors share the BIM360 model crawl interval, while
        /// ProjectWise and remote Revit Server each get their own. FileBased gets the file check
        /// interval that Start passes in minutes.
        /// </summary>
        private void initializeProjectMonitors(double filecheckinterval)
        {

            _projManager = new ProjectMonitorManager(_connectionString, _settings, _launchImmediate, _exceptionCounter, _notifications,
                false, _enableVerboseLoggingOfRequestApis, _disableFileSystemWatchers,
                _disableParallelProjectScan, _errorOnInvalidProjectChanges);

            // Find the Skyscraper crawler and configure the interval
            IProjMonitor skyscraperMonitor = _projManager.GetProjectMonitor("skyscraper");
            if (skyscraperMonitor != null)
            {
                skyscraperMonitor.CrawlInterval = _skyScraperCrawlInterval;
            }
            IProjMonitor bim360DocsMonitor = _projManager.GetProjectMonitor("bim360docs");
            if (bim360DocsMonitor != null)
            {
                bim360DocsMonitor.CrawlInterval = _skyScraperCrawlInterval;
            }
            IProjMonitor projectWiseMonitor = _projManager.GetProjectMonitor("projectwise");
            if (projectWiseMonitor != null)
            {
                projectWiseMonitor.CrawlInterval = _projectWiseCrawlInterval;
            }
            IProjMonitor remoteRevitServerMonitor = _projManager.GetProjectMonitor("RemoteRevitServer");
            if (remoteRevitServerMonitor != null)
            {
                remoteRevitServerMonitor.CrawlInterval = _revitServerCrawlInterval;
            }
            IProjMonitor fileBasedMonitor = _projManager.GetProjectMonitor("FileBased");
            if (fileBasedMonitor != null)
            {
                fileBasedMonitor.CrawlInterval = filecheckinterval;
            }
        }
    }
}
