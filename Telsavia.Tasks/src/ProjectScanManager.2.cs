using System;
using System.Reflection;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Dalrafen.OAuth;
using Dalrafen.SkyScraperApiProxy;
using Telsavia.Tasks.Models;
using Telsavia.Tasks.ProjectServices;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.DataServices;
using Telsavia.Tasks.Helpers;
using Task = Telsavia.Tasks.Models.Task;

namespace Telsavia.Tasks
{
    public class ProjectScanManager
    {
        // 70 minutes because many BIM360 webhooks only last for about 1 hour unless refreshed.
        private readonly double _bim360WebHooksCheckInterval = 70; 

        private double _skyScraperApiInterval = 10;
        private double _BIM360SyncChangesInterval = 10;       // OLD: was 5 until CHUI-6134 then it was 10
        private double _skyScraperCrawlInterval = 10;        
        private double _revitServerCrawlInterval = 5;
        private double _bim360ProjectListCrawlTime = 4 * 60;
        private double _bim360FullRescan = 23.6;                 // A full BIM360 API scan seems to be able to run in 18-20 hours or so
        private double _projectWiseCrawlInterval = 5;               

        private string _oAuthHttpAddress = "";                  // Dalrafen Authorization Server address to check the oAuth tokens
        private string _metricDataSharingAddress = "";          // Dalrafen Authorization Server address to upload the metric data

        /// <summary>
        /// This works out to 60.8 minutes.
        /// </summary>
        private double _fileSystemCrawlInterval = (12 * 5) + 0.8;
        private double _projectAssignmentInterval = 60;
        private double _lastScanNotificationStaleHours = 24;

        private ExceptionCounts _exceptionCounter = new ExceptionCounts();
        private MonitoringSessionIsolatedStorage _scanIsolatedStorage = new MonitoringSessionIsolatedStorage();

        #region BIM360 Recently Erroring Task Detection

        /// <summary>
        /// This is the number of days back from now that RepeatedlyErroringScheduledTasksCheck
        /// considers.
        /// </summary>
        public int RepeatedErrorLookback { get; set; } = 60;
        /// <summary>
        /// This is the number of consecutive newest errors for one definition@target that flags it.
        /// </summary>
        public int RepeatedErrorCount { get; set; } = 3;

        #endregion

        public ProjectScanManager Instance { get; }

