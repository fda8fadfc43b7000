/*
 * Runs a service's background schedule. The constructor builds the database-backed helpers through
 * buildContext. Start then creates System.Timers timers whose handlers poll timed task schedules
 * and local server connections, send change-request emails, and run cleanups, summaries, index
 * rebuilds, backups, auto-tags, main-server sync and trigger setup. Most handlers stop their
 * timer, do the work inside try/catch and restart it in finally, so runs of one job never overlap.
 * A one-shot timer 15 seconds after Start runs the startup actions in a fixed order. Interval
 * properties are read when Start runs, so set them before calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Principal;
using System.Timers;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Linq;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks;
using log4net;
using Telsavia.Tasks.SecurityService;
using System.Web;
using System.Data.Linq;
using LocalServerMonitor;
using LocalServerMonitor.Config;
using Dalrafen.SkyScraperMonitor;
using Telsavia.Tasks;
using log4net.Appender;
using System.Security.Cryptography;
using Dalrafen.Tasks.Helpers;
using System.Threading.Tasks;
using System.Threading;

using Timer = System.Timers.Timer;
using Dalrafen.Tasks;
using IntegrationEventProcessor;
using IntegrationEventContracts;
using Telsavia.Tasks.DataServices;
using System.Net.NetworkInformation;
using Dalrafen.OAuth;
using System.Reflection;
using System.Threading.Tasks;
using Telsavia.Tasks.IntegrationEvents;
using Azure.Messaging.ServiceBus;
using System.Diagnostics.PerformanceData;
using System.Collections.Concurrent;
using IntegrationEvent.Contracts;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Each constructor call replaces the static Instance. All timers and their handlers share the
    /// fields below. Timer callbacks run on thread-pool threads.
    /// </summary>
    public class ScheduleManager
    {
        /// <summary>
        /// The guard is static, so it is shared by every ScheduleManager. RebuildReportIndex sets
        /// it for the length of one rebuild and clears it in finally, so a call made while a
        /// rebuild is in progress returns at once.
        /// </summary>
        private static bool isIndexBuildRunning = false;
        /// <summary>
        /// Read only when Start builds the health timer and when InitAlertMgr builds the AlertMgr.
        /// A value of zero or less stops Start from creating the health timer at all.
        /// </summary>
        private double _alertInterval = 30; // minutes
        private double _alertNotifyInterval = 30; // minutes

        /// <summary>
        /// Key given to EncryptionHelper for stored passwords. SetDalrafenAdminInfo and
        /// TestDalrafenAuthentication decrypt with it, and GetHash encrypts with it.
        /// </summary>
        private const string KEYSTORE = "KEYSTORE_SECRET_PLACEHOLDER";
        /// <summary>
        /// Second key. TestDalrafenAuthentication re-encrypts the decrypted password with it before
        /// passing it to the sign-in call.
        /// </summary>
        private static string KEYTRANSMIT = "KEYTRANSMIT_SECRET_PLACEHOLDER";

        /// <summary>
        /// In hours. After its first quick run, the task time summary timer is switched to this
        /// interval, so 23.2 hours comes to 83,520,000 ms.
        /// </summary>
        private double _taskTimeSummaryTimerInterval = 23.2; // hours

        /// <summary>
        /// Minutes between change-request checks. Start converts it with MinToMS, so changing it
        /// after Start has no effect on the running timer.
        /// </summary>
        private double _changeRequestInterval = 15; // minutes

        /// <summary>
        /// Passed to CleanupOldTaskServers once, during the startup actions.
        /// </summary>
        private int _oldTaskServerLimit = 30; // days

        /// <summary>
        /// Passed to every BuildReportIndexDataAccess that RebuildReportIndex and
        /// ValidateIndexProjects create.
        /// </summary>
        private int _indexRebuildTimeout = 600;
        public int IndexRebuildTimeout
        {
            get { return _indexRebuildTimeout; }
            set { _indexRebuildTimeout = value; }
        }

        /// <summary>
        /// Stays null until InitAlertMgr runs. The health, startup and events handlers check for
        /// null and skip their alert work until then.
        /// </summary>
        public AlertMgr AlertMgr { get; private set; }

        string _server;
        string _dbConnectionString;
        string _dalrafenUser;
        string _dalrafenPassword;

        /// <summary>
        /// Each job has its own timer. Start creates all of them except the connection timer's
        /// start, which depends on a server check, and the health timer, which depends on
        /// AlertInterval.
        /// </summary>
        Timer _scheduleTimer;
        Timer _connectionTimer;
        Timer _taskMonitorTimer;
        Timer _healthTimer;
        Timer _changeRequestTimer;
        Timer _taskTimeSummaryTimer;
        Timer _eventsSetupTimer;
        Timer _metricSummarySPTimer;
        Timer _rebuildReportIndexSPTimer;
        Timer _startupActionsTimer;
        Timer _autoTagCreateTimer;
        Timer _cleanupOnceAWeek;
        Timer _cleanupOnceADay;
        Timer _mainServerSyncTimer;
        Timer _selvaTiaBackupTimer;
        Timer _spaceProgrammingSnapshotTimer;
        /// <summary>
        /// Null while no subscription trigger manager is running. initializeTriggerManager creates
        /// it, and Processor_ProcessErrorAsync tears it down and sets it back to null so a later
        /// call can recreate it.
        /// </summary>
        IntegrationEvents.TriggerManager _triggerManager;

        /// <summary>
        /// Created in buildContext and handed to TaskMonitoring, the trigger event handlers and
        /// every CreateTask call in the scheduled-task poll.
        /// </summary>
        TaskManager _taskManager;

        ConnectedMachineManager _connectionManager;

        TaskMonitoring _taskMonitoring;

        Cleanup _cleanup;

        Notifications _notifications;

        DataAccess.Settings _settings;

        DataAccess.FindModelsDataAccess _findModelsDataAccess;

        ServerUrl _serverUrl;

        /// <summary>
        /// Set at the start of each scheduled-task poll, after the schedules have been queried.
        /// </summary>
        private DateTime _lastPopulatedScheduledTaskQuery = DateTime.Now;

        /// <summary>
        /// Watermark for change requests. It starts at construction time, so the first check only
        /// picks up requests dated after this object was built.
        /// </summary>
        private DateTime _lastChangeRequestReview = DateTime.Now;

        static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by the scheduled-task and connection handlers. A success in either one resets the
        /// count that the other one also increments.
        /// </summary>
        ExceptionCounts _exceptionCounter = new ExceptionCounts();

        public double AlertInterval
        {
            get { return _alertInterval; }
            set { _alertInterval = value; }
        }

        public double AlertNotifyInterval
        {
            get { return _alertNotifyInterval; }
            set { _alertNotifyInterval = value; }
        }

        public double ChangeRequestInterval
        {
            get { return _changeRequestInterval; }
            set { _changeRequestInterval = value; }
        }

        public int OldTaskServerCleanup
        {
            get
            {
                return _oldTaskServerLimit;
            }
            set
            {
                _oldTaskServerLimit = value;
            }
        }

        /// <summary>
        /// The setter turns an exact value of 24 into 23.2. Any other value is stored unchanged.
        /// </summary>
        public double TimeSummaryTimerInterval
        {
            get { return _taskTimeSummaryTimerInterval; }
            set
            {
                if (value == 24)
                {
                    _log.Info("Temporarily override default TimeSummaryTimerInterval");
                    _taskTimeSummaryTimerInterval = 23.2;
                }
                else
                {
                    _taskTimeSummaryTimerInterval = value;
                }
            }
        }

        public string BaseUrl
        {
            get
            {
                if (_serverUrl == null)
                    return "http://" + Environment.MachineName;

                return _serverUrl.ServerBaseURL;
            }
        }

        public static ScheduleManager Instance { get; private set; }

        /// <summary>
        /// Half-width of the time-of-day window that checkScheduledTasks queries. With 30, a poll
        /// at 10:00 considers schedule times strictly between 09:30 and 10:30.
        /// </summary>
        private double _minutesOfTaskSchedulesToCheck = 30;
        /// <summary>
        /// Maps a schedule Id to the time a poll began creating its tasks. An entry makes later
        /// polls skip that schedule for up to an hour.
        /// </summary>
        private Dictionary<int, DateTime> _scheduledTasksInSession = new Dictionary<int, DateTime>();
        public ScheduleManager(string server, string connStr)
        {
            // Instance is assigned before buildContext runs, so it is already set even if the rest
            // of construction throws.
            Instance = this;

            _log.Info("*******************************************************************");
            _log.Info("Initializing ScheduleManager. Server=" + server);
            _log.Info("*******************************************************************");

            _server = server;

            string user = WindowsIdentity.GetCurrent().Name;
            _log.Info("Service UserId: " + user);

            // buildContext has to come before the ServerUrl line, because ServerUrl needs the
            // _settings instance that buildContext creates.
            buildContext(connStr);

            _serverUrl = new ServerUrl(_settings);
        }

        /// <summary>
        /// Must run after the constructor, because Notifications, Cleanup and TaskMonitoring all
        /// take _settings and _taskManager from buildContext. Objects are created in dependency
        /// order: Notifications before Cleanup, which receives it.
        /// </summary>
        public void Start()
        {
            _log.Debug("Starting Schedule Task Timers...");

            // 27,000 ms means the scheduled-task poll runs about every 27 seconds, well inside the
            // 30-minute query window.
            _scheduleTimer = new Timer(27000);
            _scheduleTimer.Elapsed += new ElapsedEventHandler(onTimerElapsed);
            _scheduleTimer.Start();

            // This timer is never stopped in its handler. System.Timers.Timer defaults to
            // AutoReset true, so once started it keeps firing every 67 seconds.
            _connectionTimer = new Timer(67000);
            _connectionTimer.Elapsed += new ElapsedEventHandler(_connectionTimer_Elapsed);
            if (RevitServerInfo.IsAnyRevitServerInstalled())
                _connectionTimer.Start();
            else
                _log.Info("NOTE: No Revit Servers installed, so no VPN connection polling will be done...");

            _notifications = new Notifications(_dbConnectionString,
                _settings,
                _settings.Get("Smtp From Email", "notifications@mail.example"),
                _settings.Get("Email Template Folder", @"C:\inetpub\wwwroot\CentralAdministrator\EmailTemplates\"));

            _cleanup = new Cleanup(_dbConnectionString, _settings, _notifications);

            _taskMonitoring = new TaskMonitoring(_dbConnectionString, _settings, _taskManager);
            // 15.5 minutes converted to milliseconds.
            _taskMonitorTimer = new Timer(ScheduleTimeUtils.MinToMS(15.5));
            _taskMonitorTimer.Elapsed += _taskMonitorTimer_Elapsed;
            _taskMonitorTimer.Start();

            
            int hour;
            // The setting holds an hour of the day, with "6" as the default.
            string timeForMetricSummary = _settings.Get("Metric Summary Time", "6");
            hour = 6;
            // A failed TryParse sets hour to 0, so it is set back to 6 here. A parsed value
            // outside 0 to 23 makes the DateTime constructor throw, and the catch below then logs
            // it and leaves the metric timer uncreated.
            if (!Int32.TryParse(timeForMetricSummary, out hour))
            {
                _log.Warn("Unable to find valid metric summary time.  Please make sure it is a hour (0-23).  Using default: 6 am");
                hour = 6;
            }
            try
            {
                DateTime now = DateTime.Today;
                // Builds today's date at the configured hour. With hour 6, the first interval is
                // the milliseconds ScheduleTimeUtils reports until that 06:00 point. The handler
                // later switches the timer to 24 hours.
                double interval = ScheduleTimeUtils.GetMilliSecsToNextDateTime(new DateTime(now.Year, now.Month, now.Day, hour, 0, 0), "metric summary");

                _metricSummarySPTimer = new Timer(interval);
                _metricSummarySPTimer.Elapsed += _metricSummarySPTimer_Elapsed;
                _metricSummarySPTimer.Start();
            }
            catch (Exception excp)
            {
                _log.Error("Unable to setup Metric Summary Procedure timer!", excp);
            }

            try
            {
                DateTime now = DateTime.Today;
                // Same pattern as the metric timer, but aimed at 21:00 today, for the space
                // programming snapshot.
                double interval = ScheduleTimeUtils.GetMilliSecsToNextDateTime(new DateTime(now.Year, now.Month, now.Day, 21, 0, 0), "space programming snapshot");
                _log.Info("Start snapshot timer in: " + Math.Round(interval, 2, MidpointRounding.AwayFromZero).ToString() + " ms.");
                _spaceProgrammingSnapshotTimer = new Timer(interval);
                _spaceProgrammingSnapshotTimer.Elapsed += _spaceProgrammingSnapshot_Elapsed;
                _spaceProgrammingSnapshotTimer.Start();
            }
            catch (Exception excp)
            {
                _log.Error("Unable to setup Space Planning Snapshot timer!", excp);
            }

            try
            {                
                _log.Info("Cleaning up old tasks on startup...");
                // The finished-task cleanup runs on a thread-pool task, so Start doesn't wait for
                // it. Exceptions thrown inside the task never reach this catch.
                System.Threading.Tasks.Task.Run(() =>
                {
                    _cleanup.CleanupDatabaseFinishedTaskInformation();
                });
            }
            catch(Exception excp)
            {
                _log.Error("Error validating index projects on startup.", excp);
            }


            // One week in milliseconds: 7 × 24 × 60 × 60 × 1000 = 604,800,000. The value is a
            // double literal, so the product can't overflow int.
            _cleanupOnceAWeek = new Timer(7 * 24 * 60 * 60 * 1000d);
            _cleanupOnceAWeek.Elapsed += _cleanupOnceAWeek_Elapsed;
            _cleanupOnceAWeek.Start();

            _cleanupOnceADay = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _cleanupOnceADay.Elapsed += _cleanupOnceADay_Elapsed;
            _cleanupOnceADay.Start();

            _changeRequestTimer = new Timer(ScheduleTimeUtils.MinToMS(_changeRequestInterval));
            _changeRequestTimer.Elapsed += _changeRequestTimer_Elapsed;
            _changeRequestTimer.Start();

            // 0.1 hour means the first summary runs 6 minutes (360,000 ms) after Start. The
            // handler then stretches the interval to TimeSummaryTimerInterval.
            _taskTimeSummaryTimer = new Timer(ScheduleTimeUtils.HourToMS(0.1));
            _taskTimeSummaryTimer.Elapsed += _taskTimeSummaryTimer_Elapsed;
            _taskTimeSummaryTimer.Start();

            _rebuildReportIndexSPTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _rebuildReportIndexSPTimer.Elapsed += _rebuildReportIndexSPTimer_Elapsed;
            _rebuildReportIndexSPTimer.Start();

            // SelvaTiaBackupManager is initialized with the connection string before its timer is
            // created, so the first backup call finds it set up.
            SelvaTiaBackupManager.Initialize(_dbConnectionString);
            _selvaTiaBackupTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _selvaTiaBackupTimer.Elapsed += _selvaTiaBackupTimer_Elapsed;
            _selvaTiaBackupTimer.Start();

            // Every three hours the alerts are re-initialized and a trigger manager is created if
            // one is missing.
            _eventsSetupTimer = new Timer(ScheduleTimeUtils.HourToMS(3));
            _eventsSetupTimer.Elapsed += _eventsSetupTimer_Elapsed;
            _eventsSetupTimer.Start();

            if (_alertInterval > 0)
            {
                // Always offset the AlertMgr relative to Exceptions
                _healthTimer = new Timer((_alertInterval * 60 + 20) * 1000);
                // With the default 30 minutes, the interval is (30 × 60 + 20) × 1000 = 1,820,000
                // ms, which is 20 seconds past each half hour.
                _healthTimer.Elapsed += new ElapsedEventHandler(_healthTimer_Elapsed);
                _healthTimer.Start();
            }
            else
            {
                _log.Info("Health Timer disabled by configuration");
            }


            _autoTagCreateTimer = new Timer(ScheduleTimeUtils.OnceADayInMS);
            _autoTagCreateTimer.Elapsed += _autoTagCreateTimer_Elapsed;
            _autoTagCreateTimer.Start();

            // TwiceADayInMS makes the main-server sync run every half day. The startup actions run
            // it once up front as well.
            _mainServerSyncTimer = new Timer(ScheduleTimeUtils.TwiceADayInMS);
            _mainServerSyncTimer.Elapsed += _mainServerSynchTimer_Elapsed;
            _mainServerSyncTimer.Start();

            // Runs once, 15 seconds after Start. Its handler stops the timer and never restarts
            // it.
            _startupActionsTimer = new Timer(15 * 1000);
            _startupActionsTimer.Elapsed += _startupActionsTimer_Elapsed;
            _startupActionsTimer.Start();

            _log.Debug("Starting Schedule Task Timers...Done");
        }

        private void _spaceProgrammingSnapshot_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first and restarting in finally keeps a slow run from overlapping the next
            // one. It also means each interval is counted from the end of the previous run.
            _spaceProgrammingSnapshotTimer.Stop();

            try
            {
                ProjectSettingsService projService = new ProjectSettingsService(_dbConnectionString);
                // The plugin check is made on every run, before any data is built or sent.
                if (!projService.ProjectPluginExists("Space Programming", "Space Planning"))
                {
                    _log.Info("Space programming is not a valid installed plugin. Monitoring will for snapshots will no longer continue.");
                    // Do not restart the service.
                    return;
                }

                // Reinitialize snapshot timer after sending data
                double newInterval = TimeSpan.FromHours(24).TotalMilliseconds;

                // Every 24 hours.
                if (Math.Abs(_spaceProgrammingSnapshotTimer.Interval - newInterval) > 1)
                {
                    // Only the first, aligned interval differs from 24 hours. The one-millisecond
                    // tolerance keeps a matching double interval from being reset again.
                    _log.Info("Resetting metric summary timer to new interval: " + newInterval.ToString());
                    ScheduleTimeUtils.SetInterval(_spaceProgrammingSnapshotTimer, "Space Programming Snapshot Timer", newInterval);
                }

                // Generate data and send off.
                var spaceProgrammingSnapshot = new HostApi.SpaceProgramming(_dbConnectionString, new HostApiSettings(_settings));
                // Snapshot data is built from the database and sent using host API settings taken
                // from _settings.
                spaceProgrammingSnapshot.Send();
            }
            catch (Exception excp)
            {
                _log.Warn("Error sending space Programming snapshot: " + excp.Message + "!");
            }
            finally
            {
                _spaceProgrammingSnapshotTimer.Start();
            }
        }

        private void _mainServerSynchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stop sits inside the try, and Start in finally, so the sync timer restarts even
                // if the controller throws.
                _mainServerSyncTimer.Stop();

                MainServerSynchController synchCont = new MainServerSynchController(_dbConnectionString);
                synchCont.Synchronize();
            }
            catch (Exception excep)
            {
                _log.Error("Error in main server project synch callback", excep);
            }
            finally
            {
                _mainServerSyncTimer.Start();
            }
        }

        private void _taskMonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // There is no catch here. If Monitor throws, it isn't logged by this handler, but
            // finally still restarts the timer.
            _taskMonitorTimer.Stop();
            try
            {
                if (_taskMonitoring != null)
                {
                    _log.Info("Checking tasks that are stalled in monitor");
                    _taskMonitoring.Monitor();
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
                // Both cleanups run in sequence, so an exception in CleanupUnusedModels skips
                // AutoDeactivateInactiveProjects for that day.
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
            // RebuildReportIndex catches its own exceptions, so the restart line is always reached
            // without a try/finally.
            RebuildReportIndex();
            _rebuildReportIndexSPTimer.Start();
        }

        private void _selvaTiaBackupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Info("SelvaTia Backup timer event...");
                // This timer isn't stopped, and with AutoReset it fires again each day. The user
                // comes from SetDalrafenAdminInfo and is null if that method was never called.
                SelvaTiaBackupManager.RunSelvaTiaBackup(_dalrafenUser);
                _log.Info("SelvaTia Backup timer event Completed");
            }
            catch (Exception excep)
            {
                _log.Error("Error running selvatia backup", excep);
            }
        }

        private void _taskTimeSummaryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _taskTimeSummaryTimer.Stop();

            // updateTaskTimeSummary catches its own exceptions, so the timer is always restarted
            // below.
            updateTaskTimeSummary();

            // After running once, reset the timer for once per day
            if (_taskTimeSummaryTimer.Interval < ScheduleTimeUtils.HourToMS(_taskTimeSummaryTimerInterval))
            {
                // The first run happens at 0.1 hour. This branch then raises the interval to
                // TimeSummaryTimerInterval hours, and later runs skip it because the interval is
                // no longer smaller.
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


        /// <summary>
        /// Reads four auto-tag switches from settings, each defaulting to true, and passes them to
        /// the AutoTagCreator factory. Any exception is logged and goes no further, so the daily
        /// timer and the startup actions can call this without their own handling.
        /// </summary>
        private void collectAutoTags()
        {
            try
            {
                bool settingEnableAutoTag_Type = _settings.GetBool("Auto Tag Project Type", true);
                bool settingEnableAutoTag_Revit = _settings.GetBool("Auto Tag Revit Version", true);
                bool settingEnableAutoTag_Office = _settings.GetBool("Auto Tag Office", true);
                bool settingEnableAutoTag_Project = _settings.GetBool("Auto Tag New Projects", true);

                var autoTagger = AutoTagCreator.GetAutoTagCreator(_dbConnectionString, settingEnableAutoTag_Type,
                                            settingEnableAutoTag_Revit, settingEnableAutoTag_Office, settingEnableAutoTag_Project);
                autoTagger.CheckForTags();
            }
            catch (Exception excp)
            {
                _log.Error("Exception during collection of AutoTagging", excp);
            }
        }

        /// <summary>
        /// Must be called for alert work to happen at all, since every timer path checks AlertMgr
        /// for null. It uses the current AlertInterval, so set that first.
        /// </summary>
        public void InitAlertMgr(List<MeasurementConfig> measurements)
        {
            AlertMgr = new AlertMgr(_dbConnectionString, _alertInterval, _settings);
            if (AlertMgr != null)
            {
                // InitAlerts runs before the central health measurements are added. The startup
                // actions and the events timer call InitAlerts again later.
                AlertMgr.InitAlerts();

                AlertMgr.AddCentralHealthMeasurements(measurements);
            }
        }

        private void _metricSummarySPTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The startup actions also call this handler directly. That call stops the timer,
            // switches it to 24 hours from that moment, and restarts it.
            _metricSummarySPTimer.Stop();

            // Reinitialize metric summary timer after summarizing
            double newInterval = TimeSpan.FromHours(24).TotalMilliseconds;

            // Every 24 hours.
            if (Math.Abs(_metricSummarySPTimer.Interval - newInterval) > 1)
            {
                // After the first aligned run, the daily interval replaces the time-to-next-hour
                // interval. Later runs match within 1 ms and skip this branch.
                _log.Info("Resetting metric summary timer to new interval: " + newInterval.ToString());
                ScheduleTimeUtils.SetInterval(_metricSummarySPTimer, "Metrics Timer", newInterval);
            }

            try
            {
                var metricSummary = new HostApi.ModelMetricSummary(new HostApiSettings(_settings));
                // BuildSummary returns false on failure. The details are not available here, so
                // only a pointer to the webservices log is written.
                if (!metricSummary.BuildSummary())
                {
                    _log.Error("Exception during refresh of Metrics Summaries Request. Check webservices log for more information.");
                }
            }
            finally
            {
                _metricSummarySPTimer.Start();
            }
        }

        /// <summary>
        /// Rebuilds the task time summary table in two steps. Existing rows are cleared first, then
        /// new summaries are added.
        /// </summary>
        private void updateTaskTimeSummary()
        {
            try
            {
                _log.Info("Updating for Task Time Summary...");
                var taskSummary = new DataAccess.TaskTimeSummaryDataAccess(_dbConnectionString);

                DateTime startTime = DateTime.Now;

                // Clear out old data
                if (!taskSummary.CleanExisting())
                {
                    // If the clear fails, the method returns before adding, so stale and new rows
                    // are never mixed. A failed add is only warned about, and the run time is
                    // still logged.
                    _log.Warn("Unable to cleanup existing task time summary table.");
                    return;
                }

                if (!taskSummary.AddTimeSummariesSql())
                {
                    _log.Warn("Unable to add task time summaries to database.");
                }
                TimeSpan runTime = (DateTime.Now - startTime);
                _log.InfoFormat("Update task summary information for all projects {0} minutes.", runTime.TotalMinutes);
            }
            catch (Exception excp)
            {
                _log.Error("Updating for Task Time Summary", excp);
            }
        }

        private void _changeRequestTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Info("Checking for Change Requests...");

                // The data context is disposed when the check ends, and every query below,
                // including the recipient lookup, runs inside it.
                using (var context = new TaskDataClassesDataContext(_dbConnectionString))
                {
                    var currentRequests = context.ModelChangeRequests.Where(r => r.Status == "Created" && r.RequestDate > _lastChangeRequestReview).ToList();
                    // The watermark moves forward as soon as the query runs, before any email is
                    // sent. Requests in a project with no recipients, or whose email fails, are
                    // not picked up again later.
                    _lastChangeRequestReview = DateTime.Now;
                    if (currentRequests.Count == 0)
                    {
                        _log.Info("There are no new Model Change Requests.");
                        return;
                    }

                    _log.InfoFormat("There are {0} new model change requests...", currentRequests.Count);

                    // Requests are grouped by ProjectId, so each project gets one email listing
                    // all of its new requests.
                    var groupedRequests = currentRequests.GroupBy((c) => { return c.ProjectId; }).ToDictionary((g) => { return g.Key; }, (g) => { return g.ToList(); });
                    foreach (var project in groupedRequests)
                    {
                        var receivers = getChangeRequestNotifiers(context, project.Key);
                        _log.Info("Sending email about " + project.Value.Count.ToString() + " change requests to " + receivers.Count.ToString() + " users on project " + project.Key.ToString());
                        // A project with no change-request editors is logged with 0 users and then
                        // skipped.
                        if(receivers.Count == 0)
                        {
                            continue;
                        }

                        // Maps each model's ref id to its name for this project. A repeated id
                        // keeps the last name, because the indexer overwrites rather than throws.
                        var modelMap = new Dictionary<int, string>();
                        foreach (var model in context.RevitServerModels.Where((m) => m.ProjectId == project.Key))
                        {
                            modelMap[model.GetModelRefId()] = model.GetName();
                        }

                        _notifications.SendChangeRequestEmail(project.Value, _serverUrl.ServerBaseURL, receivers, modelMap, _settings);
                    }
                    _log.Info("Change Request Notification: Completed.");
                }
            }
            catch (Exception excp)
            {
                _log.Error("Error during ChangeRequest Timer Callback", excp);
            }
        }

        /// <summary>
        /// These are actions that should wait for certain timers to first initiate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _startupActionsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each step below has its own try/catch, so a failure in one step is logged and the
            // rest still run, in this order.
            _log.Info("Performing Startup Actions...");
            _startupActionsTimer.Stop();

            try
            {
                if (AlertMgr != null)
                {
                    AlertMgr.StartMeasurementBundles();
                }
            }
            catch (Exception excp)
            {
                _log.Error("Exception starting measurement bundles", excp);
            }

            // Set the overall server task limits and info before any tasks are started
            try
            {
                // The startup timer fires at 15 seconds and the schedule timer at 27 seconds, so
                // this step begins before the first scheduled-task poll.
                _taskManager.InitializeServerInfo();
            }
            catch (Exception excp)
            {
                _log.Error("Exception initializing task manager server info", excp);
            }

            try
            {
                _cleanup.CleanupUnusedModels(_server);
            }
            catch (Exception excp)
            {
                _log.Error("Exception Cleaning up used models", excp);
            }

            try
            {
                _log.Info("Running Metric Summary on startup");
                // This goes through the same handler as the daily timer, so it also applies the
                // 24-hour interval change.
                _metricSummarySPTimer_Elapsed(sender, e);
            }
            catch (Exception excp)
            {
                _log.Error("Exception running metric summary.", excp);
            }

            try
            {
                _log.Info("Cleaning up old task servers...");
                _cleanup.CleanupOldTaskServers(_oldTaskServerLimit);
            }
            catch (Exception excp)
            {
                _log.Error("Exception in task server cleanup.", excp);
            }

            try
            {
                // Always clean up now Remotes, since they can get duplicated during renames
                // Clean up duplicate remote models and folders
                _log.Info("Cleaning up duplicated RemoteProjects...");
                // The weekly and daily cleanup timers don't call this, so duplicate remotes are
                // removed only during startup.
                _cleanup.CleanupDuplicateRemotes();
            }
            catch (Exception excp)
            {
                _log.Error("Error cleaning up duplicate remote projects.", excp);
            }

            // Now Check for monitor health for Exceptions and VPN timers
            if (AlertMgr != null)
            {
                // This InitAlerts call is not wrapped in try/catch. An exception here ends the
                // startup actions, and the auto-tag, sync, index validation and trigger steps are
                // skipped.
                AlertMgr.InitAlerts();
            }

            try
            {
                collectAutoTags();
            }
            catch (Exception excp)
            {
                _log.Error("Error adding autotags.", excp);
            }

            try
            {
                // This one-off sync is separate from the twice-daily sync timer.
                _log.Info("Upfront main server project synch...");
                // Do synchronizations up front on startup
                MainServerSynchController synchCont = new MainServerSynchController(_dbConnectionString);
                synchCont.Synchronize();
            }
            catch (Exception excep)
            {
                _log.Error("Error with main server project synch", excep);
            }

            try
            {
                _log.Info("Validating Index Projects on startup...");
                ValidateIndexProjects();
            }
            catch (Exception excp)
            {
                _log.Error("Error validating index projects on startup.", excp);
            }

            // Initialize Trigger Manager
            try
            {
                _log.Info("Initializing Trigger Manager on startup...");
                // On a failure here, the events timer and CheckForWebTriggers will try again
                // later, since the trigger manager stays null.
                initializeTriggerManager();
            }
            catch (Exception excp)
            {
                _log.Error("Error initializing trigger manager on startup.", excp);
            }


            _log.Info("Done with startup actions.");

        }

        public bool TestChangeRequestEmails(List<ModelChangeRequest> requests, List<RevitUser> users, IDictionary<int, string> models)
        {
            // Sends through the same Notifications path and server URL as the timer, using the
            // requests, users and model map the caller supplies.
            return _notifications.SendChangeRequestEmail(requests, _serverUrl.ServerBaseURL, users, models, _settings);
        }

        /// <summary>
        /// Stores the user as given. A non-empty password is decrypted with KEYSTORE and kept in
        /// plain form in _dalrafenPassword. A null or empty password is stored unchanged.
        /// </summary>
        public void SetDalrafenAdminInfo(string user, string encryptedPass)
        {
            _dalrafenUser = user;
            _dalrafenPassword = encryptedPass;
            if (!string.IsNullOrEmpty(_dalrafenPassword))
            {
                _dalrafenPassword = EncryptionHelper.Decrypt(encryptedPass, KEYSTORE, true);
            }
        }
        
        public static void TestDalrafenAuthentication(string server, bool useSSL, string user, string encryptedPass)
        {
            try
            {
                // The security service comes from the factory for the given server and SSL flag.
                var securityService = Dalrafen.ServiceFactory.GetSecurity(server, useSSL);
                string passwordHash = EncryptionHelper.Decrypt(encryptedPass, KEYSTORE, true);
                // The stored value is decrypted with KEYSTORE and then re-encrypted with
                // KEYTRANSMIT, so only the KEYTRANSMIT form is passed to the sign-in call.
                string encryptedHash = EncryptionHelper.Encrypt(passwordHash, KEYTRANSMIT, true);
                string sessionid = securityService.DalrafenSignIn(user, encryptedHash, Environment.MachineName);
                if (string.IsNullOrEmpty(sessionid))
                {
                    // An empty or null session id counts as a failed sign-in and throws
                    // ApplicationException.
                    throw new ApplicationException("Invalid User/Password!");
                }
            }
            catch (Exception excp)
            {
                // Only the exception type and message are logged. The exception is then rethrown,
                // so the caller sees the original failure.
                _log.Error("Error while testing Dalrafen Authentication: " + excp.GetType().Name + ": " + excp.Message);
                throw;
            }
        }


        /// <summary>
        /// Null or empty input gives an empty string. Any other input goes through
        /// EncryptionHelper.Encrypt with KEYSTORE and the same true flag that the Decrypt calls
        /// use.
        /// </summary>
        public static string GetHash(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            return EncryptionHelper.Encrypt(input, KEYSTORE, true);
        }

        public void RebuildReportIndex()
        {
            // The check and the set of the static flag are separate statements on separate lines.
            if (isIndexBuildRunning)
            {
                _log.Info("Skipping index rebuild because it is already running.");
                return;
            }

            try
            {
                // On shutdown the method returns from inside the try, and finally still clears the
                // flag.
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                isIndexBuildRunning = true;
                _log.Info("Building Report Index...");
                // A fresh data access object is made for each rebuild, with the current
                // IndexRebuildTimeout.
                var buildIndex = new DataAccess.BuildReportIndexDataAccess(_dbConnectionString, _indexRebuildTimeout);

                DateTime startTime = DateTime.Now;
                if (!buildIndex.BuildReportIndex())
                {
                    _log.Warn("Unable to build report index in database.");
                }
                
                TimeSpan runTime = (DateTime.Now - startTime);
                // TotalMinutes is a fractional double, for example 2.5 for a run of two and a half
                // minutes.
                _log.InfoFormat("Building reporting index information took {0} minutes.", runTime.TotalMinutes);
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

        /// <summary>
        /// Follows the same shutdown check, timing and logging pattern as RebuildReportIndex, but
        /// without the running flag, so calls can overlap. The elapsed minutes are cast to int, so
        /// 2.9 is logged as 2.
        /// </summary>
        public void ValidateIndexProjects()
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                _log.Info("Validating Index Projects...");
                var buildIndex = new DataAccess.BuildReportIndexDataAccess(_dbConnectionString, _indexRebuildTimeout);

                DateTime startTime = DateTime.Now;
                if (!buildIndex.ValidateIndexProjects())
                {
                    _log.Warn("Unable to validate index projects in database.");
                }

                TimeSpan runTime = (DateTime.Now - startTime);
                _log.InfoFormat("Validating Index Projects information took {0} minutes.", (int)runTime.TotalMinutes);
            }
            catch (Exception ex)
            {
                _log.Error("Error Validating Index Projects!", ex);
            }
        }

        /// <summary>
        /// Re-reads the settings and rebuilds the email configuration. Timer intervals set in Start
        /// are not changed.
        /// </summary>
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

        /// <summary>
        /// Called by the constructor and by the exception-recovery delegates. It replaces
        /// _settings, _findModelsDataAccess, _taskManager and _connectionManager, while the objects
        /// built in Start keep the instances they were given.
        /// </summary>
        private void buildContext(string conn)
        {
            _dbConnectionString = conn;
            // Only the masked form of the connection string is logged. The real string is kept in
            // _dbConnectionString.
            string cleaned = cleanConnection(conn);
            _log.Info("Connecting to Database: " + cleaned);

            _settings = new DataAccess.Settings(_dbConnectionString, true);
            _findModelsDataAccess = new DataAccess.FindModelsDataAccess(_dbConnectionString);

            // Email settings are read from the new _settings, so on a rebuild they reflect
            // whatever the database now holds.
            updateEmailSettings();

            _log.Debug("Initializing Task Manager");
            _taskManager = new TaskManager(_dbConnectionString, _settings, true);

            _log.Debug("Initializing Connected Machine Manager");
            _connectionManager = new ConnectedMachineManager(_dbConnectionString, _settings);
            _log.Info("Build Context Initialization Completed");
        }

        private string cleanConnection(string connStr)
        {
            // Don't log the password
            string[] parts = connStr.Split(';');
            // If both PASSWORD and PWD appear, the last one found is the value that gets masked.
            string password = null;
            foreach (var kvp in parts)
            {
                // The split limit of 2 keeps any '=' inside the value. Example: "Server=s;Pwd=a=b"
                // gives the value "a=b" and the output "Server=s;Pwd=***hidden****".
                string[] kvPair = kvp.Split(new[] { '=' }, 2);
                // Pairs whose key is PASSWORD or PWD, in any case, are found; the value is
                // everything after the first '='.
                // Every occurrence of that value in the string is masked, wherever it appears.
                if (kvPair.Length == 2 && (kvPair[0].Trim().ToUpper() == "PASSWORD" || kvPair[0].Trim().ToUpper() == "PWD"))
                {
                    password = kvPair[1];
                }
            }
            // With no password key, or an empty value, the string is returned unchanged. This also
            // keeps Replace from being called with an empty string.
            if (string.IsNullOrEmpty(password))
                return connStr;

            return connStr.Replace(password, "***hidden****");
        }
 
        /// <summary>
        /// Handler for the 27-second scheduled-task poll.
        /// </summary>
        private void onTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // This return happens before Stop, and finally still calls Start, so the timer
                // keeps running during shutdown while each tick returns here.
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                // Stopping before checkScheduledTasks means a long poll holds back the next tick
                // instead of overlapping it.
                _scheduleTimer.Stop();
                _log.Debug("Checking Scheduled Tasks...");
                // Check any scheduled tasks
                checkScheduledTasks();


                // A successful poll resets the shared exception count.
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception ex)
            {
                _exceptionCounter.IncrExceptionCount();

                _log.Error("Exception in scheduled task timed callback", ex);

                // The delegate rebuilds the database-backed helpers from the current connection
                // string. ExceptionCounts decides when, or whether, it runs.
                _exceptionCounter.AddToExceptionList("Scheduled Task Check", ex, () =>
                {
                    string s = _dbConnectionString;
                    buildContext(s);
                });
            }
            finally
            {
                _scheduleTimer.Start();
            }
        }

        void _connectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // No Stop or Start here, so with AutoReset a slow Poll can overlap the next tick.
                if (Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }

                _log.Debug("Polling for local servers");
                _connectionManager.Poll();
                _exceptionCounter.ResetExceptionCount();
            }
            catch (Exception ex)
            {
                _exceptionCounter.IncrExceptionCount();

                _log.Error("Exception in connection manager timed polling", ex);

                // On failure the exception is counted and listed under "Local Server Connections",
                // with the same context-rebuild delegate as the scheduled-task poll.
                _exceptionCounter.AddToExceptionList("Local Server Connections", ex, () =>
                {
                    string s = _dbConnectionString;
                    buildContext(s);
                });
            }
        }

        /// <summary>
        /// Wired as the trigger handlers' error callback. A processing error tears the trigger
        /// manager down completely instead of retrying in place.
        /// </summary>
        private System.Threading.Tasks.Task Processor_ProcessErrorAsync(ProcessErrorEventArgs arg)
        {
            _log.Info("Removing Subscription Trigger Manager: " + arg);
            // If the manager is already null, nothing is torn down. The next
            // initializeTriggerManager call creates a new one.
            if (_triggerManager == null)
                return System.Threading.Tasks.Task.CompletedTask; // Done already, we'll wait for future creation
            
            _triggerManager.Stop();
            _triggerManager.Dispose();
            // Clearing the field is what lets the events timer, the startup actions or
            // CheckForWebTriggers build a replacement.
            _triggerManager = null;

            return System.Threading.Tasks.Task.CompletedTask;
        }

        private void _eventsSetupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _eventsSetupTimer.Stop();
            try
            {
                // The timer starts at three hours already, so this branch only acts if the
                // interval has been set lower somewhere else.
                if (_eventsSetupTimer.Interval < ScheduleTimeUtils.HourToMS(3))
                {
                    _log.Info("Resetting Events Setup Timer to once-per-three-hours");
                    ScheduleTimeUtils.SetInterval(_eventsSetupTimer, "Events Setup Timer", ScheduleTimeUtils.HourToMS(3));
                }               

                // AlertMgr schedules should synch up with the summary setup now
                if (AlertMgr != null)
                {
                    // InitAlerts and the trigger setup share this single try, so an InitAlerts
                    // exception also skips the trigger setup until the next three-hour tick.
                    AlertMgr.InitAlerts();
                }                

                // Initialize Trigger Manager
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
        /// Public entry for an outside request to set up triggers. It does nothing if a trigger
        /// manager already exists, and any error is logged, not thrown.
        /// </summary>
        public void CheckForWebTriggers()
        {
            try
            {
                _log.Info("Initializing Trigger Manager on Event from Host...");
                initializeTriggerManager();
            }
            catch (Exception excp)
            {
                _log.Error("Error initializing trigger manager on Event From Host.", excp);
            }
        }

        private void _healthTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _healthTimer.Stop();
            try
            {
                if (AlertMgr != null)
                {
                    // Synch runs only once InitAlertMgr has created the AlertMgr. Before that,
                    // each tick only restarts the timer.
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

        private List<RevitUser> getChangeRequestNotifiers(TaskDataClassesDataContext context, int projectId)
        {
            // Selects users holding the "Change Request Editor" role who are also either project
            // users or project administrators of the given project. The query runs inside the
            // caller's data context.
            return context.RevitUsers.Where(u => u.RevitUserRoles.Any((r) => r.UserRole.Type == "Change Request Editor")
                        && (u.ProjectRevitUsers.Any((p) => p.ProjectId == projectId) || u.ProjectAdministrators.Any((p) => p.ProjectId == projectId))).ToList();
        }

        /// <summary>
        /// Does nothing while a manager exists. Otherwise it creates one only when the subscription
        /// check passes, so an unsubscribed system leaves the field null and every later call
        /// repeats the check.
        /// </summary>
        private void initializeTriggerManager()
        {
            if (_triggerManager == null)
            {
                // The trigger API base URL comes from settings, with a placeholder default.
                var baseUrl = _settings.Get("IntegrationEventApi.BaseUrl", "https://triggers.example");
                var sub = new SubscriptionEvents(_dbConnectionString, baseUrl);
                if(sub.IsSubscribed())
                {
                    _log.Info("Starting Subscription Trigger Manager");

                    _triggerManager = new Telsavia.Tasks.IntegrationEvents.TriggerManager(sub.getSubscriptionConnection(),sub.getTenantId());
                    var ev = new IntegrationEvents.TriggerEventHandlers(_dbConnectionString, _taskManager);
                    // The error callback is attached before Start, so errors from the first
                    // processing already reach Processor_ProcessErrorAsync.
                    ev.ProcessErrorAsyncEvent = Processor_ProcessErrorAsync;
                    _triggerManager.Start(ev);
                }
            }
        }

        /// <summary>
        /// Finds the enabled timed schedules whose time of day falls within ±30 minutes of now and
        /// normalizes their NextRunTime. For each one that is due, it creates server, project or
        /// file tasks. It then advances NextRunTime by one day and submits all changes in one
        /// SubmitChanges.
        /// </summary>
        private void checkScheduledTasks()
        {
            // We check every X minutes, we only want to pull the next Y minutes of job targets
            DateTime now = DateTime.Now;

            // Get Project IDs were not currently paused
            var projService = new ProjectService(_dbConnectionString);
            // Active project ids are fetched once per poll, before the schedule query, and used to
            // filter project-scoped schedules.
            var activeProjects = projService.GetAllActiveProjects();

            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_dbConnectionString))
            {

                DateTime nowPlus = now.AddMinutes(_minutesOfTaskSchedulesToCheck);
                // Example: at 23:45, nowPlus is 00:15 on the next day and nowMinus is 23:15, so
                // the days differ and the window wraps past midnight.
                DateTime nowMinus = now.AddMinutes(-_minutesOfTaskSchedulesToCheck);
                //Check if this 30 minutes window spans into a new day
                bool diffDay = !(nowPlus.Day == nowMinus.Day);

                _log.Debug(string.Format("Querying for Scheduled Tasks for {0}", nowPlus.TimeOfDay));

                // When the window wraps, a time matches if it is after nowMinus or before nowPlus.
                // Otherwise it must lie between them. Both bounds are exclusive, and only enabled
                // schedules with the Timed option are kept.
                var scheduled_tasks = context.TaskSchedules.Where(s => (diffDay ? (nowMinus.TimeOfDay < s.ScheduleTime || s.ScheduleTime < nowPlus.TimeOfDay)
                                                                                : (nowMinus.TimeOfDay < s.ScheduleTime && s.ScheduleTime < nowPlus.TimeOfDay))
                                                                                    && s.Enabled && s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Timed.ToString()).ToList();

                // Clear out any project scoped tasks that are not enabled for tasking.
                scheduled_tasks = scheduled_tasks.Where(s => s.Scope.ToUpper().StartsWith("SERVER") ||
                                                                            activeProjects.Contains(s.ProjectId)).OrderBy((t) => t.Priority).ToList();
                 
                // Schedules scoped to "SERVER" (case-insensitive prefix) always pass. Other
                // schedules need an active project. The result is sorted by Priority, so
                // higher-priority schedules create tasks first.
                List <TaskSchedule> scheduletasks = scheduled_tasks.ToList();
                
                // Collects the Ids added to _scheduledTasksInSession during this pass, so only
                // those are removed at the end.
                List<int> scheduletaskids = new List<int>();
                _lastPopulatedScheduledTaskQuery = DateTime.Now;
                // Set whenever a schedule entity changes, so SubmitChanges runs only when there is
                // something to write.
                bool fNeedsSubmit = false;

                if (scheduletasks.Count > 0)
                {
                    _log.InfoFormat(("Querying {0} schedule tasks at processing start id: {1}..."), scheduletasks.Count, now);
                }

                foreach (TaskSchedule schedule in scheduletasks)
                {
                    // A schedule without a time can't be placed on a day, so it is skipped here
                    // and again in the run loop.
                    if (!schedule.ScheduleTime.HasValue)
                    {
                        _log.Info("Schedule time is null, skipping:  " + schedule.Name);
                        continue;
                    }

                    // First time configuration after a loss of NextRunTime?
                    if (!schedule.NextRunTime.HasValue)
                    {
                        // A missing NextRunTime is computed first, so the two checks below can
                        // safely read .Value.
                        schedule.UpdateNextRunTime();
                        _log.Debug("Set initial scheduled runtime: " + schedule.Name + " : " + schedule.NextRunTime);
                        fNeedsSubmit = true;
                    }


                    // Recalculate when the next run time should be if it's been changed
                    if (schedule.NextRunTime.Value.Hour != schedule.ScheduleTime.Value.Hours ||
                        schedule.NextRunTime.Value.Minute != schedule.ScheduleTime.Value.Minutes)
                    {
                        // If the hour or minute of NextRunTime no longer matches ScheduleTime, the
                        // schedule time was edited, so the run time is recomputed.
                        schedule.UpdateNextRunTime();
                        _log.Debug("Time has been changed: " + schedule.Name + " Next Runtime: " + schedule.NextRunTime);
                        fNeedsSubmit = true;
                    }

                    // The next runtime could be before the current date if someone manually re-enables it
                    if (schedule.NextRunTime.Value < DateTime.Today)
                    {
                        // A run time before midnight today would never become due inside the
                        // 15-minute limit below, so it is recomputed.
                        schedule.UpdateNextRunTime();
                        _log.Debug("Schedule for " + schedule.Name + " was out of date. Resetting to: " + schedule.NextRunTime);
                        fNeedsSubmit = true;
                    }
                }

                if (scheduletasks.Count > 0)
                {
                    _log.InfoFormat(("{0} Checked schedule tasks for next run time update completed for processing start id:  {1}"), scheduletasks.Count, now);
                }

                // Run the tasks that need to happen
                foreach (TaskSchedule schedule in scheduletasks)
                {
                    if (!schedule.ScheduleTime.HasValue)
                        continue;

                    // A schedule not yet due is left for a later poll. Polls run every 27 seconds,
                    // so a due time is normally seen within that window.
                    if (schedule.NextRunTime > now)
                        continue;

                    // Make sure the modified settings don't cause tasks to execute every day
                    if ((now - schedule.NextRunTime.Value).TotalMinutes > 15)
                        continue;

                    // Runs more than 15 minutes late are skipped: NextRunTime 08:00 polled at
                    // 08:10 proceeds, while the same one polled at 08:20 does not and keeps its
                    // NextRunTime.
                    _log.InfoFormat("Task Schedule: {0}-{1} Next Runtime is {2} (now?)", schedule.Id, schedule.Name, schedule.NextRunTime);

                    // The -5 argument allows for early polls. A null result is logged but is still
                    // passed to ScheduledToday, which makes the final decision.
                    DateTime? nextDateTime = schedule.GetNextDateTime(-5); // Subtract 5 minutes since poller might poll early
                    if (!nextDateTime.HasValue)
                    {
                        _log.Error("GetNextDateTime schedule calculation is not returning a valid date time for " + schedule.ToString());
                    }

                    if (!schedule.ScheduledToday(nextDateTime, now, m => _log.Error(m)))
                    {
                        _log.Info("=> " + schedule.Name + "- Not really scheduled for today?");
                        continue;
                    }

                    // Could be another thread already processing this item?
                    DateTime dtProcessInSession;
                    // An entry younger than one hour skips the schedule. An older entry has its
                    // time refreshed, and the schedule runs again.
                    if (_scheduledTasksInSession.TryGetValue(schedule.Id, out dtProcessInSession))
                    {
                        if ((now - dtProcessInSession).TotalHours > 1)
                        {
                            _log.Info("Running task " + schedule.Name + " has processed too long.  Resetting time.");
                            _scheduledTasksInSession[schedule.Id] = now; // Updated time, can be removed later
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

                    // Only Ids that reach task creation are recorded for removal at the end of the
                    // pass.
                    scheduletaskids.Add(schedule.Id);

                    ProjectsDataAccess projectAccess = new ProjectsDataAccess(_dbConnectionString);

                    string revitVersion = null;
                    // Server, Project and File scopes create tasks. Any other scope value creates
                    // nothing but still has its NextRunTime advanced below.
                    Task.TaskScopeEnum taskScope = schedule.GetScope();
                    switch (taskScope)
                    {
                        // Server scope
                        case Task.TaskScopeEnum.Server:
                            // The false argument marks this as a scheduled task rather than one
                            // created by a trigger.
                            ScheduleManager.CreateServerTask(_taskManager, schedule, false);
                            break;

                        // One or more whole projects
                        case Task.TaskScopeEnum.Project:
                            // Get the list of project IDs:
                            var project = projectAccess.GetProject(schedule.ProjectId);

                            // With OnlyOnChange, the project task runs if it has never run, or if
                            // the schedule was modified at or after the last run. Otherwise the
                            // project's models decide.
                            if (schedule.OnlyOnChange)
                            {
                                var lastRanTime = _taskManager.getLastTimeRanUTC(schedule, null);
                                if (!lastRanTime.HasValue)
                                {
                                    _log.Info("Only On Change: Running Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": last ran value is null");
                                }
                                else if (schedule.LastModified >= lastRanTime.Value)
                                {
                                    _log.Info("Only On Change: Running Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": schedule has modified " +
                                                    schedule.LastModified + " since last run on " + lastRanTime.Value);
                                }

                                // Skips when no project model changed since the last run.
                                // Enumerable.All returns true for an empty sequence, so a project
                                // with no models is also skipped.
                                if (lastRanTime.HasValue && schedule.LastModified < lastRanTime.Value)
                                {
                                    // If the start/end dates span a range where there is no task at all, then don't run it (task should run once for the entire range if models change?)
                                    if (context.RevitServerModels.Where(rsm => rsm.ProjectId == schedule.ProjectId).All((rsm) => rsm.LastModified < lastRanTime.Value))
                                    {
                                        _log.Info("Only On Change: Skipping Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": No models were modified since last run on " +
                                                        lastRanTime.Value);
                                        continue;
                                    }
                                    else
                                    {
                                        _log.Info("Only On Change: Running Scheduled Task: " + schedule.Name + " / Project: " + project?.Name + ": files were modified since the last run on " + 
                                                    lastRanTime.Value);
                                    }
                                }
                            }

                            // The version comes from the project, and it is null if the project
                            // wasn't found.
                            revitVersion = project?.GetRevitVersion();
                            _log.Info("Revit Version: " + revitVersion);

                            // A single spec built from the project target. The creator type is
                            // Scheduled and the project's version is attached.
                            var projTaskCreateRslt = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(taskScope, schedule.GetProjectTarget(project))
                                .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Scheduled).SetRevitVersion(revitVersion));
                            if (projTaskCreateRslt == null || projTaskCreateRslt.Count < 1)
                                _log.Error("Something is very wrong here... Create task did not create a project task.");
                            else
                                _log.Info(string.Format("=> Created {0} Project tasks...", projTaskCreateRslt.Count));

                            break;

                        // An individual file
                        case Task.TaskScopeEnum.File:

                            // File scope needs the project to resolve targets. Without it, the
                            // schedule creates nothing, but NextRunTime is still advanced.
                            var project2 = projectAccess.GetProject(schedule.ProjectId);
                            if (project2 != null)
                            {
                                // Check all the models that fall into this category to determine the work
                                _log.Debug("Checking Models that match target: " + schedule.Target);

                                // Models are matched against the schedule's target list and task
                                // type, then ordered by priority so the most urgent files are
                                // tasked first.
                                var matchingModels = _findModelsDataAccess.GetModelsMatchingTarget(project2, new DataAccess.FileBasedTargets(new DataAccess.FileListTarget() { Targets = schedule.Target }), schedule.TaskType);
                                if(matchingModels != null)
                                {
                                    matchingModels = matchingModels.OrderBy((m) => m.Priority).ToList();

                                    _log.Info("Task: " + schedule.Name + ": Creating tasks for " + matchingModels.Count + " models.");

                                    foreach (var modelItem in matchingModels)
                                    {
                                        // Per model, with OnlyOnChange: an unchanged model is
                                        // skipped unless the schedule was modified after the last
                                        // run. Changed models and models that never ran are always
                                        // tasked.
                                        if (schedule.OnlyOnChange)
                                        {
                                            // The last run time is looked up per schedule and
                                            // model, so one model's run doesn't hide another
                                            // model's changes.
                                            var lastRanTime = _taskManager.getLastTimeRanUTC(schedule, modelItem);
                                            if (lastRanTime.HasValue)
                                            {
                                                // If the model wasn't changed, skip tasking it
                                                if (modelItem.LastModified < lastRanTime.Value)
                                                {
                                                    // Even if the model wasn't changed, force it to run if the task was updated after the last run
                                                    if (schedule.LastModified > lastRanTime.Value)
                                                    {
                                                        _log.Info("Only On Change: NOT Skipping Task: " + schedule.Name + " for model: " + modelItem.Path + " because the task has been updated (" +
                                                                    schedule.LastModified + ") after the last run: " + lastRanTime.Value);
                                                        // Don't continue, force run
                                                    }
                                                    else
                                                    {
                                                        _log.Info("Only On Change: Skipping Task: " + schedule.Name + " for model: " + modelItem.Path + " because it was last updated " +
                                                                    modelItem.LastModified.ToShortDateString() + " and the task was last run: " + lastRanTime.Value.ToShortDateString());
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    _log.Info("Only On Change: NOT Skipping Task: " + schedule.Name + " for model: " + modelItem.Path + " because the model has changed (" + modelItem.LastModified + ") since the last task run: " + lastRanTime.Value);
                                                }
                                            }
                                            else
                                            {
                                                _log.Info("Only On Change: NOT skipping task: " + schedule.Name + " for model: " + modelItem.Path + " because it has never run before?");
                                            }
                                        }

                                        revitVersion = project2?.GetRevitVersion(modelItem);

                                        // Each model gets its own file task, keyed by its path and
                                        // ExternalId.
                                        var taskFileCreationList = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(Task.TaskScopeEnum.File, modelItem.Path).SetTargetId(modelItem.ExternalId)
                                            .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Scheduled).SetRevitVersion(revitVersion));
                                        if (taskFileCreationList == null || taskFileCreationList.Count < 1)
                                            _log.Error("Something is very wrong here... Create task did not create a file task.");
                                        else
                                            _log.Info(string.Format("=> Created {0} file tasks...", taskFileCreationList?.Count));
                                    }
                                }
                                else
                                    _log.Info("Task: " + schedule.Name + ": No models found that match: " + schedule.Target);

                                // External models are handled in their own try, so a failure here
                                // doesn't stop the poll or the NextRunTime update. The
                                // OnlyOnChange check is not applied to them.
                                try
                                {
                                    var externalFiles = _findModelsDataAccess.GetExternalModelsMatchingTarget(project2, schedule.Target, schedule.TaskType);
                                    if (externalFiles != null && externalFiles.Count > 0)
                                    {

                                        _log.Info("Creating tasks for " + externalFiles.Count.ToString() + " external model(s)");
                                        foreach (var modelItem in externalFiles)
                                        {
                                            revitVersion = project2?.GetRevitVersion(modelItem);

                                            var taskFileCreationList = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(Task.TaskScopeEnum.File, modelItem.Path).SetTargetId(modelItem.ExternalId)
                                                .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Scheduled).SetRevitVersion(revitVersion));
                                            _log.Info(string.Format("=> Created {0} file tasks from External models...", taskFileCreationList?.Count));
                                        }
                                    }
                                    else if (_log.IsDebugEnabled)
                                    {
                                        _log.Debug("Task: " + schedule.Name + ": No external models found that match: " + schedule.Target);
                                    }
                                }
                                catch(Exception excp)
                                {
                                    _log.Error("An error occurred while trying to retrieve External Models for scheduled tasks.", excp);
                                }
                            }
                            else
                                _log.Info("Task: " + schedule.Name + ": No project found for a file project?");

                            break;
                    }

                    // NextRunTime moves forward exactly one day, so later polls inside the same
                    // window see a future time and skip the schedule.
                    schedule.NextRunTime = schedule.NextRunTime.Value.AddDays(1);
                    fNeedsSubmit = true;
                }

                try
                {
                    // All edits from both loops are written in one SubmitChanges on the shared
                    // context.
                    if (fNeedsSubmit)
                    {
                        context.SubmitChanges();
                    }

                    if (scheduletasks.Count > 0)
                    {
                        _log.InfoFormat("{0} Scheduled task changes submitted for process start id {1}", scheduletasks.Count, now);
                    }

                    TimeSpan schedtime = DateTime.Now - now;
                    // The count includes every entry still in the dictionary, not just the
                    // schedules created in this pass.
                    if (_scheduledTasksInSession.Count > 0)
                    {
                        _log.InfoFormat("Scheduled tasks queried.  {0} created in {1} minutes.", _scheduledTasksInSession.Count, schedtime.TotalMinutes);
                    }

                    // Remove completed threads from the in session list
                    foreach (int id in scheduletaskids)
                    {
                        // The removal is in the same try as SubmitChanges. If the submit throws,
                        // these Ids stay in the dictionary, and later polls skip them until the
                        // one-hour reset.
                        _scheduledTasksInSession.Remove(id);
                    }
                }
                catch (Exception excp)
                {
                    _log.Error("Error submitting new Schedule NextRunTime", excp);
                }
            }        
        }

        /// <summary>
        /// Static, taking the TaskManager as a parameter, so it can be called without an instance.
        /// It always returns true. Whether a task was actually created is only logged.
        /// </summary>
        internal static bool CreateServerTask(TaskManager _taskManager, TaskSchedule taskSchedule, bool IsTrigger, string extraPayload = null)
        {
            // IsTrigger chooses between the Trigger and Scheduled creator types. The optional
            // payload is attached to the server spec.
            var createTaskResult = _taskManager.CreateTask(taskSchedule, CreateTaskSpecs.GetServerTaskSpecs(taskSchedule.GetScope())
                .SetTaskCreatorType(IsTrigger ? CreateTaskSpecs.TaskCreatorType.Trigger : CreateTaskSpecs.TaskCreatorType.Scheduled)
                .SetPayload(extraPayload));
            if (createTaskResult == null || createTaskResult.Count < 1)
                _log.Error("Something is very wrong here... Create task did not create a server task.");
            else
                _log.Info(string.Format("=> Created {0} Server Task(s)", createTaskResult.Count));

            return true;
        }

        /// <summary>
        /// Writes a LINQ to SQL ChangeSet to the debug log, with the insert count followed by one
        /// line per inserted object.
        /// </summary>
        private void logChanges(ChangeSet changes)
        {
            _log.Debug(" Changes: " + changes);
            _log.Debug("   - Inserts: " + changes.Inserts.Count);
            foreach (var insert in changes.Inserts)
            {
                _log.Debug("      - " + insert);
            }
        }

        /// <summary>
        /// Builds the SMTP settings from _settings, with defaults of port 25, no SSL and default
        /// credentials. It validates them and then initializes EmailUtility. Any exception is
        /// logged, and the Initialize call is then not reached.
        /// </summary>
        private void updateEmailSettings()
        {
            try
            {
                _log.Info("Configuring Email Settings...");
                bool useDefaultCreds = _settings.GetBool("Use Default Credentials", true);
                EmailServerSettings emailSettings = new EmailServerSettings()
                {
                    ServerName = _settings.Get("Smtp Server", "smtp.mail.example"),
                    Port = _settings.GetInt("Smtp Port", 25),
                    UseSSL = _settings.GetBool("Use SSL Email", false),
                    UseDefaultCreds = useDefaultCreds
                };

                // A user and password are read only when UseSpecificCredentials is true. Both
                // default to an empty string.
                if (emailSettings.UseSpecificCredentials)
                {
                    emailSettings.AuthUser = _settings.Get("Smtp User", "");
                    emailSettings.AuthPassword = _settings.Get("Smtp Password", "");
                }

                // CheckValid runs before Initialize, so settings that throw there never reach
                // EmailUtility.
                emailSettings.CheckValid();
                EmailUtility.Initialize(emailSettings, _dbConnectionString);

                _log.Info("Email Settings Initialized: Server: " + emailSettings.ServerName + " Port: " + emailSettings.Port + " SSL: " + emailSettings.UseSSL + " Default Creds: " + emailSettings.UseDefaultCreds);
            }
            catch (Exception excp)
            {
                _log.Error("Setting up email", excp);
            }
        }
    }
}
