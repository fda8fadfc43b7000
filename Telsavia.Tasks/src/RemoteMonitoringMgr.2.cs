using System;
using System.Reflection;
using System.Security.Principal;
using Dalrafen.IProjectMonitor;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.DataServices;
using log4net;
using System.Collections.Generic;
using System.Diagnostics;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Owns the service's timers: a startup pass 15 seconds after Start, a pending-rescan pass 15
    /// minutes after Start, and a sanity pass first due at 00:30 local time.
    /// </summary>
    public class RemoteMonitoringMgr
    {
        #region Private Members

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private System.Timers.Timer _fileProjectSanityTimer;
        private System.Timers.Timer _startupActionsTimer;

        // Files for file monitored projects
        private System.Timers.Timer _fileProjectsTimer;
        private double _fileSystemCrawlInterval = 60.8;

        // Projects needing rescanning.
        private System.Timers.Timer _rescanProjectsTimer;

        private Notifications _notifications;
        private ExceptionCounts _exCounter = new ExceptionCounts();

        /// <summary>
        /// Manages the Project File watchers
        /// </summary>
        private ProjectMonitorManager _projManager;

        private readonly string _connectionString;

        /// <summary>
        /// Holds the database settings
        /// </summary>
        private Settings _settings;

        // Immediate Tasks computing
        private ImmediateTasks _launchImmediate;

        #endregion

        #region Public members

        public bool DisableFileSystemWatchers { get; set; }

        public bool DisableParallelProjectScan { get; set; }

        public bool ErrorOnInvalidProjectChanges { get; set; }
        #endregion

        /// <summary>
        /// Settings is built first because the immediate-tasks manager and the notifications both
        /// take it.
        /// </summary>
        public RemoteMonitoringMgr(string server, string connStr)
	    {

            log.Info("*******************************************************************");
            log.Info("Initializing Remote Monitoring Manager. Server=" + server);
            log.Info("*******************************************************************");

            // List what account this is running under.
            string userId = WindowsIdentity.GetCurrent().Name; 
            log.Info("Service UserId: " + userId);


            _connectionString = connStr;
            log.Info("Connecting to Database");

            _settings = new Settings(_connectionString, false);

            log.Info("Initializing Immediate Tasks Manager");
	        _launchImmediate = new ImmediateTasks(_connectionString, _settings);

            log.Info("Initializing Notifications");
            _notifications = new Notifications(_connectionString, 
                                               _settings,
                                               _settings.Get("Smtp From Email", "dalrafen@sender.example"),
                                               _settings.Get("Email Template Folder", @"C:\inetpub\wwwroot\CentralAdministrator\EmailTemplates\"));
        }


        /// <summary>
        /// Takes effect only if called before Start, which reads the interval once when building
        /// the file-project timer and setting the monitor's crawl interval.
        /// </summary>
        public void SetPollingIntervalsInMinutes(double fileSystemCrawl)
        {
            _fileSystemCrawlInterval = fileSystemCrawl;
        }

        /// <summary>
        /// Starts the timers that call for file system crawls, rescan projects, etc.
        /// </summary>
        public void Start()
        {
            log.Debug("Starting Timers...");

            DateTime sanityTime = DateTime.Today;
            sanityTime = sanityTime.AddDays(1);
            // Delay from now until 00:30 tomorrow. Started at 22:00 this is 2.5 hours, or
            // 9,000,000 ms. Started at 00:10 it skips tonight's 00:30 and waits about 24 hours 20
            // minutes.
            TimeSpan ts = sanityTime.AddMinutes(30) - System.DateTime.Now; // Run at half past midnight
            _fileProjectSanityTimer = new System.Timers.Timer(ts.TotalMilliseconds);
            _fileProjectSanityTimer.Elapsed += _sanityTimer_Elapsed;
            _fileProjectSanityTimer.Start();

            // Check Pending File Projects
            _rescanProjectsTimer = new System.Timers.Timer(900000); // 15 minutes
            _rescanProjectsTimer.Elapsed += _rescanProjectsTimer_Elapsed;
            _rescanProjectsTimer.Start();

            // Setup File based projects - scans project files and folders polled for new / changed files
            double fileProjectPollInterval = _fileSystemCrawlInterval;
            // With watchers disabled the crawl interval is forced to 10 minutes, overriding any
            // value given to SetPollingIntervalsInMinutes.
            if (DisableFileSystemWatchers)
            {
                fileProjectPollInterval = 10; // 10 minutes for test systems we don't want to wait 30 mins for startup crawl
            }
            _fileProjectsTimer = new System.Timers.Timer(ScheduleTimeUtils.MinToMS(fileProjectPollInterval));
            _projManager = new ProjectMonitorManager(_connectionString, 
                                                     _settings, 
                                                     _launchImmediate, 
                                                     _exCounter, 
                                                     _notifications, 
                                                     true, 
                                                     false,
                                                     DisableFileSystemWatchers, 
                                                     DisableParallelProjectScan,
                                                     ErrorOnInvalidProjectChanges);
            IProjMonitor filebasedMonitor = _projManager.GetProjectMonitor("FileBased");
            // The FileBased monitor may be absent, in which case no crawl interval is applied.
            if (filebasedMonitor != null)
            {
                filebasedMonitor.CrawlInterval = fileProjectPollInterval; // go through folders to check if any new projects
            }

            // Once we're setup of new file based projects we need to run an initial check on those we already monitor
            // to ensure each are still there and readable in terms of permissions, then once properly set we'll do an initial read
            // of all the file project items to ensure they are in sync with the file system as it is.
            _startupActionsTimer = new System.Timers.Timer(15000); // 15 seconds
            _startupActionsTimer.Elapsed += _startupActionsTimer_Elapsed;
            _startupActionsTimer.Start();

            log.Debug("Starting Timers...Done");
        }

        private void _rescanProjectsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            log.Debug("Performing Startup Actions...");

            // Stopped before the work so a long scan cannot overlap the next tick. Nothing here
            // restarts it, so this pass runs once.
            _rescanProjectsTimer.Stop();
            try
            {
                log.Debug("Check pending project scans...");
                ServerProcessService proj = new ServerProcessService(_connectionString);
                proj.ResetAllPending();
                // re-scan required
                RescanProject();
            }
            catch (Exception ex)
            {
                log.Error("Error checking pending project scans.", ex);
            }
        }
        private void RescanProject()
        {
            try
            {
                // Once the runtime is shutting down the whole batch is skipped and no entry is
                // marked.
                if (Environment.HasShutdownStarted)
                {
                    log.Info("Shutdown Detected...");
                    return;
                }

                ServerProcessService sv = new ServerProcessService(_connectionString);
                ProjectService projService = new ProjectService(_connectionString);

                IList<ServerProcess> pending = sv.GetAllRemoteRescan(_projManager.GetMyProjects(_projManager.GetProjectMonitor("FILEBASED")));

                log.Info("Rescan of " + pending.Count + " Dalrafen projects.");
                foreach (ServerProcess p in pending)
                {
                    // This lookup sits outside the per-project try, so an exception here ends the
                    // remaining batch through the outer catch.
                    Project pj = projService.Get(p.ProjectId.Value);
                    try
                    {
                        // Each entry is marked in progress before scanning and then ends either
                        // completed or in error. An unsupported scanner type is marked completed
                        // without being scanned.
                        sv.MarkInProgress(p);
                        if (_projManager.SupportedProjectType(pj.RevitServerVersion.ToLower())) // two char scanner type field
                        {
                            log.Info("re-scan triggering crawl through " + pj.RevitServerVersion + " project");
                            // A false result marks the entry in error, and continue skips
                            // MarkCompleted.
                            if (!_projManager.DoRescan(ProjectMonitorManager.ScanType(pj.RevitServerVersion.ToLower()), new List<int>() { pj.Id }))
                            {
                                sv.MarkInError(p);
                                continue;
                            }
                        }
                        sv.MarkCompleted(p);
                    }
                    catch (Exception ex)
                    {
                        // One project's failure is recorded and the loop moves on to the next
                        // entry.
                        sv.MarkInError(p);
                        log.Error("An exception occurred when trying to do a forced re-scan of project " + p.ProjectId, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("An exception occurred when trying to do a forced re-scan", ex);

            }

        }

        /// <summary>
        /// Performs only 1 time actions at startup, then terminates the timer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _startupActionsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            log.Info("Performing Startup Actions...");

            // Stopped first so this runs only once and cannot re-enter if the work outlasts the
            // 15-second interval.
            _startupActionsTimer.Stop();
            // Plugins get their own try so a plugin failure still lets the file-project rescan
            // below run. They are initialized before that rescan and the watch check.
            try
            {
                if (_projManager != null)
                {
                    _projManager.InitPlugins();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Initializing Monitor Plugins", ex);
            }

            try
            {
                log.Info("Checking on/setting up File-based Projects");
                if (_projManager != null)
                {
                    if ( !_projManager.DoRescan ("FileBased"))
                    {
                        log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
                    }

                    // Here watches are checked after the rescan. The sanity pass checks them
                    // before it.
                    _projManager.CheckProjectFileWatches(null);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception checking on/setting up File-based Projects", ex);
            }
        }


        /// <summary>
        /// Make sure the file based projects are in good order, then look for changes, plus process 
        /// the entire file system to make sure nothing was missed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _sanityTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                log.Info("System Sanity Checks Starting...");

                // Let's see if we need to modify our file project timers
                double oneDayMs = TimeSpan.FromHours(24).TotalMilliseconds;
                // Interval is a double, so a 1 ms tolerance avoids resetting a timer that already
                // runs every 24 hours.
                if (Math.Abs(_fileProjectSanityTimer.Interval - oneDayMs) > 1) // change only if interval is off by 1+ ms to avoid unnecessary job changes
                {
                    log.Info("Resetting sanitycheck timer to new interval: " + oneDayMs);
                    ScheduleTimeUtils.SetInterval(_fileProjectSanityTimer, "File Project Sanity Timer", oneDayMs);
                }

                // File system checks
                if (_projManager != null)
                {
                    _projManager.CheckProjectFileWatches(null);
                    if (!_projManager.DoRescan("FileBased"))
                    {
                        log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception during sanity timer check for changes", ex);
            }
        }
    }
}
