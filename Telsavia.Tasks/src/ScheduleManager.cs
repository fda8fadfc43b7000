using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Linq;
using log4net;
using System.ServiceModel;
using System.Diagnostics.Contracts;
using Newtonsoft.Json.Linq;
using Telsavia.Tasks.HostApi;
using Telsavia.Tasks.DataAccess;
using Dalrafen.Tasks.Helpers;
using Telsavia.Tasks.DataServices;
using Dalrafen.OAuth;
using Telsavia.Tasks.IntegrationEvents;

namespace Telsavia.Tasks
{
    public class ScheduleManager
    {
        #region Static Members
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static ScheduleManager Instance { get; private set; }
        #endregion

        #region  Private Member Variables

        private string _server;
        private string _dbConnectionString;
        private string _oAuthHttpAddress;   
        private string _dalrafenUser;
        private string _dalrafenPassword;

        private Timer _scheduleTimer;
        private Timer _connectionTimer;
        private Timer _taskMonitorTimer;
        private Timer _healthTimer;
        private Timer _changeRequestTimer;
        private Timer _taskTimeSummaryTimer;
        private Timer _eventsSetupTimer;
        private Timer _metricSummarySPTimer;
        private Timer _rebuildReportIndexSPTimer;
        private Timer _startupActionsTimer;
        private Timer _autoTagCreateTimer;
        private Timer _cleanupOnceAWeek;
        private Timer _cleanupOnceADay;
        private Timer _mainServerSyncTimer;
        private Timer _selvaTiaBackupTimer;
        private Timer _spaceProgrammingSnapshotTimer;
        private Timer _ssaKeyRotationTimer;

        private Telsavia.Tasks.IntegrationEvents.TriggerManager _triggerManager;
        private TaskManager _taskManager;
        private ConnectedMachineManager _connectionManager;
        private TaskMonitoring _taskMonitoring;
        private Cleanup _cleanup;

        private Notifications _notifications;

        private Telsavia.Tasks.DataAccess.Settings _settings;
        private Telsavia.Tasks.DataAccess.FindModelsDataAccess _findModelsDataAccess;

        private double _alertInterval = 30;
        private double _alertNotifyInterval = 30;
        private double _taskTimeSummaryTimerInterval = 23.2; // Don't change this field via dependency injection or anythinig.  Keep them all in sync in the UI somehow.
        private double _changeRequestInterval = 15;
        private int _oldTaskServerLimit = 30; // how old con we keep a row in the TaskServer table
        private int _indexRebuildTimeout = 600;    // default to 10 min. differentiate this query time from the rest of the db
        private DateTime _lastPopulatedScheduledTaskQuery = DateTime.Now;
        private DateTime _lastChangeRequestReview = DateTime.Now;
        private int _ssaKeyRotationDayOfMonth = 1; // default to the first day of the month.

        private ServerUrl _serverUrl;
        private const string KEYSTORE = "<KEYSTORE_KEY_PLACEHOLDER>";  // for dalrafen security
        private ExceptionCounts _exceptionCounter = new ExceptionCounts();
        private double _minutesOfTaskSchedulesToCheck = 30;

        private Dictionary<int, DateTime> _scheduledTasksInSession = new Dictionary<int, DateTime>();
        private static bool isIndexBuildRunning = false;

        public AlertMgr AlertMgr { get; private set; }

        private static string KEYTRANSMIT = "<KEYTRANSMIT_KEY_PLACEHOLDER>"; // used to encrypt pwd for transmission in soap messages.  same key used on client
        #endregion

        #region Simple Getter/Setter
        
        public int IndexRebuildTimeout { get => _indexRebuildTimeout; set => _indexRebuildTimeout = value; }
        public double AlertInterval { get => _alertInterval; set => _alertInterval = value; }
        public double AlertNotifyInterval { get => _alertNotifyInterval; set => _alertNotifyInterval = value; }
        public int SSAKeyRotationDayOfMonth { get => _ssaKeyRotationDayOfMonth; set => _ssaKeyRotationDayOfMonth=value; }
        public string IntegrationServiceTransportType { get; set; }
        public string IntegrationServiceWebProxy { get; set; }
        public double ChangeRequestInterval { get => _changeRequestInterval; set => _changeRequestInterval = value; }
        public int OldTaskServerCleanup { get => _oldTaskServerLimit; set => _oldTaskServerLimit = value; }
        public double TimeSummaryTimerInterval { get => _taskTimeSummaryTimerInterval; 
            set 
            {
                // Exactly 24 is replaced with 23.2. Any other value, including zero or negative,
                // is stored as given and used by the handler as a number of hours.
                if (value == 24) 
                {
                    _log.Info("Temporarily override default TimeSummaryTimerInterval");
                    _taskTimeSummaryTimerInterval = 23.2;
                    return;
                }
                _taskTimeSummaryTimerInterval = value; 
            } 
        }

        public string BaseUrl
        {
            get { return (_serverUrl == null) ? "http://" + Environment.MachineName : _serverUrl.ServerBaseURL; }
        }

        #endregion

        #region Public Methods

        public ScheduleManager(string server, string connStr, string oAuthHttpAddress)
        {
            // Init runs before _oAuthHttpAddress is assigned, so code reached from Init sees it as
            // null.
            Init(server, connStr);
            _oAuthHttpAddress = oAuthHttpAddress;
        }
           
        public ScheduleManager(string server, string connStr)
        {
            Init(server, connStr);
        }

        private void Init(string server, string connStr)
        {
            // Instance is set to the most recently constructed ScheduleManager, before anything
            // else in Init runs.
            Instance = this;
            _log.Info("*******************************************************************");
            _log.Info("Initializing ScheduleManager. Server=" + server);
            _log.Info("*******************************************************************");
            _server = server;

            var currentWindowsIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var userName = currentWindowsIdentity.Name;
            _log.Info("Service UserId: " + userName);

            buildContext(connStr);

            _serverUrl = new ServerUrl(_settings); // what will happen to this if the settings change during the process?
        }