        public ProjectScanManager(string server, string connStr)
        {
            // Instance returns this same object.
            Instance = this;

            _log.Info("*******************************************************************");
            _log.Info("Initializing ProjectScanManager. Server=" + server);
            _log.Info("*******************************************************************");
            
            _connectionString = connStr;

            _log.Info("Connecting to Database.");

            if (!RevitServerInfo.IsAnyRevitServerInstalled())
            {
                _log.Warn("No Revit Server versions found on this machine: " + System.Environment.MachineName);                
            }

            // Settings must exist before the immediate-task, notification and monitor objects,
            // because each of them is built from it.
            _settings = new Telsavia.Tasks.DataAccess.Settings(connStr, false);

            _log.Info("Initializing Immediate Tasks Manager");

            _launchImmediate = new ImmediateTasks(_connectionString, _settings);

            _log.Info("Initializing Notifications");

            _notifications = new Notifications(_connectionString, _settings, _settings.Get("Smtp From Email", "noreply@mailer.example"), _settings.Get("Email Template Folder", @"C:\inetpub\wwwroot\CentralAdministrator\EmailTemplates\"));
            
            _log.Info("Initializing Project Assignments");

            _serverProcessService = new ServerProcessService(_connectionString);
            _projectAssignments = new ProjectAssignments(_connectionString, _notifications);           

            _revitServerProjectMonitor = new Telsavia.Tasks.ProjectMonitors.RSProjectMonitor(_connectionString, _launchImmediate, _notifications, _settings);
            // The Revit Server info is determined at construction time, so crawls and support-file
            // scans can use it from the first tick.
            _revitServerProjectMonitor.DetermineRevitServerInfo();
        }

        public void SetDebugTest(bool b)
        {
            DebugTest = true;
        }

        public static bool DebugTest = false;

        #region Basic Settings/Intervals

        /// <summary>
        /// Reading this property returns the requests counted since the last reset and then resets
        /// the counter. Two reads in a row return the count and then about zero. The daily
        /// analytics tick resets the same counter.
        /// </summary>
        public int RequestCountAndRefresh
        {
            get
            {
                var ret = _bim360ApiMonitor.RequestCounter.NumRequests();
                _bim360ApiMonitor.RequestCounter.Reset();
                return ret;
            }
        }

        public double LastScanNotificationStaleHours
        {
            get { return _lastScanNotificationStaleHours; }
            set { _lastScanNotificationStaleHours = value; }
        }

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

        /// <summary>
        /// The address of the Dalrafen oAuth authorization server to check and fetch oAuth tokens.
        /// </summary>
        public string OAuthHttpAddress
        {
            get { return _oAuthHttpAddress; }
            set { _oAuthHttpAddress = value; }
        }
        private bool _disableFileSystemWatchers;
        private bool _disableParallelProjectScan;
        private bool _enableVerboseLoggingOfRequestApis;
        private bool _useDetailsForModelName;
        private bool _useNameForFolderName;
        private bool _errorOnInvalidProjectChanges;
        private bool _enableDWGScan;

        /// <summary>
        /// Enable verbose debugging of network requests to the Autodesk Forge APIs.
        /// </summary>
        public bool EnableVerboseLoggingOfRequestApis
        {
            get { return _enableVerboseLoggingOfRequestApis; }
            set { _enableVerboseLoggingOfRequestApis = value; }
        }

        /// <summary>
        /// Use the Details field for the model name instead of using the Name.  
        /// </summary>
        public bool UseDetailsForModelName
        {
            get { return _useDetailsForModelName; }
            set { _useDetailsForModelName = value; }
        }

        /// <summary>
        /// Use the Name field for the folder name instead of using the rvt/rfa file name.  
        /// </summary>
        public bool UseNameForFolderName
        {
            get { return _useNameForFolderName; }
            set { _useNameForFolderName = value; }
        }

        /// <summary>
        /// Error out the Scan if there are invalid changes such as duplicate folder/file names.  
        /// </summary>
        public bool ErrorOnInvalidProjectChanges
        {
            get { return _errorOnInvalidProjectChanges; }
            set { _errorOnInvalidProjectChanges = value; }
        }
                
        /// <summary>
        /// Enable the sharing of anonympous metric data processed reports.
        /// </summary>
        public string MetricDataSharingAddress
        {
            get { return _metricDataSharingAddress; }
            set { _metricDataSharingAddress = value; }
        }

        /// <summary>
        /// Enable processing of DWG files and XREFs.
        /// </summary>
        public bool EnableDWGScan
        {
            get { return _enableDWGScan; }
            set { _enableDWGScan = value; }
        }

        /// <summary>
        /// Automatically create new Dalrafen Projects for all revit models found in an BIM360 issues project use the following Revit version.
        /// </summary>
        public string DefaultRevitVersionForAutocreateProjects { get; set; }

        /// <summary>
        /// Override the various scanning interval to the process (seriously at your own risk!)  Normally set from UI, 
        /// but here for any experimental settings.
        /// </summary>
        
        public void SetPollingIntervalsInMinutes(double projAssign, double a360Api, double ssCrawl, double rsCrawl, double fileSystemCrawl, double pwCrawl, double bim360FullRescan, double bim360ProjectListCrawlTime, double bim360SyncCrawl)
        {
            _projectAssignmentInterval = projAssign;
            _skyScraperApiInterval = a360Api;

            // The BIM360 API interval is never set below 15 minutes. A requested 5 is raised to
            // 15.
            if (_skyScraperApiInterval < 15)
            {
                _log.Info(String.Format("Override default BIM360 api scan interval to 15 minutes because initial {0} minutes is too frequent and will cause issues.", _skyScraperApiInterval));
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

        #endregion
                
        #region Starting Execution Methods (and Events)

        public void Start()
        {
            // This sets out initial exception count vars for restarting the service
            _exceptionHandlerReset = new Timer(67 * 1000);
            _exceptionHandlerReset.Elapsed += _exceptionHandlerReset_Elapsed;
            _exceptionHandlerReset.Start();

            // The crawl timer is always created, because Rescan reads its Enabled flag, but it
            // starts only when a Revit Server is installed.
            _crawlTimer = new Timer(ScheduleTimeUtils.CheckInterval("Revit Server Crawl Timer", (_revitServerCrawlInterval * 60 * 1000)));
            _crawlTimer.Elapsed += _crawlTimer_Elapsed;

            if (RevitServerInfo.IsAnyRevitServerInstalled())
            {
                _crawlTimer.Start();
            }

            // Setup the generic sanity check timer.  Basic tasks we want to do daily.
            // Run at 12:30AM
            var cleanupAt = DateTime.Today.AddDays(1).AddMinutes(30);            
            var span = cleanupAt - DateTime.Now;

            // The first tick is at the computed 00:30. The handler then switches the timer to a
            // 24-hour interval.
            _genericSanityTimer = new Timer(span.TotalMilliseconds);
            _genericSanityTimer.Elapsed += _genericSanityScanTimer_Elapsed;
            _genericSanityTimer.Start();

            _log.Info("Generic Sanity Scan check initial interval: " + ScheduleTimeUtils.TSToNiceString(span));

            // Setup the analytics timer.  Use the same task param for now.
            AnalyticsManager.Initialize(_connectionString, Telsavia.Tasks.Helpers.LicenseUtils.getLicenseType());

            _analyticsTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _analyticsTimer.Elapsed += _analyticsTimer_Elapsed;
            _analyticsTimer.Start();

            // Setup the metric data sharing timer.
            MetricDataSharingManager.Initialize(_connectionString, MetricDataSharingAddress);

            _metricDataSharingTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _metricDataSharingTimer.Elapsed += _metricDataSharingTimer_Elapsed;
            _metricDataSharingTimer.Start();

            // Setup the large supporting file sanity check timer.  If I design this correctly, it will be less than once a month.
            // This is step one - designed to NOTIFY that Dalrafen is going to delete some really old cached supporting files.
            // 5 minutes before cleanup
            cleanupAt = cleanupAt.AddMinutes(-5);

            int supportFileScanfreq = _settings.GetInt("Large Support File Scan Frequency", 3);
            // A value of 0 or less disables the support-file check, and the timer is then never
            // created.
            if (supportFileScanfreq > 0)  // -1 - disable
            {
                // The first run is the configured number of days after tomorrow's 00:25. With the
                // default of 3, it is 00:25 four days from today. The handler then resets the
                // interval to exactly that number of days.
                cleanupAt = cleanupAt.AddDays(supportFileScanfreq);
                span = cleanupAt - DateTime.Now;

                _supportingFilesCheckTimer = new Timer(ScheduleTimeUtils.CheckInterval("Supporting Files Check Timer", span.TotalMilliseconds));
                _supportingFilesCheckTimer.Elapsed += _supportingFilesCheckTimer_Elapsed;

                if (RevitServerInfo.IsAnyRevitServerInstalled())
                {
                    _supportingFilesCheckTimer.Start();
                }
            }

            // Assume the file crawl interval, unless the file systems is slowing us down with too many files per
            // folder.  In that situation, the higher polling is better.
            double filecheckinterval = _fileSystemCrawlInterval;
            if (_disableFileSystemWatchers)
            {
                filecheckinterval = 10;
            }

            // Setup the file project sanity check timer.  Some file based files do not create a file watch.
            double interval = ScheduleTimeUtils.CheckInterval("File Check Interval", ScheduleTimeUtils.MinToMS(filecheckinterval));            
            _log.Info("File Sanity Scan check initial interval: " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromMilliseconds(interval)));
            
            _fileProjectScanSanityTimer = new Timer(interval);
            _fileProjectScanSanityTimer.Elapsed += _fileScanSanityTimer_Elapsed;
            _fileProjectScanSanityTimer.Start();

            // This is the timer that checkes for dormant projects
            _dormantTimer = new Timer(ScheduleTimeUtils.HourToMS(1));
            _dormantTimer.Elapsed += _dormantTimer_Elapsed;
            _dormantTimer.Start();
            
            // BIM360 sync is initialized before the project monitors are created. If no tokens
            // exist, this only logs and returns false, and the rest of startup continues.
            initializeBIM360Sync(onStartup:true);

            // The checked interval is converted back to minutes so the monitor and the timer
            // agree.
            double fileCheckMin = ScheduleTimeUtils.MSToMin(interval);

            initializeProjectMonitors(fileCheckMin);

            // Setup the timer to notify admins of new users/groups added to projects.  Default once an hour.
            _usersAddedToProjectTimer = new Timer(ScheduleTimeUtils.MinToMS(ScheduleTimeUtils.CheckInterval("User Added to Project Timer", _projectAssignmentInterval)));
            _usersAddedToProjectTimer.Elapsed += _usersAddedToProjectTimer_Elapsed;
            _usersAddedToProjectTimer.Start();

            // Do startup actions asynchronously after the timer initializes.  Some
            // actions take time or fail (processes time out while waiting for Autodesk APIs)
            _startupActionsTimer = new Timer(15*1000);
            _startupActionsTimer.Elapsed += _startupActionsTimer_Elapsed;
            _startupActionsTimer.Start();

            _log.Debug("Starting Project Scan Timers...Done");
        }

        void _startupActionsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _log.Info("Performing Startup Actions for project sync...");

            // The timer is stopped immediately so startup actions run exactly once.
            _startupActionsTimer.Stop();

            // Do an initial notification so we can start to stale.
            try
            {
                notifyUnsyncedProjects();
            }
            catch (Exception ex)
            {
                _log.Error("Exception notifying unsynced projects", ex);
            }

            try
            {
                if (_projManager != null)
                {
                    // Plugins are initialized here rather than when the manager is created,
                    // because their constructors start threads.
                    _projManager.InitPlugins(); // FYI couldn't be done in this ProjectManager because this calls Plugin CTORs that create threads.
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception Initializing Monitor Plugins", ex);
            }

            if (_bim360ApiMonitor == null || !_bim360ApiMonitor.HasA360ApiSetup())
            {
                _log.Info("No BIM360 OAuth data set for monitoring.");
            }
            else
            {
                // We're not going to start the separate timers since that would be excessive dormant time.
                // We'll set up a little paced start-up here.
                _log.Info("Reading isolated storage.");

                // First figure out what kind of initial BIM360 scan we'll have to do                                
                var bim360LastFull = _scanIsolatedStorage.GetBIM360LastDateFullScan();
                // Without a stored full-scan date, startup always does a full BIM360 scan.
                var scanType = BIM360Helper.BIM360ScanType.FullScan;

                if (bim360LastFull != null)
                {                    
                    // There was a recent scan (within 8 hours) so maybe we're just restarting service.
                    if ((DateTime.UtcNow - bim360LastFull.Value).TotalHours < 8)
                    {
                        _log.Info("Startup: BIM360 full scan occurred only " + TimeElapsed.InHours((DateTime.UtcNow - bim360LastFull.Value).TotalHours) + " ago. Only a partial scan is needed.");
                        scanType = BIM360Helper.BIM360ScanType.Scan;
                    }
                }

                _log.Info(String.Format("BIM360 is initialized for monitoring. {0} in startup.", scanType));

                try
                {
                    _bim360ApiMonitor.SkyScraperApiCrawl(scanType);
                }
                catch (Exception ex)
                {
                    _log.Error("Exception during startup BIM360 crawl", ex);
                }

                _log.Info("BIM360 is initialized for monitoring. Check and init webhooks in startup.");

                // Webhooks are checked at startup as well as on their 70-minute timer, so they are
                // in place before the first timer tick.
                try
                {
                    _bim360ApiMonitor.CheckAndAddDataAndSyncWebHooks();
                }
                catch (Exception ex)
                {
                    _log.Error("Exception checking BIM360 webhooks in startup", ex);
                }
            }

            // Do the initial project assignment load.  May not do project assignments because the user API needs an oAuth token
            // too.  May need to refresh tokens.  That's the point of this being in an async thread.
            try
            {
                _projectAssignments.Init();
            }
            catch (Exception ex)
            {
                _log.Error("Exception Initializing Project Assignments", ex);
            }

            // Do file-based project check
            try
            {
                _log.Info("Checking on/setting up File-based Projects");

                if (_projManager != null)
                {
                    if (!_projManager.DoRescan("FileBased"))
                    {
                        _log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
                    }
                    _projManager.CheckProjectFileWatches();
                }

                if (RevitServerInfo.IsAnyRevitServerInstalled())
                {
                    _log.Info("Startup check of Revit Server Support File sizes.");
                    _supportingFilesCheckTimer_Elapsed(sender, e);
                }                    
            }
            catch (Exception ex)
            {
                _log.Error("Exception checking on/setting up File-based Projects", ex);
            }
            
            // Check if we should enqueue a bunch of rescans.
            try
            {
                _log.Info("Check pending project scans...");

                // Reset any pending scans before rechecking for scheduled rescans.
                _serverProcessService.ResetAllPending();
                RescanProject();
            }
            catch (Exception  ex)
            {
                _log.Error("Error checking pending project scans.", ex);
            }

            // Share environment metric on-startup:
            try
            {
                if (!_settings.GetBool("Share Metric Data", false))
                {
                    // When metric sharing is off, this return also skips the final "Done" log
                    // line, because sharing is the last step.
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

        private void _exceptionHandlerReset_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stop and Start in finally make the 67-second interval count from the end of each
            // run, and a failed reset cannot stop future resets.
            _exceptionHandlerReset.Stop();

            try
            {
                // During process shutdown the timer is still restarted by the finally block, but
                // the reset is skipped.
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                _log.Debug("Polling for local servers");

                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception ex)
            {
                _log.Error("Unable to reset exception count in ProjectScanManager: " + ex.Message);
            }
            finally
            {
                _exceptionHandlerReset.Start();
            }
        }

        /// <summary>
        /// Run once-a-day (at midnight)
        /// </summary>
        void _cleanupOnceADay_Elapsed(object sender, ElapsedEventArgs e)
        {
            _cleanupOnceADay.Stop();

            try
            {
                _log.Info("Checking and notifying if any projects are stale...(scheduled to run once a day)");
                notifyUnsyncedProjects();
            }            
            finally
            {
                _cleanupOnceADay.Start();
            }
        }

        void _analyticsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {            
            try
            {
                if (!_settings.GetBool("SendAnalytics", true))
                {
                    return;
                }

                _log.Info("Sending Anonymized Analytics Data...");

                // These are daily summaries of the API request counter.
                AnalyticsManager.Summarize(_bim360ApiMonitor?.RequestCounter);

                _log.Info("Sending Analytics: Completed");

                // Only consecutive failures are counted, because a success clears the count.
                _analyticsErrorCount = 0;
            }
            catch (Exception ex)
            {
                _analyticsErrorCount++;
                _log.Error("Error in sending analytics data", ex);

                // On the fourth consecutive failure the timer is stopped for the rest of the
                // process lifetime. Only a restart re-enables analytics.
                if (_analyticsErrorCount > 3)
                {
                    _log.Error("Disabling Analytics Publishing due to errors...");
                    _analyticsTimer.Stop();
                }
            }
            finally
            {
                // The request counter is reset after every tick, including when analytics is
                // switched off, so each summary covers about one day.
                _bim360ApiMonitor?.RequestCounter.Reset();
            }
        }

        /// <summary>
        /// Needs to be run one a day (at midnight)
        /// </summary>
        void _metricDataSharingTimer_Elapsed(object sender, ElapsedEventArgs e)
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
            catch (Exception ex)
            {
                _log.Error("Error in sending shared metric data", ex);
            }
        }

        #endregion

        #region Timer Methods (and Events)

        private void _bim360CheckSyncTimesTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped during the work and restarted in finally, so a slow sync check
            // never overlaps the next tick.
            _bim360CheckSyncTimesTimer.Stop();
            try
            {
                // BIM360 / A360 - Only if the API is turned on
                if (_bim360ApiMonitor != null)
                {
                    _log.Info("Checking BIM360 sync times in event");

                    // A rescan of bim360docs projects happens only when sync times actually
                    // changed and the monitor manager exists.
                    if (_bim360ApiMonitor.CheckSyncWebTimes() && _projManager != null)
                    {
                        // Found changes in BIM360 DX Central Sync Files - time time to re-check 
                        // for changes in the local central files
                        _log.Info("Found BIM360 changed sync times, update the Dalrafen models.");

                        _projManager.DoRescan("BIM360DOCS");
                    }
                }

                // A successful tick clears the shared exception count. Failures increase it, and
                // record the exception for the service's restart handling.
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception exc)
            {
                _exceptionCounter.IncrExceptionCount();
                _exceptionCounter.AddToExceptionList("Check BIM360 sync times scan.", exc);
            }
            finally
            {
                _bim360CheckSyncTimesTimer.Start();
            }
        }

        private void _bim360CheckWebHooksTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _bim360CheckWebHooksTimer.Stop();
            try
            {
                _log.Info("Check and add web hooks in event");

                if (_bim360ApiMonitor != null)
                {
                    _bim360ApiMonitor.CheckAndAddDataAndSyncWebHooks();
                }

                _exceptionCounter.ResetExceptionCount();

            }
            catch (Exception exc)
            {
                _exceptionCounter.IncrExceptionCount();
                _exceptionCounter.AddToExceptionList("Check and Add webhooks scan.", exc);
            }
            finally
            {
                _bim360CheckWebHooksTimer.Start();
            }
        }

        private void _dormantTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _dormantTimer.Stop();
            try
            {
                // It's guaranteeted to be enabled
                int days = _settings.GetInt("Dormant Project Scan Frequency", 30);

                DateTime dormantScanAt = DateTime.Now.AddDays(days);
                ScheduleTimeUtils.SetInterval(_dormantTimer, "Dormant Timer", (dormantScanAt - DateTime.Now).TotalMilliseconds);

                _log.Info($"Doing dormant project check...(Scheduled every {days} days)");
                DormantProjectsScheduledTasksCheck();
            }
            finally
            {
                _dormantTimer.Start();
            }
        }

        private void _genericSanityScanTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Info("System Sanity Checks Starting...");

                // We set everything initially to look for 12:30 tomorrow, so check if it's changed, and otherwise do our daily 
                // sanity checks.

                double newInterval = TimeSpan.FromHours(24).TotalMilliseconds;

                if (_genericSanityTimer == null)
                {
                    _log.Fatal("Sanity timer was not initialized properly in startup!");
                }
                else if (Math.Abs(_genericSanityTimer.Interval - newInterval) > 1)
                {
                    _log.Info("Resetting generic sanity check timer to new interval: " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromMilliseconds(newInterval)));
                    ScheduleTimeUtils.SetInterval(_genericSanityTimer, "Sanity Timer", newInterval);
                }

