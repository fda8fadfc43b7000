/*
 * Sets up the background monitoring service. The constructor reads settings from the database and
 * builds the notification and immediate-task helpers, and Start creates the project monitor
 * manager and the timers that drive the work. A startup timer fires once after 15 seconds to load
 * monitor plugins and scan file-based projects. A rescan timer fires once after 15 minutes to
 * reset in-progress server processes to pending and run them again. A sanity timer first fires at
 * 00:30 the next day and then every 24 hours to recheck file watches and rescan file-based
 * projects; each handler catches and logs its own exceptions.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.Security.Principal;
using Telsavia.Tasks.DataServices;
using Dalrafen.IProjectMonitor;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks {
	public class RemoteMonitoringMgr 
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// These intervals reach the monitors only when Start runs, so SetPollingIntervalsInMinutes
		/// has to be called before Start to have any effect.
		/// </summary>
		private double _fileSystemCrawlInterval = 60.8;		// minutes
		private double _projectWiseCrawlInterval = 10.0;	// minutes

		private System.Timers.Timer _fileProjectSanityTimer;
		private System.Timers.Timer _startupActionsTimer;
		private System.Timers.Timer _fileProjectsTimer;
		private System.Timers.Timer _rescanProjectsTimer;
		private Notifications _notifications;
		private ProjectMonitorManager _projManager;

		private readonly string _connectionString;
		private Settings _settings;

		private ExceptionCounts _exCounter = new ExceptionCounts();

		private ImmediateTasks _launchImmediate;

		public bool DisableFileSystemWatchers { get; set; }
		public bool DisableParallelProjectScan { get; set; }

		public bool ErrorOnInvalidProjectChanges { get; set; }
		

		public RemoteMonitoringMgr(string server, string connStr) {

			log.Info("*******************************************************************");
			log.Info("Initializing Remote Monitoring Manager. Server=" + server);
			log.Info("*******************************************************************");

			string Name = WindowsIdentity.GetCurrent().Name;
			log.Info("Service UserId: " + Name);

			_connectionString = connStr;
			log.Info("Connecting to Database: " + removePassword(_connectionString));
			_settings = new Settings(_connectionString);
			log.Info("Initializing Immediate Tasks Manager");

			// this class sets up Immediate Tasks (notifications really)
			_launchImmediate = new ImmediateTasks(_connectionString, _settings);

			log.Info("Initializing Notifications");
			_notifications = new Notifications(_connectionString, _settings,
				_settings.Get("Smtp From Email", "dalrafen@mailer.example"),
				_settings.Get("Email Template Folder", "C:\\inetpub\\wwwroot\\CentralAdministrator\\EmailTemplates\\"));
		}

		/// <summary>
		/// Keeps everything before "Password=" (or "Pwd=") and drops the rest, so keys after the
		/// password are also left out of the log. The key is matched in any letter case, including
		/// at the start of the string.
		/// </summary>
		string removePassword(string connectionString) {
			// Example: "Server=db;Password=abc;Database=x" puts k at the P of Password, giving
			// "Server=db;Password=********;". Pwd= is searched only when Password= is absent.
			int k = connectionString.IndexOf("Password=", StringComparison.OrdinalIgnoreCase);
			if (k < 0) k = connectionString.IndexOf("Pwd=", StringComparison.OrdinalIgnoreCase);
			if (k >= 0) {
				return connectionString.Substring(0, k) + "Password=********;";
			}
			return connectionString;
		}
		/// <summary>
		/// Provide replacement crawl times for FSI, and PW
		/// </summary>
		/// <param name="fileSystemCrawl"></param>
		/// <param name="projectWiseCrawl"></param>
		public void SetPollingIntervalsInMinutes(double fileSystemCrawl, double projectWiseCrawl) {
			this._fileSystemCrawlInterval = fileSystemCrawl;
			this._projectWiseCrawlInterval = projectWiseCrawl;
		}

public void Start()
{
	log.Debug("Starting Timers...");

	DateTime next1am = DateTime.Today;
	next1am = next1am.AddDays(1);
	// Midnight today plus one day plus 30 minutes is 00:30 tomorrow, so a service started at 22:00
	// gets its first sanity tick after 2.5 hours.
	TimeSpan tsNext = next1am.AddMinutes(30) - DateTime.Now;
	_fileProjectSanityTimer = new System.Timers.Timer(tsNext.TotalMilliseconds);
	_fileProjectSanityTimer.Elapsed += new System.Timers.ElapsedEventHandler(_sanityTimer_Elapsed);
	_fileProjectSanityTimer.Start();

	// after 15 minutes we will check our pending scans
	_rescanProjectsTimer = new System.Timers.Timer(15 * 60 * 1000);
	_rescanProjectsTimer.Elapsed += _rescanProjectsTimer_Elapsed;
	_rescanProjectsTimer.Start();

	double fsInterval = _fileSystemCrawlInterval;
	if (DisableFileSystemWatchers)
	{
		// With file-system watchers turned off, the file-based monitor crawls every 10 minutes
		// instead of at the configured interval.
		fsInterval = 10;
	}
	_fileProjectsTimer = new System.Timers.Timer(ScheduleTimeUtils.MinToMS(fsInterval));

	// _projManager is assigned only here, after the sanity timer has already started, which is why
	// the handlers that could run first check it for null.
	_projManager = new ProjectMonitorManager(_connectionString, _settings,
		_launchImmediate, _exCounter,
		_notifications, true, false,
		DisableFileSystemWatchers, DisableParallelProjectScan, ErrorOnInvalidProjectChanges);

	// Either monitor may be absent, in which case its interval is simply not set.
	IProjMonitor fileProjMon = _projManager.GetProjectMonitor("FileBased");
	if (fileProjMon != null)
	{
		fileProjMon.CrawlInterval = fsInterval;
	}

	IProjMonitor pwProjMon = _projManager.GetProjectMonitor("projectwise");
	if (pwProjMon != null)
	{
		pwProjMon.CrawlInterval = _projectWiseCrawlInterval;
	}

	_startupActionsTimer = new System.Timers.Timer(1000 * 15);  // first 15 seconds after startup
	_startupActionsTimer.Elapsed += _startupActionsTimer_Elapsed;
	_startupActionsTimer.Start();

	log.Debug("Starting Timers...Done");
}
		private void _rescanProjectsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			log.Debug("Performing Startup Actions...");

			// Stopping on the first tick makes this work run only once.
			_rescanProjectsTimer.Stop();

			try
			{
				log.Debug("Check pending project scans...");

				ServerProcessService srvc = new ServerProcessService(_connectionString);
				// reset any current InProgress to Pending
				srvc.ResetAllPending();

				RescanProject();
				
			}
			catch (Exception exc)
			{
				log.Error("Error checking pending project scans.", exc);
			}

		}

		private void RescanProject()
		{
			try
			{
				if (Environment.HasShutdownStarted)
				{
					log.Info("Shutdown Detected...");
					return;
				}

				// reload all the pending project-scan processes and start them, unless the projects that match have significant errors
				ServerProcessService srvc = new ServerProcessService(_connectionString);
				ProjectService projSrvc = new ProjectService(_connectionString);

				// only get server processes that are not tied to broken projects
				IList<ServerProcess> procs = srvc.GetAllRemoteRescan(_projManager.GetMyProjects(_projManager.GetProjectMonitor("FILEBASED")));

				log.Info("Rescan of " + procs.Count + " Dalrafen projects.");

				foreach (var p in procs)
				{
					// This lookup sits outside the per-process try, so an exception here goes to
					// the outer catch and ends the loop for all remaining processes.
					Project proj = projSrvc.Get(p.ProjectId.Value);

					try
					{
						srvc.MarkInProgress(p);

						// Projects whose lowercased RevitServerVersion is not a supported type
						// skip the rescan and go straight to MarkCompleted.
						if (_projManager.SupportedProjectType(proj.RevitServerVersion.ToLower()))
						{
							log.Info("re-scan triggering crawl through " + proj.RevitServerVersion + " project" );

							bool ret = _projManager.DoRescan(ProjectMonitorManager.ScanType(proj.RevitServerVersion.ToLower()), new List<int> { proj.Id });

							// only mark in error if we actually called rescan succesfully
							if (ret == false)
							{
								// A false result from DoRescan marks the process in error, and
								// continue skips MarkCompleted.
								srvc.MarkInError(p);
								continue;
							}

						}

						srvc.MarkCompleted(p);

					}
					catch (Exception ecp)
					{
						// An exception marks only this process in error; the loop goes on with the
						// next one.
						srvc.MarkInError(p);
						log.Error("An exception occurred when trying to do a forced re-scan of project " + p.ProjectId, ecp);
					}
				}

			}
			catch (Exception ecp)
			{
				log.Error("An exception occurred when trying to do a forced re-scan", ecp);
			}
		}


		private void _startupActionsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			log.Info("Performing Startup Actions...");

			// Stopped on the first tick so that plugin setup and the first file-based scan run
			// only once.
			_startupActionsTimer.Stop();

			try
			{
				if (_projManager != null)
				{
					_projManager.InitPlugins();
				}
			}
			catch (Exception excp)
			{
				log.Error("Exception Initializing Monitor Plugins", excp);
			}

			try
			{
				log.Info("Checking on/setting up File-based Projects");
				if (_projManager != null)
				{
					if (false == _projManager.DoRescan("FileBased"))
					{
						log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
					}

					_projManager.CheckProjectFileWatches();
				}
			}
			catch (Exception excp)
			{
				log.Error("Exception checking on/setting up File-based Projects", excp);
			}

		}


		private void _sanityTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				log.Info("System Sanity Checks Starting...");

				// every night at 12:30am, re-set the times etc. 
				double minInterval = System.TimeSpan.FromHours(24).TotalMilliseconds;

				// Interval is a double, so a 1 ms tolerance decides whether the first, partial-day
				// interval still has to be replaced with 24 hours.
				if (Math.Abs(_fileProjectSanityTimer.Interval - minInterval) > 1)
				{
					log.Info("Resetting sanitycheck timer to new interval: " + minInterval);
					ScheduleTimeUtils.SetInterval(_fileProjectSanityTimer, "Sanity Timer", minInterval);
				}

				if (_projManager != null)
				{
					_projManager.CheckProjectFileWatches();

					if (false == _projManager.DoRescan("FileBased"))
					{
						log.Info("Unable to scan File-based Projects.  Is the File Based Monitor Missing?");
					}
				}

			}
			catch (Exception excp)
			{
				log.Error("Exception during sanity timer check for changes", excp);
			}
		}
	}
}