        public void Start()
        {
            _log.Debug("Starting Schedule Task Timers...");

            // checkScheduledTasks
            _scheduleTimer = new Timer(27 * 1000);     // we're checking scheduled tasks every 27s regardless of how the timer was configured.
            // 27 * 1000 = 27,000 ms. The handlers stop their own timer and start it again when
            // done, so the next firing is measured from the end of the previous run.
            _scheduleTimer.Elapsed += onTimerElapsed;
            _scheduleTimer.Start();

            // init connection manager to handles VPN timing events
            _connectionTimer = new Timer(67*1000);     // Better be less than the httpd.error timeout of 70s
            _connectionTimer.Elapsed += _connectionTimer_Elapsed;
            // With no server installed, _connectionTimer is created but never started, so Poll
            // never runs from this timer.
            if (RevitServerInfo.IsAnyRevitServerInstalled() ) 
            {
                _connectionTimer.Start();
            }
            else
            {
                _log.Info("NOTE: No Revit Servers installed, so no VPN connection polling will be done...");
            }


            // init notifications -- initialize even if disabled so that other email sending on the server can be plugged into it.
            _notifications = new Notifications(_dbConnectionString, _settings,
                _settings.Get("Smtp From Email", "dalrafen@contoso.example"),
                _settings.Get("Email Template Folder", @"C:\inetpub\wwwroot\CentralAdministrator\EmailTemplates\"));
            // _cleanup takes _notifications, so notifications must be built first.
            _cleanup = new Cleanup(_dbConnectionString, _settings, _notifications);

            // init task monitor
            _taskMonitoring = new TaskMonitoring(_dbConnectionString, _settings, _taskManager);
            _taskMonitorTimer = new Timer( ScheduleTimeUtils.MinToMS(15.5));     // Default that will assure a check of the Monitored Tasks.  Sorta makes it asynchronous from the scheduled task or connections. No need to Hurry this.
            _taskMonitorTimer.Elapsed += _taskMonitorTimer_Elapsed;
            _taskMonitorTimer.Start();

            // check to see if it is time to send a metric summary
            // init the timer and do the evaluation regardless of whether metrics are enabled or not 
            int metricSummaryTime;
            string metSumTime = _settings.Get("Metric Summary Time", "6");
            metricSummaryTime = 6;   // default
            // Int32.TryParse sets the out value to 0 on failure, which is why 6 is assigned again.
            // There is no 0-23 range check. An hour outside that range makes the DateTime
            // constructor throw, the catch below logs it, and the metric timer stays null.
            if (!Int32.TryParse(metSumTime, out metricSummaryTime))
            {
                _log.Warn("Unable to find valid metric summary time.  Please make sure it is a hour (0-23).  Using default: 6 am");
                metricSummaryTime = 6;
            }
            try // because it has failed in the past.
            {
                var st = DateTime.Today;
                double interval = ScheduleTimeUtils.GetMilliSecsToNextDateTime(new DateTime(st.Year, st.Month, st.Day, metricSummaryTime, 0, 0), "metric summary");
                // System.Timers.Timer throws ArgumentException for an interval of zero or less,
                // which also ends in the catch.
                _metricSummarySPTimer = new Timer(interval);
                _metricSummarySPTimer.Elapsed += _metricSummarySPTimer_Elapsed;
                _metricSummarySPTimer.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Unable to setup Metric Summary Procedure timer!", ex);
            }

            // init the Space Programming Snapshots
            try // because it has failed in the past.
            {
                var now = DateTime.Today;
                double interval = ScheduleTimeUtils.GetMilliSecsToNextDateTime(new DateTime(now.Year, now.Month, now.Day, 21, 0, 0), "space programming snapshot");
                _log.Info("Start snapshot timer in: " + Math.Round(interval, 2, MidpointRounding.AwayFromZero) + " ms.");
                _spaceProgrammingSnapshotTimer = new Timer(interval);   // test only first and then 24 hours after that.
                _spaceProgrammingSnapshotTimer.Elapsed += _spaceProgrammingSnapshot_Elapsed;
                _spaceProgrammingSnapshotTimer.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Unable to setup Space Planning Snapshot timer!", ex);
            }

            try
            {
                _log.Info("Cleaning up old tasks on startup...");
                // Task.Run returns at once. An exception thrown inside the cleanup is not caught
                // by this try, which only covers queuing the work.
                System.Threading.Tasks.Task.Run(() => _cleanup.CleanupDatabaseFinishedTaskInformation());
            }
            catch (Exception ex)
            {
                _log.Error("Error validating index projects on startup.", ex);
            }

            // init the cleanup once a week timer
            _cleanupOnceAWeek = new Timer(((1000 * 60) * 60 * 24) * 7);    // one week in ms
            // 1000 * 60 * 60 * 24 * 7 = 604,800,000 ms, well within int range. In this int
            // arithmetic, a period above 24 days would overflow 2,147,483,647.
            _cleanupOnceAWeek.Elapsed += _cleanupOnceAWeek_Elapsed;
            _cleanupOnceAWeek.Start();

            // init the cleanup once a Day timer
            _cleanupOnceADay = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _cleanupOnceADay.Elapsed += _cleanupOnceADay_Elapsed;
            _cleanupOnceADay.Start();

            // Polls the database for new Open Model Change Requests
            _changeRequestTimer = new Timer(ScheduleTimeUtils.MinToMS(_changeRequestInterval));
            _changeRequestTimer.Elapsed += _changeRequestTimer_Elapsed;
            _changeRequestTimer.Start();

            // collect the task time summaries
            _taskTimeSummaryTimer = new Timer(ScheduleTimeUtils.HourToMS(0.1));  // Start this up sooner after startup.
            // The first run comes soon after start-up. The handler then raises the interval to
            // _taskTimeSummaryTimerInterval hours.
            _taskTimeSummaryTimer.Elapsed += _taskTimeSummaryTimer_Elapsed;
            _taskTimeSummaryTimer.Start();

            // Rebuild the report index - once a day
            _rebuildReportIndexSPTimer = new System.Timers.Timer(ScheduleTimeUtils.OnceADayInMS);
            _rebuildReportIndexSPTimer.Elapsed += _rebuildReportIndexSPTimer_Elapsed;
            _rebuildReportIndexSPTimer.Start();

            // init the automatic revit backups
            SelvaTiaBackupManager.Initialize(_dbConnectionString);
            _selvaTiaBackupTimer = new System.Timers.Timer(ScheduleTimeUtils.OnceADayInMS);
            _selvaTiaBackupTimer.Elapsed += _selvaTiaBackupTimer_Elapsed;
            _selvaTiaBackupTimer.Start();

            // init the triggers manager to handle Integration Event triggers (Accounts gets changes to hub)
            _eventsSetupTimer = new System.Timers.Timer(ScheduleTimeUtils.HourToMS(3));
            _eventsSetupTimer.Elapsed += _eventsSetupTimer_Elapsed;
            _eventsSetupTimer.Start();

            // init the ssa key rotation timer
            _ssaKeyRotationTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);    
            _ssaKeyRotationTimer.Elapsed += _ssaKeyRotationTimer_Elapsed;
            _ssaKeyRotationTimer.Start();

            // init the health status timer
            if (_alertInterval > 0)
            {
                // With the default of 30 minutes: 30 * 60 * 1000 + 20000 = 1,820,000 ms, which is
                // 30 minutes 20 seconds. An interval of 0 or less leaves _healthTimer null and
                // turns off health polling.
                _healthTimer = new Timer(_alertInterval * 60 * 1000  + 20000);  // + extra time for getting in line, behind _connectionManager which triggers the event or requestLocalHealth from server.
                _healthTimer.Elapsed += _healthTimer_Elapsed;
                _healthTimer.Start();
            }
            else
            {
                _log.Info("Health Timer disabled by configuration");
            }

            // Add and remove auto tags
            _autoTagCreateTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _autoTagCreateTimer.Elapsed += _autoTagCreateTimer_Elapsed;
            _autoTagCreateTimer.Start();

            // Main Server project synchronization
            _mainServerSyncTimer = new Timer(ScheduleTimeUtils.TwiceADayInMS);      // do it twice a day 
            _mainServerSyncTimer.Elapsed += _mainServerSynchTimer_Elapsed;
            _mainServerSyncTimer.Start();
            
            //Run this immediately after startup so that we don't look like we are unavailble on PowerBi while the Timers are initializing!
            _startupActionsTimer = new System.Timers.Timer(15 * 1000); //15 seconds
            // This timer fires once. The handler stops it and never starts it again.
            _startupActionsTimer.Elapsed += _startupActionsTimer_Elapsed;
            _startupActionsTimer.Start();

            _log.Debug("Starting Schedule Task Timers...Done");
        }
        #endregion

        #region Timed Callbacks

        private void _ssaKeyRotationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _ssaKeyRotationTimer.Stop();
                // This check runs on every daily firing, but work happens only on the configured
                // day of the month. A day the month lacks, such as 31 in a 30-day month, means no
                // rotation that month. The return still goes through finally, which restarts the
                // timer.
                if (_ssaKeyRotationDayOfMonth != DateTime.Now.Day) return;
                _log.Info("Beginning ADSKSSA Key Rotation");
                var allOAuths = BIM360OAuthCollection.GetAllOAuths(_dbConnectionString, _oAuthHttpAddress, _settings, false);
                var retries = 3;
                var retryDelay = TimeSpan.FromSeconds(4);
                // The try wraps the whole loop. An exception that gets past the retries for one
                // OAuth ends the run for all the remaining ones until the next matching day.
                foreach (var oAuth in allOAuths)
                {
                    var auth = oAuth.GetAuthToken();
                    // Only SSA tokens are touched. An invalid SSA token is logged and left as it
                    // is.
                    if (auth.Token != null && auth.Token.IsSSA)
                    {
                        if (auth.Token.Invalid)
                        {
                            _log.Info("ROTATE SSA KEY request: Invalid token in database : " + oAuth.PrintableInfo + " (200)");
                        }
                        else
                        {
                            _log.Info("ROTATE SSA KEY request: Rotating the keys : " + oAuth.PrintableInfo + " (200)");
                            IToken keyToken=null;
                            // RetryOnException is given 3 retries, a 4 second delay and
                            // BadRequestException as the type to retry on. The refresh below uses
                            // keyToken from this rotation, so it must run after it.
                            Dalrafen.SkyScraperApiProxy.RetryHelper.RetryOnException(retries,retryDelay,() => {keyToken = oAuth.RotateSsaKeys(auth.Token,  _oAuthHttpAddress,oAuth); }, new List<Type> { typeof(BadRequestException)});
                            _log.Info("ROTATE SSA KEY complete: Refreshing the token");
                            Dalrafen.SkyScraperApiProxy.RetryHelper.RetryOnException(retries,retryDelay,() => {oAuth.GenerateToken(keyToken, _oAuthHttpAddress,oAuth); }, new List<Type> { typeof(BadRequestException)});
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Warn("Error rotating SSA Keys: " + exc.Message);
            }
            finally
            {
                _ssaKeyRotationTimer.Start();      // Restart the clock
            }
        }

        private void _spaceProgrammingSnapshot_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped before the work and restarted in finally. Runs never overlap,
            // and the next one is timed from the end of this one.
            _spaceProgrammingSnapshotTimer.Stop();

            try // because swallowing exceptions
            {
                // Collect Space Planning Snapshot
                var projSettings = new Telsavia.Tasks.DataServices.ProjectSettingsService(_dbConnectionString);
                var spaceProgrammingInstalled = projSettings.ProjectPluginExists("Space Programming", "Space Planning");
                if (!spaceProgrammingInstalled)
                {
                    _log.Info("Space programming is not a valid installed plugin. Monitoring for snapshots will no longer continue.");
                    // The return still goes through finally, so the timer restarts and the plugin
                    // check repeats at the next firing.
                    return;
                }

                // Compare Timer interval to that of SpaceProgrammingSnapshot
                var currentInterval = TimeSpan.FromHours(24).TotalMilliseconds;
                if (Math.Abs(_spaceProgrammingSnapshotTimer.Interval - currentInterval) > 1)
                {
                    // timers have a problem with variance.  If it is set at 24 hours and it has gone past 24 hours and 1 millisecond, reset it.
                    _log.Debug("Resetting space programming snapshot timer to new interval: " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromHours(24)));
                    ScheduleTimeUtils.SetInterval(_spaceProgrammingSnapshotTimer, "Space Programming Snapshot Timer", currentInterval);
                }

                SpaceProgramming spaceProgrammmingSnapshot = new SpaceProgramming(_dbConnectionString, new HostApiSettings(_settings));
                spaceProgrammmingSnapshot.Send();
            }
            catch (Exception ex)
            {
                _log.Warn("Error sending space Programming snapshot: " + ex.Message + "!");
            }
            finally
            {
                _spaceProgrammingSnapshotTimer.Start();      // Restart the clock
            }
        }

