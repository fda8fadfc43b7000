/*
 * Finds active projects whose last scan is older than a configured number of hours and passes them
 * to the notification sender as one list per call, returning how many were flagged. Across calls
 * the instance keeps the local time at which each project's external id was last reported, and
 * projects reported within the past six hours are left out. Any exception is logged and the method
 * returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telsavia.Tasks.DataAccess;
using log4net;
using System.Data.SqlClient;

namespace Telsavia.Tasks {
	/// <summary>
	/// Scans projects that Dalrafen has in its database and informs admin if it has not been synced in x hours. 
	/// </summary>
	internal class ProjectSyncNotification {
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly string _connection;
		private readonly double _diffInHours;

		private readonly Settings _settings;
		private readonly Notifications _notifications;
		private Dictionary<string, DateTime> _projSyncReports = new Dictionary<string, DateTime>();
		readonly DateTime _lastQuery = DateTime.MinValue;

		public ProjectSyncNotification(string connection, Settings settings,
		                               double diffInHours, Notifications notifications) {
			_connection = connection;
			_diffInHours = diffInHours;
			_settings = settings;
			_notifications = notifications;
		}

		internal int CheckProjectSyncAlerts() {
			var ret = 0;
			IDictionary<string, Project> erringProps;

			_log.Debug("Checking for project sync alerts.");
			try {
				using (var dc = new TaskDataClassesDataContext(_connection)) {
					var activeProjects = dc.Projects.Where(p => p.Active).ToList();
					erringProps = new Dictionary<string, Project>();
					foreach (var project in activeProjects) {
						// Example: with _diffInHours 24, a project whose LastScanDate is 30 hours
						// before UTC now is flagged, and one scanned 10 hours ago is not.
						var diff = DateTime.UtcNow - project.LastScanDate;

						if (diff.TotalHours > _diffInHours) {
							// Beyond 48 hours this only adds a debug line; the project still goes
							// through the checks below.
							if (diff.TotalHours > 48) {
								_log.Debug("Alert: Project " + project.Name + " not scanned in " + diff.TotalHours +
								           " hours but will not nag after " + 48);
							}

							// If we've already sent an alert, no need to bug 'em.
							if (_projSyncReports.ContainsKey(project.ExternalId)) {
								// Example: a project reported 4 hours ago gives 4 < 6 and is
								// skipped, while one reported 7 hours ago is sent again.
								TimeSpan ts = DateTime.Now - _projSyncReports[project.ExternalId];
								if (ts.TotalHours < 6) {
									_log.Info("We've already sent a message about " + project.Name + " recently... skip for now");
									continue;
								}
							}

							if (!erringProps.ContainsKey(project.ExternalId)) {
								erringProps.Add(project.ExternalId, project);
							}
							_log.Info("Found stale project '" + project.Name + "' that was not synced for " +
							          ScheduleTimeUtils.TSToNiceString(diff) + ".");
							// Every flagged project is counted, so two projects sharing an
							// ExternalId add 2 here but only one entry to the list.
							ret++;
						}
					}

					if (ret > 0)
						_log.InfoFormat("Found {0} project stale alerts. Sending.", ret);

					// Remember we have a project error 
					foreach (var proj in erringProps) {
						// Times are stored before sending, so a send that throws still holds these
						// projects back for six hours.
						_projSyncReports[proj.Key] = DateTime.Now;
					}

					_notifications.SendNotSyncedProject(erringProps.Values.ToList(), _settings);
				}

				_log.Debug("Project stale check completed.");
			} catch (Exception ex) {
				_log.Error("Error during retrieval of task server alerts.", ex);
				return 0;
			}

			return ret;
		}
	}
}