                // For now, just checking on Sundays...
                if ((int)DateTime.Now.DayOfWeek == (int)DayOfWeek.Sunday)
                {
                    _log.Info("Doing weekly cleanup of task that failed multiple times...");                    
                    RepeatedlyErroringScheduledTasksCheck();                    
                }

                // For now, just checking on the first of the month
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
            catch (Exception ex)
            {
                _log.Error("Exception during sanity timer check for changes", ex);
            }
        }

        private void _fileScanSanityTimer_Elapsed(object sender, ElapsedEventArgs e)
        {            
            try
            {
                _log.Info("File Project Sanity Scan Starting...");

                // Check if we are getting the right frequency, and if not, reset the timer (in set is at most 24 hrs)
                double newInterval = TimeSpan.FromHours(24).TotalMilliseconds;

                if (_fileProjectScanSanityTimer == null)
                {
                    _log.Fatal("File projects sanity timer was not initialized properly in startup!");
                }
                else if (Math.Abs(_fileProjectScanSanityTimer.Interval - newInterval) > 1)
                {
                    _log.Info("Resetting file project sanity timer to new interval: " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromMilliseconds(newInterval)));
                    ScheduleTimeUtils.SetInterval(_fileProjectScanSanityTimer, "File Projects Sanity Scan Timer", newInterval);
                }

                if (_projManager != null)
                {
                    _log.Info("Checking for project file watchers...");

                    // Watches are checked before the rescan, so files with a lost watch are picked
                    // up by the same pass.
                    _projManager.CheckProjectFileWatches();

                    // File Based - also check files that don't have a file watch 
                    _log.Info("Rescan file based project monitors...");

                    if (!_projManager.DoRescan("FileBased"))
                    {
                        _log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception during file scan sanity timer check for changes", ex);
            }            
        }

        private void _bim360_ApiTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _bim360ApiTimer.Stop();            

            try
            {
                if (_bim360ApiMonitor != null)
                {
                    _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.Scan);
                }

                _exceptionCounter.ResetExceptionCount();
            }
            catch (AccessTokenException atex)
            {
                // Easily occur when reloading the databases.  No stack trace needed
                _log.Info("Access Token Exception: " + atex.Message);
            }
            catch (Exception exc)
            {
                _exceptionCounter.IncrExceptionCount();
                _exceptionCounter.AddToExceptionList("BIM360 Api scan.", exc);
            }
            finally
            {
                _bim360ApiTimer.Start();
            }            
        }

        /// <summary>
        /// Check for large revit server support files that Dalrafen has cached.  Some users have mentioned their admins
        /// get confused with folders that grow quite large in 30+ day old files that they've never seen or are not necessarily
        /// aware of.
        /// </summary>
        private void _supportingFilesCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // In case someone disabled the setting since init, this will prevent it from working
                int days = _settings.GetInt("Large Support File Scan Frequency", 3);
                // The setting is read again on every tick, so disabling it after start stops the
                // work without stopping the timer.
                if (days < 1)
                {
                    return;                    
                }
                
                _log.Debug("Checking for large supporting files warning...");

                // Reset the Timer to scan at the configured frequency
                var dayMS = TimeSpan.FromDays(days).TotalMilliseconds;

                // This warn timer should be able to be set low for debug purposes, but it work datafully with the (1) correct interval.
                if (_supportingFilesCheckTimer != null && (_supportingFilesCheckTimer.Interval != dayMS))
                {
                    _log.Debug("Resetting the large support files warning interval");
                    ScheduleTimeUtils.SetInterval(_supportingFilesCheckTimer, "Supporting Files Check Timer", dayMS);
                }
                
                // This describes the behavior - checking all the files, and seeing what are about to get deleted.
                _revitServerProjectMonitor.ScanForLargeFilesInAllVersions();
            }
            catch(Exception ex)
            {
                _log.Error("Exception during checking of RS supporting file sizes...", ex);
            }
        }

        /// <summary>
        /// Notify administrators when Users/Groups are added/removed from projects.
        /// </summary>        
        void _usersAddedToProjectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _usersAddedToProjectTimer.Stop();

            try
            {
                // The timer keeps running even when notifications are off, so turning the setting
                // on takes effect at the next tick.
                if (!_settings.GetBool("Send New Project User Notification", false))
                {
                    return;
                }

                _log.Info("Checking for users/groups added to projects for notification.");

                _projectAssignments.UsersAddedToProject();
            }
            catch (Exception ex)
            {
                _log.Error("Error during Notification of Users Added to Project(s)", ex);
            }
            finally
            {
                _usersAddedToProjectTimer.Start();
            }
        }

        /// <summary>
        /// Check periodically for changes to the local Revit Files
        /// </summary>
        private void _crawlTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The lock serializes timer crawls with direct calls from Rescan.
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

                    //Reset exeption count upon successful process of timer event.
                    _exceptionCounter.ResetExceptionCount();
                }
                catch (Exception exc)
                {
                    _exceptionCounter.IncrExceptionCount();
                    _log.Error("Exception in CrawlFiles timed callback", exc);
                    _exceptionCounter.AddToExceptionList("Crawling Files", exc);
                }
            }
        }
        #endregion

        #region Rescan and Oauth refresh methods

        /// <summary>
        /// Rescan the Project that has pending task in ServerProcess Status table.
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

                var projSvc = new ProjectService(_connectionString);
                
                // Get the Projects that the HOST is requesting a rescan/crawl for.
                var serverProcesses = _serverProcessService.GetAllRescanActive();

                if (serverProcesses.Count > 0)
                {
                    _log.Info($"HOST requested: Rescan of {serverProcesses.Count} processes");
                }

                // Check for any BIM360 specific Scans
                var bim360Projects = _serverProcessService.GetAllByProjectType(BIM360Helper.AllBIM360Types());

                // The periodic BIM360 API timer is paused while the host-requested project crawl
                // runs, so the two crawls do not overlap. It is started again afterwards.
                if (bim360Projects.Count > 0)
                {
                    _bim360ApiTimer?.Stop();

                    // Make sure the api monitor is initialized    
                    if (initializeBIM360Sync())
                    {
                        _log.Info("Detected mapped BIM360 API project data to rescan");

                        if (_bim360ApiMonitor != null && _bim360ApiMonitor.HasA360ApiSetup())
                        {
                            _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.ProjectInput, bim360Projects);
                        }
                        else
                        {
                            _log.Warn("NO bim360 api monitor intialized!");
                        }
                    }

                    _bim360ApiTimer?.Start();
                }

                // Each requested process is moved from in progress to completed or error. A
                // failure on one project marks only that process as error and continues with the
                // next.
                foreach (var toScan in serverProcesses)
                {
                    // Get the project type....
                    var project = projSvc.Get(toScan.ProjectId.Value);

                    try
                    {
                        // Mark is as in progress
                        _serverProcessService.MarkInProgress(toScan);

                        _log.Info(String.Format("HOST rescan of Dalrafen project = {0} ({1})", project.Name, project.Id));

                        // Mark as complete or mark as error.   "rsXXXXX"
                        if (_projManager.SupportedProjectType(project.RevitServerVersion.ToLower()))
                        {
                            // The monitor's rescan returning false counts as a failure. The
                            // continue skips MarkCompleted, so the process stays in error.
                            if (!_projManager.DoRescan(ProjectMonitorManager.ScanType(project.RevitServerVersion.ToLower()), new List<int>() { project.Id }))
                            {
                                _serverProcessService.MarkInError(toScan);
                                continue;
                            }
                        }
                        else
                        {
                            // Server Versions we ship with (legacy, probably no projects use any versions but 1.0 or 2.0)
                            _log.Info("re-scan triggering a crawl thru Dalrafen Connect Revit Server project " + project.Name);
                            // Project types the monitor manager does not support fall back to a
                            // local Revit Server crawl, for the version parsed from
                            // RevitServerVersion.
                            _revitServerProjectMonitor.Crawl(RevitServerInfo.GetServerVersion(project.RevitServerVersion)); // If the import actually works, then rescan what we got    
                        }

                        // Mark as complete (this process happens when the crawl matches the ServerProcessId with the project and model and status = "pending")
                        _serverProcessService.MarkCompleted(toScan);
                    }
                    catch (Exception ex)
                    {
                        _serverProcessService.MarkInError(toScan);
                        _log.Error("An exception occurred when trying to do a forced re-scan of project " + toScan.ProjectId, ex);
                    }                    
                }                
            }
            catch (Exception ex)
            {
                _log.Error("An exception occurred when trying to do a forced re-scan", ex);
            }
        }

        /// <summary>
        /// Rescan the Project that has pending task in ServerProcess Status table.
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

                // A local crawl happens only when the crawl timer is running, which Start only
                // does when a Revit Server is installed.
                if (_crawlTimer.Enabled)
                {
                    _log.Info("HOST requested: re-scan triggering a crawl thru Revit Server projects");

                    // This calls the crawl handler directly with null event args. The handler
                    // takes the same lock as the timer tick, so a manual crawl and a timed crawl
                    // never run at the same time.
                    _crawlTimer_Elapsed(this, null); // If the import actually works, then rescan what we got                    
                }

                // BIM360 Forge
                if (initializeBIM360Sync())
                {
                    if (_bim360ApiMonitor != null && _bim360ApiMonitor.HasA360ApiSetup())
                    {
                        _log.Info("HOST requested: re-scan of Forge BIM360 Projects");

                        _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.FullScan);
                    }
                    else
                    {
                        _log.Warn("NO bim360 api monitor intialized!");
                    }
                }

                // File Based - also check files that don't have a file watch 
                if (_projManager != null)
                {
                    _log.Info("HOST requested: re-scan of BIM360, File-Based Projects");

                    _projManager.DoRescan();
                }

                // Pending markers are cleared after the full rescan, because every project has
                // just been scanned anyway.
                _serverProcessService.ResetAllPending();
            }
            catch (Exception ex)
            {
                _log.Error("An exception occurred when trying to do a forced re-scan", ex);
            }
        }

        /// <summary>
        /// Rescan the Connected BIM360 Projects and set them as Active/Inactive based on the A360AutoDalrafenSetting property.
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

                // BIM360 Forge
                if (initializeBIM360Sync())
                {
                    if (_bim360ApiMonitor != null && _bim360ApiMonitor.HasA360ApiSetup())
                    {
                        // The timed API crawl is paused around the project-list crawl so the two
                        // do not run together.
                        _bim360ApiTimer.Stop();
                        _log.Info("HOST requested: rescan of BIM360 API Project List");

                        _bim360ApiMonitor.SkyScraperApiCrawl(BIM360Helper.BIM360ScanType.ProjectsList);

                        _bim360ApiTimer.Start();
                    }
                    else
                    {
                        _log.Info("Unable to scan BIM360 projects.");
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("An exception occurred when trying to do a forced re-scan of available Projects and Hubs", ex);
            }
        }

        /// <summary>
        /// Trigger an oauth token refresh.  Used when the token expires or to renew the token in advance of its expiration.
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

                // BIM360 Forge                                
                if (!initializeBIM360Sync())
                {
                    return;
                }

                _log.Info($"HOST requested: refresh oAuth token for {_oAuthTokenDataAccess.Count} active tokens.");

                //Iterate thru all the tokens
                foreach (OAuthTokenDataAccess tk in _oAuthTokenDataAccess)
                {
                    ITokenResult result = tk.GetAuthToken();
                    if (!result.Token.Invalid)
                    {
                        _log.Info("Generating a new oAuth Token : " + tk.PrintableInfo);

                        // Only tokens reported as expiring are refreshed. Other valid tokens are
                        // left untouched, and invalid ones are only logged.
                        if (result.Token.IsExpired)
                        {
                            _log.Debug($"OAuth token {tk.PrintableInfo} is expiring soon.  Refresh...");

                            // We are regenerating a fresh token
                            tk.TotalRefreshFailures = 0;

                            ITokenResult resultTk = tk.RefreshAuthToken(result.Token);
                            var tkExpireDate = resultTk.Token.ExpireDate;
          
                            // If the primary token has been refreshed, let's update the monitor.  Only generate a new monitor if we have an expiration token change.
                            if (result.Token.ExpireDate != tkExpireDate)
                            {
                                // Update the password on the IMonitor and then RESTART MONITORING!
                                if (tk.IsPrimary)
                                {
                                    if (_bim360ApiMonitor == null)
                                    {
                                        _log.Error("No BIM360 API monitoring is set up!  Unable to generate a new oAuth");
                                    }
                                    else
                                    {
                                        _log.Info("Setting a new oAuth Token in monitor." + tk.PrintableInfo);

                                        _bim360ApiMonitor.RefreshPrimaryToken();
                                    }
                                }
                            }
                        }
                        else
                        {
                            _log.Debug($"OAuth token {tk.PrintableInfo} is not expiring soon.  Skipping refresh....");
                        }
        
                    }
                    else
                    {
                        _log.Info("Invalid token in database can not be refreshed : " + tk.PrintableInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"An exception occurred when trying to do a forced oAuth token regenerate.  Details: {ex.Message}");
            }
        }

        #endregion

        #region Private helper methods...
        
        private bool initializeBIM360Sync(bool onStartup = false)
        {
            _log.Info("Reinitialze the list of OAuths.");

            try
            {
                _oAuthTokenDataAccess = BIM360OAuthCollection.GetAllOAuths(_connectionString, _oAuthHttpAddress, _settings, onStartup);

                // An empty or missing token list is treated as an error. It is logged by the catch
                // below and the method returns false.
                if (_oAuthTokenDataAccess == null || _oAuthTokenDataAccess.Count == 0)
                {
                    throw new ApplicationException("NO bim360 tokens to initialize!");
                }                  

                // How do we know this worked out?  Default to safety and assume we didn't get an primary bossy token.
                if (BIM360OAuthCollection.GetPrimary(_oAuthTokenDataAccess) == null)
                {
                    return false;
                }

                return initBIM360ApiSyncMonitor();
            }
            catch (Exception ex)
            {
                _log.Error($"An exception occurred when trying to do initialize BIM360 Forge.  Details: {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Only do this ONLY after we've re-gotten an oAuth Token to get the API working again.
        /// </summary>
        /// <returns></returns>
        private bool initBIM360ApiSyncMonitor()
        {
            try
            {
                // Without the authorization server address the monitor cannot fetch tokens, so it
                // is not created.
                if (string.IsNullOrEmpty(_oAuthHttpAddress))
                {
                    _log.Info("No Dalrafen authorization http address!");
                    return false;
                }

                // The monitor is created once and then reused. Later calls only swap in the
                // reloaded tokens, which keeps its request counter and state.
                if (_bim360ApiMonitor == null)
                {
                    _log.Info("Initializing BIM360 API Crawl Manager");

                    _bim360ApiMonitor = new Telsavia.Tasks.ProjectMonitors.BIM360ApiCrawlManager(_connectionString, _enableVerboseLoggingOfRequestApis, _useDetailsForModelName, _useNameForFolderName, _oAuthTokenDataAccess, _bim360FullRescan, _bim360ProjectListCrawlTime, _scanIsolatedStorage, DefaultRevitVersionForAutocreateProjects);
                }
                else
                {
                    _log.Info("Setting Tokens in BIM360 API Crawl Manager");
                    _bim360ApiMonitor.ResetTokens(_oAuthTokenDataAccess);
                }

                var scSProjSvc = new Telsavia.Tasks.Services.SkyscraperProjectService(_connectionString);

                // try the connection again
                if (_bim360ApiMonitor == null || !scSProjSvc.TestAccess())
                {
                    _log.Error("BIM360 API connection failed.  Unable to monitor for changes.");

                    freeBIM360Timers();
                    return false;
                }

                // The timers start only when they do not already exist, so calling this repeatedly
                // does not create extra timers.
                startBIM360Timers();

                OAuthTokenDataAccess tk = BIM360OAuthCollection.GetPrimary(_oAuthTokenDataAccess);
                // Note: One potential cause for this is that Dalrafen is monitoring (or DB restored) for Hubs with the DalrafenBosses account, but
                // that token has exceeded the refresh limit.  CHUI-1259.
                if (tk != null && tk.Token.Invalid)
                {
                    throw new ApplicationException("Invalid token could not be refreshed! Manual refresh is needed.");
                }
            }
            catch (Exception initex)
            {
                _log.Warn($"Unable to initialize the bim360 monitor.  Details: {initex.Message}");
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The Postmonitor contains all the monitors that require initialization and a second urgent scan once everything is initialized.
        /// Note: file systems don't need to be preemt scanned, because they're literally as reliable as a local file system access.
        /// </summary>
        private void initializeProjectMonitors(double filecheckinterval)
        {
            // The monitor manager must exist before the crawl intervals can be set on its
            // monitors. Each monitor is optional, and a missing one is skipped.
            _projManager = new ProjectMonitorManager(_connectionString, _settings, _launchImmediate, _exceptionCounter, _notifications, false, EnableVerboseLoggingOfRequestApis, DisableFileSystemWatchers, DisableParallelProjectScan, ErrorOnInvalidProjectChanges);

            var skMonitor = _projManager.GetProjectMonitor("skyscraper");
            if (skMonitor != null)
            {
                // The skyscraper and bim360docs monitors share the same crawl interval.
                skMonitor.CrawlInterval = _skyScraperCrawlInterval;
            }

            var docMonitor = _projManager.GetProjectMonitor("bim360docs");
            if (docMonitor != null)
            {
                docMonitor.CrawlInterval = _skyScraperCrawlInterval;
            }

            var pwMonitor = _projManager.GetProjectMonitor("projectwise");
            if (pwMonitor != null)
            {
                pwMonitor.CrawlInterval = _projectWiseCrawlInterval;
            }

            var rsMonitor = _projManager.GetProjectMonitor("RemoteRevitServer");
            if (rsMonitor != null)
            {
                rsMonitor.CrawlInterval = _revitServerCrawlInterval;
            }

            var fbMonitor = _projManager.GetProjectMonitor("FileBased");
            if (fbMonitor != null)
            {
                // The file-based monitor gets the same checked interval as the file sanity timer,
                // converted back to minutes.
                fbMonitor.CrawlInterval = filecheckinterval;
            }
        }

        private void startBIM360Timers()
        {
            // Frequency of which to pull in new models and project information
            if (_bim360ApiTimer == null)
            {
                // Minutes are converted to milliseconds. For example, the 15-minute floor gives 15
                // * 60 * 1000 = 900,000 ms, and the 70-minute webhook check gives 4,200,000 ms.
                _bim360ApiTimer = new Timer(_skyScraperApiInterval * 60 * 1000);
                _bim360ApiTimer.Elapsed += _bim360_ApiTimer_Elapsed;
                _bim360ApiTimer.Start();
            }

            // Frequency of which to pull in new local file downloads from the Sync to Central logs
            if (_bim360CheckSyncTimesTimer == null)
            {
                _bim360CheckSyncTimesTimer = new Timer(_BIM360SyncChangesInterval * 60 * 1000);
                _bim360CheckSyncTimesTimer.Elapsed += _bim360CheckSyncTimesTimer_Elapsed;
                _bim360CheckSyncTimesTimer.Start();
            }

            if (_bim360CheckWebHooksTimer == null)
            {
                _bim360CheckWebHooksTimer = new Timer(_bim360WebHooksCheckInterval * 60 * 1000);
                _bim360CheckWebHooksTimer.Elapsed += _bim360CheckWebHooksTimer_Elapsed;
                _bim360CheckWebHooksTimer.Start();
            }
        }

        private void freeBIM360Timers()
        {
            if (_bim360ApiTimer != null)
            {
                _bim360ApiTimer.Stop();
                // The handler is detached before the reference is dropped, so a timer that was
                // already stopped cannot call back later. startBIM360Timers recreates the timer
                // only because the field is null.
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
        /// To manage the start footprint of the service, we'll remove BIM360 Projects and models 
        /// that no longer contain Dalrafen data.
        /// </summary>
        private void cleanupUnusedSkyscraperProjectsAndModels()
        {
            try
            {
                var scSProjSvc = new Telsavia.Tasks.Services.SkyscraperProjectService(_connectionString);

                _log.Info("cleaning up BIM360 Projects and Models unused in 30 days.");

                // If a Dalrafen API project is unused in Dalrafen 30 days, remove it from the database.
                scSProjSvc.CleanupSkyscraperProjectsUnusedInDays(dalrafenImportDays: 30);
                scSProjSvc.CleanupSkyscraperModelsUnused();
            }
            catch (Exception ex)
            {
                _log.Error("Error cleaning up BIM360 Projects and Models.", ex);
            }        
        }

        /// <summary>
        /// Celebrate, or cry about the stale projects.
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

                // Projects count as stale after LastScanNotificationStaleHours, which defaults to
                // 24.
                var leadManager = new ProjectSyncNotification(_connectionString, _settings, LastScanNotificationStaleHours, _notifications);

                leadManager.CheckProjectSyncAlerts();
            }
            catch (Exception ex)
            {
                // In a transaction, there is a deadlock that gets reported as an entityexception with the root cause as a sql exception
                var inner = ex.InnerException;
                _log.Error("Error notifying stale projects!", ex);
            }
        }

        public int DormantProjectsScheduledTasksCheck()
        {
            int dormantProjects = 0;

            try
            {
                // A project is dormant when it is active, has at least one Revit Server model, no
                // model was modified within the alert days (UTC, default 60), and at least one
                // scheduled task (RevitUserId 0) was created in the last 7 days (local time).
                double scheduleDormant = _settings.GetInt("Dormant Project Alert Days", 60);
                double scheduleTaskActive = 7;

                var dormantProjectsFound = new List<DormantProjectInfo>();

                using (var db = new TaskDataClassesDataContext(this._connectionString))
                {                    
                    foreach (var p in db.Projects)
                    {
                        if (!p.Active)
                        {
                            _log.Debug($"Project {p.Name} is not active. Skip dormat checks...");
                            continue;
                        }

                        _log.Debug($"Checking for Dormant Project: {p.Name}");

                        // Only do this if we have a revit server model monitored (1 or more).  We don't care about file monitored projects.
                        if (p.RevitServerModels.Count > 0)
                        {
                            // If there are no recently modified models in the dormant schedule days...
                            if ((from r in p.RevitServerModels where r.LastModified > DateTime.UtcNow.AddDays(-1.0 * scheduleDormant) select r).Count() == 0)
                            {
                                // Find the most recent model
                                var model = p.RevitServerModels.OrderByDescending<RevitServerModel, System.DateTime>(m => m.LastModified).First();

                                // See if there have been recent active tasks (basically the service is running) on the project but nothing on the 
                                // model (nothing is happening to the model)
                                var since = DateTime.Now.AddDays(-1.0 * scheduleTaskActive);
                                var taskCount = db.Tasks.Count(t => t.ProjectId == p.Id && t.RevitUserId == 0 && t.DateCreated > since);
                                
                                if (taskCount > 0)
                                {
                                    _log.Info($"Dormant Project Alert: Project: {p.Name} has had no model activity since: {model.LastModified} but has had {taskCount} scheduled tasks run since {since}");
                                    _log.Info("  => Sending Notification.");

                                    dormantProjects ++;

                                    var dormantProject = new DormantProjectInfo(p, model.LastModified, since, taskCount);

                                    dormantProjectsFound.Add(dormantProject);

                                    // One notification is sent per dormant project, and a single
                                    // summary listing all of them is sent after the loop.
                                    _notifications.SendDormantNotification(dormantProject);
                                }
                            }
                            else
                            {
                                _log.Debug($"Project {p.Name} is not dormant...");
                            }
                        }
                        else
                        {
                            _log.Debug($"Project {p.Name} is not dormant...");
                        }
                    }

                    if (dormantProjectsFound.Count > 0)
                    {
                        _notifications.SendDormantNotification(dormantProjectsFound, (int)Math.Round(scheduleDormant));
                    }
                }                
            }
            catch (Exception ex)
            {
                _log.Error("Error during Dormant Projects Scheduled Task Check.", ex);
            }

            // The method returns the number of dormant projects found. The count stays at what was
            // reached if an exception interrupts the scan.
            return dormantProjects;
        }

        public void RepeatedlyErroringScheduledTasksCheck()
        {
            try
            {
                var taskCleanup = _settings.Get("Erroring Task Cleanup Alert", "Warning");
                
                // Do nothing.
                if (taskCleanup.ToLower() == "none")
                {                    
                    return;
                }

                // These values come from the public properties, default 60 days and 3 straight
                // errors, so a caller can tune them before the Sunday run.
                var lookback = RepeatedErrorLookback;
                var maxAllowedFailures = RepeatedErrorCount;

                var start = DateTime.Now;

                var lookbackTo = DateTime.Now.AddDays(-1 * lookback);
                
                using (var db = new TaskDataClassesDataContext(this._connectionString))
                {
                    _log.Info($"RecentErrorReview: Starting, looking back to {lookbackTo} for tasks with {maxAllowedFailures} straight errors.");
                    
                    // we only want to look at schedule tasks (not user-initiated)... and project based (not web site schedules)
                    var allTasks = db.Tasks.Where(t => t.RevitUserId <= 0 && t.ProjectId > 0 && t.DateCreated > lookbackTo).OrderByDescending(t => t.Id);
                    _log.Info($"RecentErrorReview: Considering {allTasks.Count()} tasks");
                    var taskDic = new Dictionary<string, int>();

                    // Only save the ones for reporting.  saves time on the gets
                    var taskSchedules = new Dictionary<int, RecentlyErroringTask>();
                    
                    // Tasks arrive newest first (descending Id), so for each definition@target key
                    // the count covers only the run of errors since its latest success. For
                    // example, with the newest-first sequence Error, Error, Completed, Error and a
                    // limit of 3, the count reaches 2, the Completed sets it to -1, and the older
                    // Error is ignored. That target is never flagged.
                    foreach (var task in allTasks) 
                    {
                        // The key joins DefinitionId and Target with '@'. The later parse reads
                        // only the part before the first '@' back as the definition id, so the
                        // definition id must stay first in this format.
                        string key = String.Format("{0}@{1}", task.DefinitionId, task.Target);
                        if (!taskDic.ContainsKey(key))
                        {
                            taskDic[key] = 0;
                        }

                        // -1 is the marker for "a newer success was seen". Everything older for
                        // this key is history that no longer matters, so it is skipped without
                        // touching the schedule table.
                        if (taskDic[key] == -1) // Ignore success cases;
                            continue;

                        // Once a key has reached the limit, older tasks are skipped. This keeps
                        // each failing target from being added to FailedTargets or counted more
                        // than once.
                        if (taskDic[key] >= maxAllowedFailures)   // Ignore those that have already reached the max failures
                            continue;

                        if (task.Status == "Error")
                        {
                            // Is the task schedule still enabled?  If not, ignore the error - we've already noticed/reported on it, so move on...            
                            var schedule = db.TaskSchedules.FirstOrDefault(s => s.Id == task.DefinitionId);
                            // Errors from a disabled schedule do not count toward the limit, so a
                            // schedule disabled in an earlier run is not reported again.
                            if (schedule != null && schedule.Enabled == false)
                            {
                                _log.Info($"Task schedule {schedule.Name} is disabled, but still has recent errors.  Ignoring.");
                                continue;
                            }

                            // Increment the count of bad tasks per schedule definition id and target.
                            taskDic[key] += 1;
                            
                            // If we've hit our broken limit, then 
                            if (taskDic[key] >= maxAllowedFailures)
                            {
                                if (!taskSchedules.ContainsKey(task.DefinitionId))
                                {
                                    // The entry is created on the first target that reaches the
                                    // limit. The schedule name is filled in only when the schedule
                                    // row exists, and later checks use that name to decide whether
                                    // the schedule still exists.
                                    taskSchedules[task.DefinitionId] = new RecentlyErroringTask() { DefinitionId = task.DefinitionId, ProjectId = task.ProjectId.Value };
                                    if (schedule != null)
                                    {
                                        taskSchedules[task.DefinitionId].DefinitionName = schedule.Name;
                                    }
                                }

                                taskSchedules[task.DefinitionId].TargetCount++;
                                taskSchedules[task.DefinitionId].FailedTargets.Add(task.Target);
                                taskSchedules[task.DefinitionId].FailedTargetCount++;
                            }
                        }

                        // Mark any targets with successful tasks as no need to review any further.
                        // Since we've already logged an error, we'd have already logged that error in the past.
                        // If it was still erroring, we would have flagged it, based on the following check
                        // Discovered in testing this loop on the server with 100M tasks.  Wow, does it work fast,
                        // because it clears out >300,000 scheduled tasks with very targeted clearing of past history.
                        if (task.Status == "Completed")
                        {
                            taskDic[key] = -1;
                        }
                    }

                    _log.Debug($"RecentErrorReview: Considering {taskDic.Count} unique Task Definitions/Targets and {taskSchedules.Count} failures.");

                    int defIdFromTaskDicKey = 0;
                    foreach (KeyValuePair<string, int> t in taskDic)
                    {
                        // This recovers the definition id from the text before the first '@'. A
                        // Target that itself contains '@' still parses correctly, because only the
                        // first separator is used.
                        defIdFromTaskDicKey = Int32.Parse(t.Key.Substring(0, t.Key.IndexOf('@')));

                        // This only adds to definitions already flagged as failing, and only for
                        // targets whose newest relevant task succeeded. As a result TargetCount
                        // becomes failed targets plus recovered targets. Keys still below the
                        // limit without a success are not counted.
                        if (taskSchedules.ContainsKey(defIdFromTaskDicKey) && t.Value < 0)
                        {
                            // Error, but not no further action
                            taskSchedules[defIdFromTaskDicKey].TargetCount++;
                        }
                    }

                    foreach (var project in taskSchedules.Values.GroupBy(f => f.ProjectId))
                    {
                        // Each project group has its own try block, so one failing project does
                        // not stop notifications for the others.
                        try
                        {
                            var clarProject = db.Projects.FirstOrDefault(pr => pr.Id == project.Key);

                            if (clarProject == null)
                            {
                                _log.Error("RecentlyErroredTasks: Project did not exist? " + project.Key);
                                continue;
                            }

                            // Check that that task still exists...
                            if (project.Any(s => !String.IsNullOrEmpty(s.DefinitionName)))
                            {

                                // Save the settings
                                if (taskCleanup == "Disable")
                                {
                                    _log.Info("RecentlyErroredTasks: Disabling " + project.Count() + " recently erroring tasks in project " + clarProject.Name);

                                    bool changes = false;
                                    foreach (var schedule in project)
                                    {
                                        if (!String.IsNullOrEmpty(schedule.DefinitionName))
                                        {
                                            var sched = db.TaskSchedules.FirstOrDefault(s => s.Id == schedule.DefinitionId);
                                            // This skips schedules that are already disabled, so
                                            // their Notes line is not appended a second time.
                                            if (sched != null && sched.Enabled)
                                            {
                                                sched.Enabled = false;
                                                sched.Notes += Environment.NewLine + "NOTE: Disabled by Dalrafen Monitoring Service / Repeatedly Erroring Tasks Monitor on " + DateTime.Now.ToString();
                                                changes = true;
                                            }
                                        }
                                    }
                                    // SubmitChanges is called only when at least one schedule was
                                    // changed, which avoids a database round trip for an unchanged
                                    // group.
                                    if (changes)
                                    {
                                        db.SubmitChanges();
                                    }
                                }

                                _log.Info("RecentlyErroredTasks: Sending notification about " + project.Count() + " recently erroring tasks in project " + clarProject.Name);
                                _notifications.SendRecentErrorsNotification(project.ToList(), clarProject, (String.Equals(taskCleanup, "Disable") ? "- the tasks have been DISABLED." : ""));
                            }
                            else
                            {
                                _log.Error("RecentlyErroredTasks: Failing Task Schedules no longer exist?");
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Error($"Error sending/updating Recently Errored Task monitor", ex);
                        }
                    }

                    _log.Info("RecentlyErrored Task Review completed. Elapsed Time: " + (DateTime.Now - start).TotalSeconds + " sec");
                }
            }
            catch (Exception ex)
            {
                _log.Error("RepeatedlyErroringScheduledTaskCheck: Unexpected error: " + ex, ex);
            }
        }
        #endregion

        #region Private Variables...

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Timer _crawlTimer;                 
        private Timer _bim360ApiTimer;
        private Timer _bim360CheckWebHooksTimer;
        private Timer _startupActionsTimer;
        private Timer _exceptionHandlerReset;
        private Timer _cleanupOnceADay;
        private Timer _fileProjectScanSanityTimer;
        private Timer _analyticsTimer;
        private Timer _usersAddedToProjectTimer;      
        private Timer _fileProjectSanityTimer;
        private Timer _genericSanityTimer;
        private Timer _supportingFilesCheckTimer;
        private Timer _dormantTimer;

        private Timer _bim360CheckSyncTimesTimer;
        private Timer _metricDataSharingTimer;
        
        private int _analyticsErrorCount = 0;
        
        private Notifications _notifications;
        private ServerProcessService _serverProcessService;

        private ProjectMonitorManager _projManager;
        private Telsavia.Tasks.ProjectMonitors.BIM360ApiCrawlManager _bim360ApiMonitor;        
        private readonly ImmediateTasks _launchImmediate;
        private ProjectAssignments _projectAssignments;
        private Telsavia.Tasks.ProjectMonitors.RSProjectMonitor _revitServerProjectMonitor;

        private List<OAuthTokenDataAccess> _oAuthTokenDataAccess;
        private Telsavia.Tasks.DataAccess.Settings _settings;
        private readonly string _connectionString;

        #endregion
    }
}