        private void _mainServerSynchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _mainServerSyncTimer.Stop();
                MainServerSynchController sync = new MainServerSynchController(_dbConnectionString);
                sync.Synchronize();
            }
            catch (Exception ex)
            {
                _log.Error("Error in main server project synch callback", ex);
            }
            finally
            {
                _mainServerSyncTimer.Start();  // whatever happens restart this timer.
            }
        }

        private void _taskMonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _taskMonitorTimer.Stop();
            try
            {
                if (_taskMonitoring != null)
                {
                    _log.Info("Checking tasks that are stalled in monitor");
                    _taskMonitoring.Monitor();          // would be inefficient to try to figure out how much time is being taken by each model and wouldn't it be better to just evaluate the monitor set?
                }
            }
            finally
            {
                _taskMonitorTimer.Start();
            }
        }

        private void _cleanupOnceADay_Elapsed(object sender, ElapsedEventArgs e)
        {
            _cleanupOnceADay.Stop();
            try
            {
                _cleanup.CleanupUnusedModels(_server);
                _cleanup.AutoDeactivateInactiveProjects();   
            }
            finally
            {
                _cleanupOnceADay.Start();
            }
        }
        private void _rebuildReportIndexSPTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _rebuildReportIndexSPTimer.Stop();
            RebuildReportIndex();            // should the index be rebuilt when it is taking a long time to update the other data this is collecting
            _rebuildReportIndexSPTimer.Start();
        }

        private void _selvaTiaBackupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Info("Contoso Revit Backup timer event...");
                // _dalrafenUser is null until SetDalrafenAdminInfo is called.
                SelvaTiaBackupManager.RunSelvaTiaBackup(_dalrafenUser);
                _log.Info("Contoso Revit Backup timer event Completed");
            }
            catch (Exception ex)
            {
                _log.Error("Error running contoso revit backup", ex);
            }
        }

        /// <summary>
        /// Update Task Summary Table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _taskTimeSummaryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _taskTimeSummaryTimer.Stop();
            updateTaskTimeSummary();
            // This only ever raises the interval. A configured value lower than the current
            // interval leaves the current one in place.
            if (_taskTimeSummaryTimer.Interval < ScheduleTimeUtils.HourToMS(_taskTimeSummaryTimerInterval))
            {
                _log.Info("Resetting TaskTimeSummary Timer to once-per-day");
                ScheduleTimeUtils.SetInterval(_taskTimeSummaryTimer, "Task Time Summary Timer", ScheduleTimeUtils.HourToMS(_taskTimeSummaryTimerInterval));
            }
            _taskTimeSummaryTimer.Start();
        }

        private void _cleanupOnceAWeek_Elapsed(object sender, ElapsedEventArgs e)
        {
            _cleanupOnceAWeek.Stop();
            try
            {
                _cleanup.CleanupDatabaseFinishedTaskInformation();
                CleanDalrafenChunkFolder();
            }
            finally
            {
                _cleanupOnceAWeek.Start();
            }
        }

        private void _autoTagCreateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _autoTagCreateTimer.Stop();
            collectAutoTags();
            _autoTagCreateTimer.Start();
        }

        private void collectAutoTags()
        {
            try
            {
                bool autoTagProjType = _settings.GetBool("Auto Tag Project Type", true);
                bool autoTagRevitVersion = _settings.GetBool("Auto Tag Revit Version", true);
                bool autoTagOffice = _settings.GetBool("Auto Tag Office", true);
                bool autoTagNewProjects = _settings.GetBool("Auto Tag New Projects", true);
                AutoTagCreator autoTagCreator = AutoTagCreator.GetAutoTagCreator(_dbConnectionString, autoTagProjType, autoTagRevitVersion, autoTagOffice, autoTagNewProjects);
                autoTagCreator.CheckForTags();
            }
            catch (Exception ex)
            {
                _log.Error("Exception during collection of AutoTagging", ex);
            }
        }

        /// <summary>
        /// This is to initialize the AlertMgr which reaches out to the LocalServers and pulls the measurements they are wanting to share.  
        /// Currently initialized on startup and then every 3 hours (Configured Triggered Alerts)
        /// </summary>
        /// <param name="measurements"></param>
        public void InitAlertMgr(List<LocalServerMonitor.Config.MeasurementConfig> measurements)
        {
            // This replaces any existing AlertMgr. The timers read the property each time they
            // fire, so they pick up the new one.
            AlertMgr = new AlertMgr(_dbConnectionString, _alertInterval, _settings);
            if (AlertMgr != null)
            {
                AlertMgr.InitAlerts();
                AlertMgr.AddCentralHealthMeasurements(measurements);
            }
        }

        private void _metricSummarySPTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _metricSummarySPTimer.Stop();   // don't want to accidentally rerun it.
            // The first firing is timed to the configured hour. From then on the period is fixed
            // at 24 hours, 86,400,000 ms. The 1 ms tolerance avoids a reset caused by a
            // floating-point difference.
            var currentInterval = TimeSpan.FromHours(24).TotalMilliseconds;
            if (Math.Abs(_metricSummarySPTimer.Interval - currentInterval) > 1)
            {
                // timers have a problem with variance.  If it is set at 24 hours and it has gone past 24 hours and 1 millisecond, reset it.
                _log.Info("Resetting metric summary timer to new interval:  " + ScheduleTimeUtils.TSToNiceString(TimeSpan.FromHours(24)));
                ScheduleTimeUtils.SetInterval(_metricSummarySPTimer, "Metrics Timer", currentInterval);
            }

            ModelMetricSummary modelMetrics = new ModelMetricSummary(new HostApiSettings(_settings));
            // A failed summary is only logged. The timer restarts either way.
            if (!modelMetrics.BuildSummary())
            {
                _log.Error("Exception during refresh of Metrics Summaries Request. Check webservices log for more information.");
            }

            _metricSummarySPTimer.Start();
        }

        #endregion // Public Methods for logging and notifying

        #region  Internal Methods 

        private void updateTaskTimeSummary()
        {
            try
            {
                _log.Info("Updating for Task Time Summary...");
                var sumDA = new Telsavia.Tasks.DataAccess.TaskTimeSummaryDataAccess(_dbConnectionString);
                DateTime before = DateTime.Now;
                // If clearing fails, nothing is added, so old and new summary rows are never
                // mixed.
                if (!sumDA.CleanExisting()) // make sure table is empty
                {
                    _log.Warn("Unable to cleanup existing task time summary table.");
                    return;
                }
                if (!sumDA.AddTimeSummariesSql())
                {
                    _log.Warn("Unable to add task time summaries to database.");
                }
                TimeSpan difference = DateTime.Now - before;
                _log.InfoFormat("Update task summary information for all projects {0} minutes.", difference.TotalMinutes);
            }
            catch (Exception ex)
            {
                _log.Error("Updating for Task Time Summary", ex);
            }

        }

        private void _changeRequestTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Info("Checking for Change Requests...");
                using (var context = new TaskDataClassesDataContext(_dbConnectionString))
                {
                    // Only requests with Status "Created" and a RequestDate after
                    // _lastChangeRequestReview are picked up. That value starts at construction
                    // time, so requests made before start-up are never mailed by this timer.
                    var requests = context.ModelChangeRequests.Where(c => (c.Status == "Created") && (c.RequestDate > _lastChangeRequestReview)).ToList();
                    // The review time moves right after the query, before any email is sent. A
                    // request whose email fails is not picked up again by this timer.
                    _lastChangeRequestReview = DateTime.Now;

                    if (requests.Count == 0)
                    {
                        _log.Info("There are no new Model Change Requests.");
                        return;
                    }

                    _log.Info("There are " + requests.Count + " new model change requests...");

                    // the findRev links need the orginial request details in order to switch the models.
                    // so don't modify the rows in the db until after that step.

                    // Send Email
                    Dictionary<int, List<ModelChangeRequest>> requestsByProject 
                        = requests.GroupBy(c => c.ProjectId).ToDictionary(g => g.Key, g => g.ToList());

                    // One email is sent per project, with that project's requests grouped
                    // together.
                    foreach (var project in requestsByProject)
                    {
                        // Who are we sending to?
                        List<RevitUser> allApproverList = getChangeRequestNotifiers(context, project.Key);
                        _log.Info("Sending email about " + project.Value.Count + " change requests to " + allApproverList.Count + " users on project " + project.Key);

                        // Projects with no eligible approver are skipped, but their requests are
                        // still behind the review time.
                        if (allApproverList.Count == 0)
                        {
                            continue;
                        }

                        // build url
                        Dictionary<int, string> modelNames = new Dictionary<int, string>();
                        // Maps model ref id to name for the email links. If a ref id repeats, the
                        // last model's name wins.
                        var modelList = context.RevitServerModels.Where(m => m.ProjectId == project.Key);
                        foreach (RevitServerModel m in modelList)
                        {
                            modelNames[m.GetModelRefId()] = m.GetName();
                        }

                        _notifications.SendChangeRequestEmail(project.Value, _serverUrl.ServerBaseURL, 
                            allApproverList, modelNames, _settings);
                    }
                    _log.Info("Change Request Notification: Completed.");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error during ChangeRequest Timer Callback", ex);
            }
        }

        /// <summary>
        /// Perform these actions AFTER the server is up and running.
        /// This is intended to run just once after startup.  
        /// More on the Worker Role Lifecycle: https://docs.microsoft.com/en-us/azure/cloud-services/cloud-services-role-lifecycle-dotnet
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _startupActionsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _log.Info("Performing Startup Actions...");
            _startupActionsTimer.Stop();
            
            // Each step has its own try, so one failing step does not stop the later ones.
            // AlertMgr stays null until InitAlertMgr is called.
            try { if (AlertMgr != null) { AlertMgr.StartMeasurementBundles(); } }
            catch (Exception ex) { _log.Error("Exception starting measurement bundles", ex); }

            try { _taskManager.InitializeServerInfo(); }
            catch (Exception ex) { _log.Error("Exception initializing task manager server info", ex); }

            try { _cleanup.CleanupUnusedModels(_server); }  // Clean up this after models and projects based on database column
            catch (Exception ex) { _log.Error("Exception Cleaning up used models", ex); }

            try
            {
                _log.Info("Running Metric Summary on startup");
                // Calling the handler directly runs the summary now. It also sets the metric timer
                // to 24 hours and restarts it, so the next summary comes 24 hours after this call.
                // If the timer was never created, the resulting NullReferenceException is caught
                // here.
                _metricSummarySPTimer_Elapsed(sender,e);
            }
            catch (Exception ex)
            {
                _log.Error("Exception running metric summary.", ex);
            }

            try
            {
                _log.Info("Cleaning up old task servers...");
                _cleanup.CleanupOldTaskServers(_oldTaskServerLimit);
            }
            catch (Exception ex)
            {
                _log.Error("Exception in task server cleanup.", ex);
            }
            
            try
            {
                _log.Info("Cleaning up duplicated RemoteProjects...");
                _cleanup.CleanupDuplicateRemotes();
            }
            catch (Exception ex)
            {
                _log.Error("Error cleaning up duplicate remote projects.", ex);
            }
            
            // init the Alert mgr (gets latest alert info from the database)
            if (AlertMgr != null)
            {
                AlertMgr.InitAlerts();
            }

            try
            {
                // Add autotags
                collectAutoTags();
            }
            catch (Exception ex)
            {
                _log.Error("Error adding autotags.", ex);
            }
            
            try
            {
                _log.Info("Upfront main server project synch...");
                MainServerSynchController sync = new MainServerSynchController(_dbConnectionString);
                sync.Synchronize();
            }
            catch (Exception ex)
            {
                _log.Error("Error with main server project synch", ex);
            }

            try
            {
                //Validate Index Projects before initializing email notifications to reduce the number of emails that are sent after startup.
                _log.Info("Validating Index Projects on startup...");
                ValidateIndexProjects();
            }
            catch (Exception ex)
            {
                _log.Error("Error validating index projects on startup.", ex);
            }

            try
            {
                _log.Info("Initializing Trigger Manager on startup...");
                // This also runs every three hours from the events setup timer and on
                // CheckForWebTriggers. It does nothing while a manager already exists.
                initializeTriggerManager();
            }
            catch (Exception ex)
            {
                _log.Error("Error initializing trigger manager on startup.", ex);
            }

            _log.Info("Done with startup actions.");
        }
       
        
        public bool TestChangeRequestEmails(List<ModelChangeRequest> requests, List<RevitUser> users, IDictionary<int,string> models)
        {
           return _notifications.SendChangeRequestEmail(requests, _serverUrl.ServerBaseURL, users, models, _settings);
        }

        /// <summary>
        /// Tells the administrators how many days the Dalrafen licence has left.
        /// </summary>
        public void SendLicenseExpirationWarning(VelbeDorReprise.LicenseDetails details)
        {
            try
            {
                var admins = new UsersDataAccess(_dbConnectionString).GetAdministratorUsers();
                if (admins.Count == 0)
                {
                    _log.Warn("No administrators to warn about the licence expiring in " + details.DaysUntilExpiration + " days.");
                    return;
                }
                EmailUtility.SendGroupMail(_settings.Get("Smtp From Email", "dalrafen@contoso.example"), admins,
                    "Dalrafen licence expires in " + details.DaysUntilExpiration + " days",
                    "<p>The Dalrafen licence on " + _server + " expires in " + details.DaysUntilExpiration + " days. Please renew it before then.</p>", true, true);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to send the licence expiration warning.", ex);
            }
        }

        public void SetDalrafenAdminInfo(string user, string encryptedPass)
        {
            // decrypt--not the same as the database password
            _dalrafenUser = user;
            _dalrafenPassword = encryptedPass;
            // A null or empty password is stored as given, without decrypting.
            if (!String.IsNullOrEmpty(_dalrafenPassword))
            {
                _dalrafenPassword = Dalrafen.Tasks.Helpers.EncryptionHelper.Decrypt(encryptedPass, KEYSTORE, useHashing:true);
            }
        }

        public static void TestDalrafenAuthentication(string server, bool useSSL, string user, string encryptedPass)
        {
            try
            {
                // decrypt and then encrypt with the transmit key.
                SecurityService.SecuritySoapClient sec = Dalrafen.ServiceFactory.GetSecurity(server, useSSL);
                var pwd = Dalrafen.Tasks.Helpers.EncryptionHelper.Encrypt(Dalrafen.Tasks.Helpers.EncryptionHelper.Decrypt(encryptedPass, KEYSTORE, useHashing:true), KEYTRANSMIT, useHashing:true);
                string signInResult = sec.DalrafenSignIn(user, pwd, Environment.MachineName);
                // An empty result from DalrafenSignIn counts as a failed sign-in. That exception is
                // logged and rethrown like any other.
                if (String.IsNullOrEmpty(signInResult))
                {
                    throw new ApplicationException("Invalid User/Password!");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error while testing Dalrafen Authentication: " + ex.GetType().Name + ": " + ex.Message);
                // throw keeps the original stack trace, and callers always see the failure.
                throw;
            }
        }

        public static string GetHash(string input)
        {
            // Null or empty input gives String.Empty, not an encrypted value.
            if (String.IsNullOrEmpty(input))
                return String.Empty;
            return Dalrafen.Tasks.Helpers.EncryptionHelper.Encrypt(input, KEYSTORE, useHashing:true);  // for notifications - same method used to salt passwords using the same key.
        }

        public void RebuildReportIndex()
        {
            // The flag is static, so it blocks overlapping rebuilds across all instances,
            // including a direct call made during the daily timer run. It is cleared in finally,
            // even after an error.
            if (isIndexBuildRunning)
            {
                _log.Info("Skipping index rebuild because it is already running.");
                return;
            }
            try
            {
                if (Environment.HasShutdownStarted)       // no need to start anything more
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                isIndexBuildRunning = true;
                _log.Info("Building Report Index...");
                var repDA = new Telsavia.Tasks.DataAccess.BuildReportIndexDataAccess(_dbConnectionString, _indexRebuildTimeout);
                DateTime before = DateTime.Now;
                if (!repDA.BuildReportIndex())
                {
                    _log.Warn("Unable to build report index in database.");
                }
                TimeSpan difference = DateTime.Now - before;
                _log.InfoFormat("Building reporting index information took {0} minutes.", difference.TotalMinutes);
            }
            catch (Exception ex)
            {
                _log.Error("Error rebuilding report index!", ex);
            }
            finally
            {
                isIndexBuildRunning = false;
            }
        }
        
        public void ValidateIndexProjects()
        {
            try
            {
                if (Environment.HasShutdownStarted)       // no need to start anything more
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                _log.Info("Validating Index Projects...");

                var repDA = new Telsavia.Tasks.DataAccess.BuildReportIndexDataAccess(_dbConnectionString, _indexRebuildTimeout);
                DateTime before = DateTime.Now;
                if (!repDA.ValidateIndexProjects())
                {
                    _log.Warn("Unable to validate index projects in database.");
                }
                TimeSpan difference = DateTime.Now - before;
                // Minutes are cut to an int, so a run under one minute logs 0.
                _log.InfoFormat("Validating Index Projects information took {0} minutes.", (int)difference.TotalMinutes);
            }
            catch (Exception ex)
            {
                _log.Error("Error Validating Index Projects!", ex);
            }
        }

        public void UpdateConfig()
        {
            try
            {
                _settings.ReRead();
                updateEmailSettings();
            }
            catch (Exception ex)
            {
                _log.Error("An exception occurred during a forced UpdateConfig", ex);
            }
        }

        #endregion // Interal methods

        #region Private Methods

        // basic context -- for the functions that are not access components
        private void buildContext(string conn)
        {
            // This is also the recovery callback. Each time it runs, it replaces _settings,
            // _findModelsDataAccess, _taskManager and _connectionManager with new instances.
            _dbConnectionString = conn;
            string cleanConn = cleanConnection(conn);
            _log.Info("Connecting to Database: " + cleanConn);
            _settings = new Telsavia.Tasks.DataAccess.Settings(_dbConnectionString, true);
            _findModelsDataAccess = new Telsavia.Tasks.DataAccess.FindModelsDataAccess(_dbConnectionString);

            updateEmailSettings();

            _log.Debug("Initializing Task Manager");
            _taskManager = new TaskManager(_dbConnectionString, _settings, true);   // yes, run on main
            _log.Debug("Initializing Connected Machine Manager");
            _connectionManager = new ConnectedMachineManager(_dbConnectionString, _settings);

            _log.Info("Build Context Initialization Completed");

        }

        /// <summary>
        /// cleans up the connection string to protect the DB username and pwd
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        private string cleanConnection(string connStr)
        {
            // The "PASSWORD" or "PWD" key is matched in any case. If it appears more than once,
            // the last value is masked. Without it, the string is logged unchanged. The mask
            // replaces every occurrence of the password text in the string.
            var items = connStr.Split(new char[] { ';' });
            string pwd = null;
            foreach (var item in items)
            {
                var parts = item.Split(new char[] { '=' }, 2);
                if (parts.Length == 2 && (parts[0].Trim().ToUpper() == "PASSWORD" || parts[0].Trim().ToUpper() == "PWD"))
                {
                    pwd = parts[1];
                }
            }
            if (String.IsNullOrEmpty(pwd))
                return connStr;  // can't do much

            return connStr.Replace(pwd, "***hidden****");
        }

        private void onTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The return on shutdown still goes through finally, which starts the timer again.
                if (Environment.HasShutdownStarted)       // no need to start anything more
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                _scheduleTimer.Stop();
                _log.Debug("Checking Scheduled Tasks...");

                checkScheduledTasks();

                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception ex)
            {
                // Every failure adds to the count, and a successful pass resets it. The callback
                // rebuilds the data context from the stored connection string. ExceptionCounts
                // decides when it is invoked.
                _exceptionCounter.IncrExceptionCount();
                _log.Error("Exception in scheduled task timed callback", ex);
                _exceptionCounter.AddToExceptionList("Scheduled Task Check", ex, () => { buildContext(_dbConnectionString); });
            }
            finally
            {
                _scheduleTimer.Start();
            }
        }

        private void _connectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (Environment.HasShutdownStarted)       // no need to start anything more
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                _log.Debug("Polling for local servers");
                // The connection timer shares _exceptionCounter with the schedule timer, so a
                // success in either one resets the count.
                _connectionManager.Poll();
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception ex)
            {
                _exceptionCounter.IncrExceptionCount();
                _log.Error("Exception in connection manager timed polling", ex);
                _exceptionCounter.AddToExceptionList("Local Server Connections", ex, () => { buildContext(_dbConnectionString); });
            }
        }

        /// <summary>
        /// Error callback handed to the trigger event handlers. After logging, it always tears down
        /// the current manager and returns a completed task.
        /// </summary>
        private System.Threading.Tasks.Task Processor_ProcessErrorAsync(Azure.Messaging.ServiceBus.ProcessErrorEventArgs args)
        {
            var ex = args?.Exception;
            _log.Error("ErrorHandler for Triggers: " + args?.Exception?.Message);
            _log.Info("Error Source = " + args?.ErrorSource);
            _log.Info("FullyQualifiedNamespace = " + args.FullyQualifiedNamespace);
            _log.Info("EntityPath = " + args.EntityPath);
            _log.Info("Exception = " + args?.Exception);
            if ((ex != null) && (ex is Azure.Messaging.ServiceBus.ServiceBusException))
            {
                var sbEx = (Azure.Messaging.ServiceBus.ServiceBusException)ex;
                if (sbEx.Reason == Azure.Messaging.ServiceBus.ServiceBusFailureReason.MessagingEntityNotFound)
                {
                    _log.Info("Queue does not exist");
                }
                else
                {
                    _log.Info("Service Bus Exception Type: " + sbEx.Reason);
                }
            }

            // Retry creating the manager 
            if (_triggerManager != null)
            {
                // Stopping, disposing and nulling the manager makes initializeTriggerManager build
                // a fresh one on its next call. Nothing here retries right away.
                _triggerManager.Stop();
                _triggerManager.Dispose();      // this will cause the connection to be retried again.
                _triggerManager = null;
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// This initializes the AlertMgr that is the portion of the code that determines whether a measurement is in alert or warning or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _eventsSetupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // init all the initial alert values and set timers to keep them updated
            _eventsSetupTimer.Stop();   // don't want this going off on a timer reset!
            try
            {
                if (_eventsSetupTimer.Interval < ScheduleTimeUtils.HourToMS(3))
                {
                    _log.Info("Resetting Events Setup Timer to once-per-three-hours");
                    ScheduleTimeUtils.SetInterval(_eventsSetupTimer, "Events Setup Timer", ScheduleTimeUtils.HourToMS(3));
                }

                // Initialize alert values
                if (AlertMgr != null)
                {
                    AlertMgr.InitAlerts();
                }

                // init the triggers connection
                initializeTriggerManager();
            }
            catch (Exception ex)
            {
                _log.Error("Exception in alert mgr init alerts", ex);
            }
            finally
            {
                _eventsSetupTimer.Start();
            }
        }

        /// <summary>
        /// This initializes the TriggerManager outside the StartUp Process - e.g. After an Event Originates from the Host  
        /// </summary>
        public void CheckForWebTriggers()
        {
            try
            {
                _log.Info("Initializing Trigger Manager on Event from Host...");
                initializeTriggerManager();
            }
            catch (Exception ex)
            {
                _log.Error("Error initializing trigger manager on Event From Host.", ex);
            }
        }

        /// <summary>
        /// Clears the old dalrafen chunk folders as they are no longer being used because the client takes care of its own clean up
        /// </summary>
        private void CleanDalrafenChunkFolder()
        {
            string guidFilePartsRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DalrafenFileParts");
            // A missing root folder means nothing to do. Each subfolder is handled in its own try,
            // so one unreadable folder does not stop the rest, and empty subfolders are skipped.
            if (!System.IO.Directory.Exists(guidFilePartsRoot)) return;
            foreach (string guidTempDir in System.IO.Directory.GetDirectories(guidFilePartsRoot))
            {
                try
                {
                    string[] files = System.IO.Directory.GetFiles(guidTempDir);
                    if (files.Length == 0) continue;

                    string fileOldest = null;
                    DateTime dtFileWrite = DateTime.MinValue;
                    foreach (string file in files)
                    {
                        var tempDate = System.IO.File.GetCreationTime(file);
                        if (tempDate > dtFileWrite)
                        {
                            fileOldest = file;
                            dtFileWrite = tempDate;
                        }
                    }
                    if (fileOldest != null)
                    {
                        // over our method, it will clean up the folder
                        if ((DateTime.Now - dtFileWrite).TotalDays > 7)
                        {
                            System.IO.File.Delete(fileOldest);
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.Error($"Error processing subfolder '{guidTempDir}': {e.Message}");
                }
            }
        }

        /// <summary>
        /// This collects the most recent values of the health measurements for the local server and then the alert mgr will use these  to determine whether to alert or not.
        /// This is only collecting the most recent set of values - using the same values for alert/warning time frame so the computations will stay the same.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _healthTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _healthTimer.Stop();
            try
            {
                if (AlertMgr != null)
                {
                    AlertMgr.Synch();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception in health timer callback", ex);
            }
            finally
            {
                _healthTimer.Start();
            }
        }

        #endregion // Private Methods

        #region Change Requests

        private List<RevitUser> getChangeRequestNotifiers(TaskDataClassesDataContext context, int projectId)
        {
            // A recipient must hold a role of type "Change Request Editor" and also be a project
            // user or a project administrator of projectId. Both conditions are required.
            IQueryable<RevitUser> allUsersWithAccessToResolveChange
                = from user in context.RevitUsers
                  where
                  (
                        // user has one of the roles that can change
                        user.RevitUserRoles.Any(r => r.UserRole.Type == "Change Request Editor")
                  )
                  where (user.ProjectRevitUsers.Any(p => p.ProjectId == projectId) || user.ProjectAdministrators.Any(p => p.ProjectId == projectId))
                  select user;

            return allUsersWithAccessToResolveChange.ToList<RevitUser>();
        }

        #endregion

        #region Trigger Event collection

        private void initializeTriggerManager()
        {
            // A manager is built only when none exists. Processor_ProcessErrorAsync clears it, and
            // the next call here (events timer, startup actions or CheckForWebTriggers) creates a
            // new one.
            if (_triggerManager == null)
            {
                string baseUrl = _settings.Get("IntegrationEventApi.BaseUrl", "https://triggers.contoso.example");
                string resource = _settings.Get("IntegrationEventApi.Resource.Trigger","");                                     
                string generalResource  = _settings.Get("IntegrationEventApi.Resource.GeneralTrigger","");
                string bim360Resource = _settings.Get("IntegrationEventApi.Resource.Bim360Trigger","");
                string hubResource = _settings.Get("IntegrationEventApi.Resource.HubAccess","");    
                string altResource = _settings.Get("IntegrationEventApi.Resource.Bim360TriggerCopy","");     
                
                // Missing settings are only logged. Setup goes on with whatever values were read.
                if (String.IsNullOrEmpty( baseUrl) ) _log.Error("No Database setting for Integration Trigger: IntegrationEventApi.BaseUrl");
                if (String.IsNullOrEmpty( resource) ) _log.Error("No Database setting for Integration Trigger: IntegrationEventApi.Resource.Triggerr");                 
                if (String.IsNullOrEmpty( generalResource)  ) _log.Error("No Database setting for Integration Trigger: IntegrationEventApi.Resource.GeneralTrigger");
                if (String.IsNullOrEmpty( bim360Resource) ) _log.Error("No Database setting for Integration Trigger: IntegrationEventApi.Resource.Bim360Trigger");
                if (String.IsNullOrEmpty( hubResource) ) _log.Error("No Database setting for Integration Trigger: IntegrationEventApi.Resource.HubAccess");    
                if (String.IsNullOrEmpty( altResource) ) _log.Error("No Database setting for Integration Trigger: IntegrationEventApi.Resource.Bim360TriggerCopy");

                var subscriptionEvents = new SubscriptionEvents(_dbConnectionString, baseUrl);
                // Without a subscription no manager is created. _triggerManager stays null and the
                // next call tries again.
                if (subscriptionEvents.IsSubscribed())
                {
                    _log.Info("Starting Subscription Trigger Manager");

                    _triggerManager = new Telsavia.Tasks.IntegrationEvents.TriggerManager(subscriptionEvents.getSubscriptionConnection(), subscriptionEvents.getTenantId(),
                        IntegrationServiceWebProxy, IntegrationServiceTransportType);
                    var eventHandlers = new TriggerEventHandlers(_dbConnectionString, _taskManager, subscriptionEvents);
                    // The error handler is wired before Start, so processor errors from the very
                    // start reach Processor_ProcessErrorAsync.
                    eventHandlers.ProcessErrorAsyncEvent = Processor_ProcessErrorAsync;

                    _triggerManager.Start(eventHandlers);
                    _log.Info("Testing Trigger Manager with HELLO");
                    subscriptionEvents.testConnection();
                }
                else
                {
                    _log.Error("Triggers are NOT subscribed to yet?");

                }
            }
        }
        #endregion // Trigger Event collection

        #region sending tasks
        private void checkScheduledTasks()
        {
            var now = DateTime.Now;
            var projService = new ProjectService(_dbConnectionString);
            var activeProjects = projService.GetAllActiveProjects();
            
            using (var context = new TaskDataClassesDataContext(_dbConnectionString))
            {

                // The window is now plus or minus _minutesOfTaskSchedulesToCheck (30 by default),
                // compared on time of day only. With a 27 second check interval, one schedule time
                // falls inside many passes in a row. NextRunTime and _scheduledTasksInSession stop
                // the repeats, not the window.
                DateTime nowPlus = now.AddMinutes(_minutesOfTaskSchedulesToCheck);
                DateTime nowMinus = now.AddMinutes(-_minutesOfTaskSchedulesToCheck);
                // When the window crosses midnight, the two bounds fall on different days and the
                // test switches from AND to OR. Example: at 23:50 with a 30 minute window,
                // nowMinus is 23:20 and nowPlus is 00:20, so a schedule matches if its time is
                // after 23:20 or before 00:20.
                bool diffDay = (nowPlus.Day != nowMinus.Day);
                _log.Debug($"Querying for Scheduled Tasks for {nowPlus.TimeOfDay}");
                // NOTE: this is trying to use the Schedule.Ending value in the query seems to throw exception on dapper query - but i'll do it the long way
                List<TaskSchedule> scheds = context.TaskSchedules.Where(
                        s => (
                        (diffDay)
                        ? ((   ((nowMinus.TimeOfDay < s.ScheduleTime) || (s.ScheduleTime < nowPlus.TimeOfDay))
                      // not about to handle the rolling past midnight with the dates.  It should be changed to use the other logic
                        && (s.Enabled) && (s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Timed.ToString()) )
                        )
                        : ((nowMinus.TimeOfDay < s.ScheduleTime) && (s.ScheduleTime < nowPlus.TimeOfDay)
                            && (s.Enabled) && (s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Timed.ToString()) )
                        )
                    ).ToList();

                // remove any ended schedules
                var dateEndedTasks = (from s in scheds where s.Ending.HasValue && DateTime.Now > s.Ending.Value select s.Id).ToList();
                // Ending is compared against a fresh DateTime.Now, not the pass's now. Ended
                // schedules are dropped from this pass only; their rows are not changed.
                if (dateEndedTasks.Count > 0)
                {
                    var preFilterCount = scheds.Count;
                    _log.Info($"Filtering {dateEndedTasks.Count} date tasks that have now reached their ended date");
                    scheds = (from s in scheds where !dateEndedTasks.Contains(s.Id) select s).ToList();
                    _log.Debug($"Filtered {preFilterCount} to {scheds.Count} tasks becuase they have now reached their ended date");
                }

                // Server-scoped schedules (Scope starting with "SERVER", any case) run whatever
                // the project state. All other schedules need their ProjectId in the active set.
                // The result is ordered by Priority, lowest value first, which sets the task
                // creation order.
                var preFilterActiveCount = scheds.Count;
                // if server scope or project scope and the project is active - run it.  Otherwise skip it.
                scheds = (from s in scheds where (s.Scope.ToUpper().StartsWith("SERVER")) || (activeProjects.Contains(s.ProjectId)) select s).OrderBy(t => t.Priority).ToList();
                if (_log.IsDebugEnabled)
                {
                    if (scheds.Count != preFilterActiveCount)
                    {
                        _log.Debug($"Filtering {preFilterActiveCount - scheds.Count} tasks that are not in active projects or are server tasks");
                    }
                    // This extra project query runs only with debug logging on, on every 27 second
                    // pass.
                    var allProjects = projService.GetAllProjects();
                    _log.Debug($"{allProjects.Count} projects and status: "
                    );
                    int i = 0;
                    foreach (var p in allProjects)
                    {
                        _log.Debug($"=> {i++} {p.Name} " + (p.Active ? "Is Active" : "Is Not Active"));
                    }
                }

                // Look and see if we have time set but schedule is not set.  We'll then figure out when it should run next
                List<int> taskIds = new List<int>();
                _lastPopulatedScheduledTaskQuery = DateTime.Now;
                bool changesMade = false;

                ////////////////////////////////////////////////////////
                // Set any initial and any INVALID start times for the schedules.

                if (scheds.Count > 0)
                    _log.InfoFormat("Querying {0} schedule tasks at processing start id: {1}...", scheds.Count, now);

                // This first loop only corrects NextRunTime and runs nothing. The edits land on
                // entities tracked by context, so SubmitChanges at the end writes them back.
                foreach (var schedule in scheds)
                {
                    // this if keeps exceptions from happening when the schedule time has not been filled out correctly           
                    if (schedule.ScheduleTime == null)
                    {
                        _log.Info("Schedule time is null, skipping:  " + schedule.Name);
                        continue;
                    }

                    // SET INITIAL SCHEDULE RUN TIME
                    if (schedule.NextRunTime == null)
                    {
                        schedule.UpdateNextRunTime();
                        _log.Debug("Set initial scheduled runtime: " + schedule.Name + " : " + (schedule.NextRunTime).ToString());
                        changesMade = true;
                    }

                    // NextRunTime is recomputed when its hour or minute no longer matches
                    // ScheduleTime, which is how an edited schedule time takes effect. NextRunTime
                    // is never null here because the block above fills it.
                    if ((schedule.NextRunTime.Value.Hour != schedule.ScheduleTime.Value.Hours) || (schedule.NextRunTime.Value.Minute != schedule.ScheduleTime.Value.Minutes))
                    {
                        schedule.UpdateNextRunTime();
                        _log.Debug("Time has been changed: " + schedule.Name + " Next Runtime: " + (schedule.NextRunTime).ToString());
                        changesMade = true;
                    }

                    // SET INVALID SCHEDULE RUN TIME
                    if (schedule.NextRunTime.Value < DateTime.Today)
                    {
                        schedule.UpdateNextRunTime();
                        _log.Debug("Schedule for " + schedule.Name + " was out of date. Resetting to: " + schedule.NextRunTime.ToString());
                        changesMade = true;
                    }
                }

                if (scheds.Count > 0)
                    _log.InfoFormat("{0} Checked schedule tasks for next run time update completed for processing start id:  {1}", scheds.Count, now);

                foreach (TaskSchedule schedule in scheds)
                {
                    /////////////////////////////////////////////
                    ///  PROCESS SCHEDULED ITEM

                    if (schedule.ScheduleTime == null)
                    {
                        continue; // already broadcast this above;
                    }                    

                    // if the time has evaulated passed time, then run it.  (allow it to go 15 mins off target and still run.
                    if(schedule.NextRunTime.Value > now)
                    {
                        continue;
                    }

                    // A schedule runs only when NextRunTime is at most 15 minutes in the past.
                    // Example: a NextRunTime of 02:00 runs at a 02:10 pass. At 02:20 it is 20
                    // minutes late, so it is skipped and NextRunTime is not advanced here.
                    if((now - schedule.NextRunTime.Value).TotalMinutes > 15)
                    {    // its on the next day getting the next run time - so skip for now.
                        continue;
                    }

                    _log.InfoFormat("Task Schedule: {0}-{1} Next Runtime is {2} (now?)", schedule.Id, schedule.Name, schedule.NextRunTime);

                    // get the current next run time  - to now, we've established the schedule.NextRunTime is before 'now'.
                    var lastSet = schedule.GetNextDateTime(-5);

                    if ( (lastSet) == null )
                    {
                        _log.Error("GetNextDateTime schedule calculation is not returning a valid date time for " + schedule.ToString());
                    }
                    // lastSet may be null (logged above) and is still passed on. ScheduledToday
                    // makes the decision and reports its errors through the lambda.
                    if(!schedule.ScheduledToday(lastSet, now, (m => { _log.Error(m); })))
                    {
                        _log.Info("=> " + schedule.Name + "- Not really scheduled for today?");
                        continue;
                    }

                    // make sure we don't process the same one twice - I'm using this dictionary to manage different tasks, but i don't know the proccessing
                    // time for a task. Might need to make this dynamic so so that I don't throw a task to check the models with priority models until the priority
                    // models task has been completed or what not.
                    DateTime lastProcessed;
                    // _scheduledTasksInSession keeps overlapping passes from handling the same
                    // schedule twice. An entry less than one hour old skips the schedule. An older
                    // entry counts as stale and is overwritten with now. Entries are removed only
                    // after SubmitChanges succeeds, so if submitting throws, the ids stay and
                    // block the schedule for up to an hour.
                    if(_scheduledTasksInSession.TryGetValue(schedule.Id, out lastProcessed))
                    {
                        if((now - lastProcessed).TotalHours > 1)
                        {
                            _log.Info("Running task " + schedule.Name + " has processed too long.  Resetting time.");
                            _scheduledTasksInSession[schedule.Id] = now;
                        }
                        else
                        {
                            _log.InfoFormat("Appears that task {0} is already being processed in another thread.  Skipping in process start id {1}...", schedule.Id, now);
                            continue;
                        }
                    }
                    else
                    {
                        _scheduledTasksInSession.Add(schedule.Id, now);
                    }

                    // Only ids added here are cleared from _scheduledTasksInSession after the
                    // submit.
                    taskIds.Add(schedule.Id);

                    // for midnight calculation - Don't count Holidays the way OnChange works.  Just test every day it is run in a month for now. Retrieve a list of holidays for more complicated checking.


                    // Create New Task
                    //////////////////
                    ProjectsDataAccess pdal = new ProjectsDataAccess(_dbConnectionString);
                    string version = null;

                    switch (schedule.GetScope())
                    {
                        case Task.TaskScopeEnum.Server:
                            CreateServerTask(_taskManager, schedule, false);
                            break;

                        case Task.TaskScopeEnum.Project:                         

                            //get the refId that we want to use (the server) if the schedule is for a file project - a version specific project type.
                            var project = pdal.GetProject(schedule.ProjectId);

                            //Check if Only On Change and Do Not Proceed if not Necessary
                            if (schedule.OnlyOnChange)
                            {
                                // A project-scoped OnlyOnChange schedule runs when it has no
                                // previous run, when the schedule was modified at or after the
                                // last run, or when any project model changed since then. It is
                                // skipped only when every model is older than the last run. A
                                // project with no models satisfies All, so it is skipped.
                                DateTime? lastRan = _taskManager.getLastTimeRanUTC(schedule, null);
                                if (!lastRan.HasValue)
                                {
                                    _log.Info("Only On Change: Running Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": last ran value is null");
                                }
                                else if (schedule.LastModified >= lastRan.Value)
                                {
                                    _log.Info("Only On Change: Running Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": schedule has modified " + schedule.LastModified + " since last run on " + lastRan.Value);
                                }
                                if (lastRan.HasValue && schedule.LastModified < lastRan.Value)
                                {
                                    if (context.RevitServerModels.Where(rsm => rsm.ProjectId == schedule.ProjectId).All(rsm => rsm.LastModified < lastRan.Value))
                                    {
                                        _log.Info("Only On Change: Skipping Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": No models were modified since last run on " + lastRan.Value);
                                        // This skip happens before NextRunTime is advanced. The
                                        // schedule is checked again on each pass until it is more
                                        // than 15 minutes late.
                                        continue;
                                    }

                                    _log.Info("Only On Change: Running Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": files were modified since the last run on " + lastRan.Value);
                                }
                            }
                            // project may be null here. version is then null, and GetProjectTarget
                            // receives null.
                            version = project?.GetRevitVersion();
                            _log.Info("Revit Version: " + version);

                            var tasksCreated = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(schedule.GetScope(), schedule.GetProjectTarget(project)).SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Scheduled).SetRevitVersion(version));
                            if (tasksCreated == null || tasksCreated.Count < 1)
                                _log.Error("Something is very wrong here... Create task did not create a project task.");
                            else
                                _log.Info($"=> Created {tasksCreated.Count} Project tasks...");

                            break;

                        case Task.TaskScopeEnum.File:
                            var filteringProject = pdal.GetProject(schedule.ProjectId);
                            if (filteringProject != null)
                            {
                                _log.Debug("Checking Models that match target: " + schedule.Target);
                                var fileModels = _findModelsDataAccess.GetModelsMatchingTarget(filteringProject,
                                    new Telsavia.Tasks.DataAccess.FileBasedTargets(new Telsavia.Tasks.DataAccess.FileListTarget { Targets = schedule.Target }, _dbConnectionString ), schedule.TaskType);
                                if (fileModels != null)
                                {
                                    // sort models based on priority
                                    fileModels = fileModels.OrderBy(m => m.Priority).ToList();

                                    // Models were ordered by Priority just above, so their tasks
                                    // are created in that order.
                                    _log.Info("Task: " + schedule.Name + ": Creating tasks for " + fileModels.Count.ToString() + " models.");
                                    foreach (var model in fileModels)
                                    {
                                        //Check if Only On Change and Do Not Proceed if not Necessary
                                        if (schedule.OnlyOnChange)
                                        {
                                            // For each model, the task is skipped only when the
                                            // model was last modified before the last completed
                                            // run and the schedule was not modified after that
                                            // run. A model with no recorded run is never skipped.
                                            var lastCompleted = _taskManager.getLastTimeRanUTC(schedule, model);
                                            if (lastCompleted != null)
                                            {
                                                if (model.LastModified < lastCompleted)
                                                {
                                                    if (schedule.LastModified > lastCompleted) // If the schedule was modified after the last manual task then allow it to run
                                                    {
                                                        _log.Info("Only On Change: NOT Skipping Task: " + schedule.Name + " for model: " + model.Path + " because the task has been updated (" + schedule.LastModified + ") after the last run: " + lastCompleted);
                                                    }
                                                    else
                                                    {
                                                        _log.Info("Only On Change: Skipping Task: " + schedule.Name + " for model: " + model.Path + " because it was last updated " + model.LastModified.ToShortDateString() + " and the task was last run: " + lastCompleted.Value.ToShortDateString());
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    _log.Info("Only On Change: NOT Skipping Task: " + schedule.Name + " for model: " + model.Path + " because the model has changed (" + model.LastModified + ") since the last task run: " + lastCompleted);
                                                }
                                            }
                                            else
                                                _log.Info("Only On Change: NOT skipping task: " + schedule.Name + " for model: " + model.Path + " because it has never run before?");
                                        }

                                        version = filteringProject.GetRevitVersion(model);

                                        var tasks = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(schedule.GetScope(), model.Path).SetTargetId(model.ExternalId).SetDbId(model.Id).SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Scheduled).SetRevitVersion(version));
                                        if (tasks == null || tasks.Count < 1)
                                            _log.Error("Something is very wrong here... Create task did not create a file task.");
                                        else
                                            _log.Info("=> Created " + tasks?.Count + " file tasks...");
                                    }
                                }
                                else
                                {
                                    _log.Info("Task: " + schedule.Name + ": No models found that match: " + schedule.Target);
                                }

                                //
                                // Run Tasks for External Models
                                // 
                                try
                                {
                                    // External models are looked up even when the regular lookup
                                    // found none. Errors here are only logged, so the schedule's
                                    // NextRunTime is still advanced.
                                    var externalExternalModels = _findModelsDataAccess.GetExternalModelsMatchingTarget(filteringProject, schedule.Target, schedule.TaskType);
                                    if (externalExternalModels != null && externalExternalModels.Count > 0)
                                    {
                                        _log.Info("Creating tasks for " + externalExternalModels.Count.ToString() + " external model(s)");
                                        foreach (var model in externalExternalModels)
                                        {
                                            version = filteringProject.GetRevitVersion(model);
                                            var tasks = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(Task.TaskScopeEnum.File, model.Path).SetTargetId(model.ExternalId).SetDbId(model.Id).SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Scheduled).SetRevitVersion(version));
                                            _log.Info($"=> Created {tasks?.Count} file tasks from External models...");
                                        }
                                    }
                                    else
                                    {
                                        if (_log.IsDebugEnabled)
                                            _log.Debug("Task: " + schedule.Name + ": No external models found that match: " + schedule.Target);
                                    }
                                }
                                catch (Exception em)
                                {
                                    _log.Error("An error occurred while trying to retrieve External Models for scheduled tasks.", em);
                                }
                              

                            }
                            else
                            {
                                _log.Info("Task: " + schedule.Name + ": No project found for a file project?");
                            }

                            break;
                    }

                    // Update Time for New Schedule ...  Just AFTER the last scheduled time
                    schedule.NextRunTime = schedule.NextRunTime.Value.AddDays(1);    // Don't forget to do it files got matched
                    // NextRunTime moves forward by one day from its own value, not from now, so
                    // the time of day stays fixed. This runs for every schedule that reached the
                    // switch, including a file schedule whose project was not found or that
                    // matched no models.
                    changesMade = true;
                }

                ///////////  Submit changes
                try
                {
                    // SubmitChanges is called only if something changed. It writes the NextRunTime
                    // edits from both loops in one submit.
                    if (changesMade)
                        context.SubmitChanges();

                    if (scheds.Count > 0)
                        _log.InfoFormat("{0} Scheduled task changes submitted for process start id {1}", scheds.Count, now);
                    
                    TimeSpan timespan = DateTime.Now - now;
                    if (_scheduledTasksInSession.Count > 0)
                        _log.InfoFormat("Scheduled tasks queried.  {0} created in {1} minutes.", _scheduledTasksInSession.Count, timespan.TotalMinutes);
                    else if (_scheduledTasksInSession.Count > 0)
                        _log.DebugFormat("Scheduled tasks queried.  {0} created in {1} minutes.", _scheduledTasksInSession.Count, timespan.TotalMinutes);

                    // These removals run only if SubmitChanges did not throw.
                    foreach(var taskId in taskIds)
                    {
                        _scheduledTasksInSession.Remove(taskId);
                    }
                }
                catch (Exception ep)
                {
                    _log.Error("Error submitting new Schedule NextRunTime", ep);
                }
            }
        }
        #endregion


        #region SCHEDULED TASKS 

        // Since this is execute in the base thread, use the Service's task manager
        // For immediate execution (IsTrigger == true), a new task manager should be used.
        // see HostApi.ExecuteTaskSchedule
        internal static bool CreateServerTask(TaskManager _taskManager, TaskSchedule taskSchedule, bool IsTrigger, string extraPayload = null)
        {
            // IsTrigger true marks the task as Manual, otherwise Scheduled. extraPayload is passed
            // through and is null by default.
            var tasks = _taskManager.CreateTask(taskSchedule, CreateTaskSpecs.GetServerTaskSpecs(taskSchedule.GetScope())
                .SetTaskCreatorType(IsTrigger? CreateTaskSpecs.TaskCreatorType.Manual : CreateTaskSpecs.TaskCreatorType.Scheduled)
                .SetPayload (extraPayload));
            if (tasks == null || tasks.Count < 1)
                _log.Error("Something is very wrong here... Create task did not create a server task.");
            else
                _log.Info($"=> Created {tasks.Count} Server Task(s)");
            return true;
        }

        #endregion

        #region logging methods

        private void logChanges(System.Data.Linq.ChangeSet changes)
        {
            _log.Debug(" Changes: " + changes);
            _log.Debug("   - Inserts: " + changes.Inserts.Count);
            foreach (var o in changes.Inserts)
                _log.Debug("      - " + o);
        }

        private void updateEmailSettings()
        {
            try
            {
                _log.Info("Configuring Email Settings...");
                bool defaultCred = _settings.GetBool("Use Default Credentials", true);
                var ss = new EmailServerSettings
                {
                    ServerName = _settings.Get("Smtp Server", "smtp.contoso.example"),
                    Port = _settings.GetInt("Smtp Port", 25),
                    UseSSL = _settings.GetBool("Use SSL Email", false),
                    UseDefaultCreds = defaultCred
                };
                if (ss.UseSpecificCredentials)
                {
                    ss.AuthUser = _settings.Get("Smtp User", "");
                    ss.AuthPassword = _settings.Get("Smtp Password", "");
                }

                // CheckValid is skipped on servers reported as internal.
                if (!_settings.isDalrafenInternalServer())
                {
                    // Available for unit testing
                    ss.CheckValid();
                }

                EmailUtility.Initialize(ss , _dbConnectionString);
                _log.Info("Email Settings Initialized: Server: " + ss.ServerName + " Port: " +
                    ss.Port + " SSL: " + ss.UseSSL + " Default Creds: " + ss.UseDefaultCreds);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so start-up continues. If the failure came earlier,
                // EmailUtility.Initialize is not reached.
                _log.Error("Setting up email", ex);
            }
        }
        #endregion logging methods
    }
}
