/*
 * Finds active projects whose last scan is older than a configured number of hours and hands them
 * to the notification sender, skipping a project already reported within the last six hours. A
 * dictionary on the instance maps each project's external id to the local time it was last
 * reported, so that skip only holds across calls on the same instance. CheckProjectSyncAlerts
 * loads the active projects, filters them, removes duplicates by external id, stamps the report
 * times and then sends the list. Any exception is logged and the method returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telsavia.Tasks.DataAccess;
using System.Reflection;

namespace Telsavia.Tasks
{
    class ProjectSyncNotification
    {
        private readonly string _connection;
        /// <summary>
        /// Threshold in hours; a project counts as stale only when its age is strictly greater than
        /// this.
        /// </summary>
        private readonly double _diffInHours;
        private readonly Settings _settings;
        private readonly Notifications _notifications;
        /// <summary>
        /// Keyed by project external id, valued with DateTime.Now at the time the project was last
        /// reported.
        /// </summary>
        private Dictionary<string, DateTime> _projSyncReports = new Dictionary<string, DateTime>();
        private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly DateTime _lastQuery = DateTime.MinValue;

        public ProjectSyncNotification(string connection, Settings settings, double diffInHours, Notifications notifications)
        {
            _connection = connection;
            _diffInHours = diffInHours;
            _settings = settings;
            _notifications = notifications;
        }

        /// <summary>
        ///  Check for any existing projects that are going stale and need email notices sent
        /// </summary>
        /// <returns>number of alerts sent</returns>
        internal int CheckProjectSyncAlerts()
        {
            try
            {
                int alertsSent = 0;
                _log.Info("Checking for project sync alerts.");

                using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(_connection))
                {
                    var actives = (from p in db.Projects
                                   where p.Active == true
                                   select p).ToList();

                    IDictionary<string, Project> projects = new Dictionary<string, Project>();
                    foreach (var proj in actives)
                    {
                        // For example, a last scan 30 hours ago with a threshold of 24 gives 30 >
                        // 24, so the project is stale.
                        TimeSpan stale = DateTime.UtcNow - proj.LastScanDate;
                        if (stale.TotalHours > _diffInHours)
                        {
                            // Past 48 hours only a debug line is written; the project still goes
                            // through the checks below.
                            if (stale.TotalHours > 48)
                            {
                                _log.Debug("Alert: Project " + proj.Name + " not scanned in " + stale.TotalHours + " hours but will not nag after " + 48);
                            }
                            // Check to see if we've recently sent an alert about a project
                            if (_projSyncReports.ContainsKey(proj.ExternalId)) // File Project - external id is path
                            {
                                // Reported at 09:00 and checked at 14:00 gives 5 hours, so it is
                                // skipped; checked at 15:30 gives 6.5 hours, so it is reported
                                // again.
                                if ((DateTime.Now - _projSyncReports[proj.ExternalId]).TotalHours < 6) // Have we sent a warning in the last 6 hours?
                                {
                                    _log.Info("We've already sent a message about " + proj.Name + " recently... skip for now");
                                    continue;
                                }
                            }

                            // Otherwise add the stale project...
                            if (!projects.ContainsKey(proj.ExternalId))
                            {
                                projects.Add(proj.ExternalId, proj);
                            }
                            _log.Info("Found stale project : " + proj.Name + "  Not synced For: " + stale.TotalHours + " hours.");
                            // Counts every project that passes the filters, so two projects
                            // sharing an external id add 2 while only the first is sent.
                            ++alertsSent;
                        }
                    }
                    if (alertsSent > 0)
                    {
                        _log.Info("Found " + alertsSent + " project stale alerts. Sending.");
                    }
                    foreach (var k in projects)
                    {
                        // Stamps are set before sending, so if the send throws they remain and the
                        // projects are still held back for six hours.
                        _projSyncReports[k.Key] = DateTime.Now; // update even if we don't send... that's the point
                    }

                    // Called even when the list is empty.
                    _notifications.SendNotSyncedProject(projects.Values.ToList(), _settings);
            }
                _log.Debug("Project stale check completed.");
                return alertsSent;
            }
            catch (System.Exception ex)
            {
                _log.Error("Error during retrieval of task server alerts.", ex);
            }
            // Reached only after an exception was caught.
            return 0;
        }
    }

}
