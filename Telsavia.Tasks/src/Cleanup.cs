/*
 * Runs maintenance jobs against the task database, each through its own LINQ to SQL data context
 * opened from the stored connection string. The jobs remove stale task processors, purge old task
 * parameter and log rows, hand untracked-model cleanup to the host API, reconcile remote project
 * records, and deactivate idle projects. Thresholds come from the shared Settings object, and
 * Notifications is used only after projects are deactivated. The methods share no state beyond the
 * three constructor fields, so none of them depends on another having run first. Failures are
 * logged rather than thrown, though two methods guard only their final submit.
 */
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.HostApi;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks
{
    internal class Cleanup
    {
        /// <summary>
        /// The logger is named after the declaring type, so all of these messages share that one
        /// category.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _connectionString;
        private Settings _settings;
        private Notifications _notifications;

        public Cleanup(string connStr, Settings settings, Notifications notify)
        {
            _connectionString = connStr;
            _settings = settings;
            _notifications = notify;
        }

        /// <summary>
        /// Takes the age limit in days. A processor qualifies when either its check-in date or its
        /// update date is older than the limit, so a limit of 14 catches one last checked in 20
        /// days ago even if it was updated yesterday.
        /// </summary>
        internal void CleanupOldTaskServers(int oldTaskServerLimit)
        {
            using (TaskDataClassesDataContext odc = new TaskDataClassesDataContext(_connectionString))
            {
                // A negative limit moves the cutoff into the future, so every processor with
                // either date set would match.
                TimeSpan checkInTime = new TimeSpan(oldTaskServerLimit, 0, 0, 0); //xx days...
                var isOldTime = DateTime.Now.Subtract(checkInTime);
                // Processors with neither date set never match and are kept. The list is
                // materialized before the loop, so queuing deletions cannot disturb the query.
                IList<TaskProcessor> taskServers = odc.TaskProcessors.Where(t =>
                    (t.DateLastCheckedIn.HasValue && t.DateLastCheckedIn.Value < isOldTime) ||
                    (t.DateLastUpdated.HasValue && t.DateLastUpdated.Value < isOldTime)).ToList();

                if (taskServers.Count() == 0)
                {
                    log.Info("No old task servers detected...");
                    return;
                }
                int nRemove = 0;
                foreach (TaskProcessor processor in taskServers)
                {
                    // Processors still named as preferred for any project are only logged and
                    // skipped. They are left in the database however long they have been silent.
                    if (processor.PreferredTaskProcessors != null && processor.PreferredTaskProcessors.Count > 0)
                    {
                        var preferredProjects = string.Join(",", processor.PreferredTaskProcessors.Select(t => t.Project.Name).ToList());

                        log.Info("  ==> Would remove old task server " + processor.Server + " Last Update: " + processor.DateLastUpdated + " Last Checkin: " + processor.DateLastCheckedIn);
                        log.Info("  ==> But it is set as the a preferred task processor for project(s): " + preferredProjects);
                        continue;
                    }
                    nRemove++;
                    log.Info("  ==> Removing old task server " + processor.Server + " Last Update: " + processor.DateLastUpdated + " Last Checkin: " + processor.DateLastCheckedIn);
                    // The processor's plugin rows are queued for deletion in the same submit as
                    // the processor itself.
                    odc.TaskPlugins.DeleteAllOnSubmit(processor.TaskPlugins.ToList());
                    odc.TaskProcessors.DeleteOnSubmit(processor);
                }
                // Nothing is submitted when every old processor was skipped. A submit failure is
                // logged and not rethrown.
                if (nRemove > 0)
                {
                    log.Debug("Submitting " + nRemove.ToString() + " change(s)...");
                    try
                    {
                        odc.SubmitChanges();
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception when cleaning up old task servers!", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the retention period (default 30 days) and finds the highest task Id created
        /// before that cutoff. It then deletes every TaskParameters row and every TaskLog row whose
        /// TaskId is at or below that Id. Rows go by Id alone, regardless of each task's own date:
        /// if the newest old task has Id 5000, rows for tasks 1 through 5000 are removed.
        /// </summary>
        internal void CleanupDatabaseFinishedTaskInformation()
        {
            try
            {
                var daysToCleanupTaskData = _settings.GetInt("Days to Keep Legacy Task Data", 30);
                // -1 marks that no task older than the cutoff was found.
                int maxId = -1;

                // First get maxId from database
                using (TaskDataClassesDataContext odc = new TaskDataClassesDataContext(_connectionString))
                {
                    log.Info("Start cleanup of task parameters older than " + daysToCleanupTaskData + " days.");

                    // Increase sql timeout to 30 minutes, because sometimes the operation took too long.
                    odc.CommandTimeout = 1800;

                    // Ordered by descending Id, so the first row is the highest Id among the old
                    // tasks.
                    var tasks = odc.Tasks
                        .Where(x => (x.DateCreated < DateTime.Now.AddDays(-1 * daysToCleanupTaskData)))
                        .OrderByDescending(x => x.Id);

                    if (tasks == null)
                    {
                        log.Debug("Found no task parameters to clean up!");
                        return;
                    }

                    var oldestTask = tasks.FirstOrDefault();
                    if (oldestTask != null)
                    {
                        maxId = oldestTask.Id;
                    }

                    // With no old task, both delete steps are skipped.
                    if (maxId == -1)
                    {
                        log.Debug("Found no task parameters max id to clean up!");
                        return;
                    }
                }

                // Each delete runs in its own context with its own 30-minute timeout.
                using (TaskDataClassesDataContext odc = new TaskDataClassesDataContext(_connectionString))
                {
                    DateTime nowDt = DateTime.Now;
                    log.Info("Start cleanup of task parameters older than " + daysToCleanupTaskData + " days.");

                    // Increase sql timeout to 30 minutes, because sometimes the operation took too long.
                    odc.CommandTimeout = 1800;
                    // The {0} placeholder is sent as a command parameter rather than spliced into
                    // the SQL text.
                    odc.ExecuteCommand("DELETE FROM TaskParameters WHERE TaskId <= {0}", maxId);

                    // The cast truncates to whole minutes, so a delete under a minute logs 0.
                    TimeSpan operationTime = DateTime.Now - nowDt;
                    log.InfoFormat("Cleanup database task parameters older than {0} days took {1} minutes.", daysToCleanupTaskData, (int)operationTime.TotalMinutes);
                }

                using (TaskDataClassesDataContext odc = new TaskDataClassesDataContext(_connectionString))
                {
                    log.Info("Start cleanup of task log entries older than " + daysToCleanupTaskData + " days.");

                    DateTime nowDt = DateTime.Now;
                    // Increase sql timeout to 30 minutes, because sometimes the operation took too long.
                    odc.CommandTimeout = 1800;
                    // This is a separate statement, so a failure here leaves the already deleted
                    // parameter rows gone.
                    odc.ExecuteCommand("DELETE FROM TaskLog WHERE TaskId <= {0}", maxId);

                    TimeSpan operationTime = DateTime.Now - nowDt;
                    log.InfoFormat("Cleanup database task log entries older than {0} days took {1} minutes.", daysToCleanupTaskData, (int)operationTime.TotalMinutes);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error during cleanup finished task parameter and logging.", ex);
            }
        }

        /// <summary>
        /// Does nothing once runtime shutdown has begun. Otherwise it delegates to the host API's
        /// UnusedModels for the given server, with host settings built from the shared Settings,
        /// and logs the returned count.
        /// </summary>
        internal void CleanupUnusedModels(string server)
        {
            try
            {
                if (Environment.HasShutdownStarted)
                {
                    log.Info("Shutdown Detected...");
                    return;
                }
                log.Info("Cleaning up untracked models..");
                var cleanup = new HostApi.UnusedModels(_connectionString, server, new HostApiSettings(_settings));
                var dnow = DateTime.Now;
                var numDeleted = cleanup.RemoveUnused();
                var ts = DateTime.Now - dnow;
                // The count is concatenated into the message and the fractional TotalMinutes fills
                // {0}.
                log.InfoFormat("Found and cleaned up " + numDeleted + " models {0} minutes.", ts.TotalMinutes);
            }
            catch (Exception e)
            {
                 log.Error("Error cleaning untracked models!", e);
            }
        }

        /// <summary>
        /// Works on all remote project rows loaded into memory. Rows whose central server is this
        /// machine are checked against local projects by ExternalId: they are removed when no local
        /// project matches, and renamed when the names differ ignoring case. Rows from other
        /// servers are grouped by exact server name and project name, and only the newest row in
        /// each group is kept.
        /// </summary>
        internal void CleanupDuplicateRemotes()
        {
            using (TaskDataClassesDataContext odc = new TaskDataClassesDataContext(_connectionString))
            {
                IList<RemoteProject> remoteProjects = odc.RemoteProjects.ToList();
                if (remoteProjects.Count() == 0)
                {
                    log.Info("No remote projects detected...");
                    return;
                }

                IList<Project> localProjects = odc.Projects.ToList();

                //ok first check for any remote projects that refer to local projects...
                // some users mistakenly renamed a remote project to set it up locally
                int nChange = 0;
                foreach (var rp in remoteProjects)
                {
                    // The machine name is compared ignoring case here, unlike the exact comparison
                    // used for duplicate groups below.
                    if (rp.CentralServerName.ToUpper() == Environment.MachineName.ToUpper())
                    {
                        // If several local projects share the ExternalId, the first one returned
                        // decides.
                        var p = localProjects.FirstOrDefault(lp => lp.ExternalId == rp.ExternalId);
                        if (p == null)
                        {
                            log.Info("  => The remote project: " + rp.Name + "/id:" + rp.ExternalId + " on this server no longer exists. Removing.");
                            odc.RemoteProjects.DeleteOnSubmit(rp);
                            nChange++;
                        }
                        else if (rp.Name.ToUpper() != p.Name.ToUpper())
                        {
                            log.Info("  => Name mismatch on Remote Project on this server: " + rp.Name + " should be " + p.Name + "? Updating.");
                            rp.Name = p.Name;
                            nChange++;
                        }
                    }
                    else
                    {
                        // Every member of a duplicate group reaches this branch, and rows already
                        // queued for deletion are still in the list. Each member therefore queues
                        // the same older rows again and adds one to nChange, so a group of three
                        // adds 3.
                        var allCopies = remoteProjects.Where(r => r.CentralServerName == rp.CentralServerName && r.Name == rp.Name && r.Id != rp.Id).ToList();
                        if (allCopies.Count > 0) //we've got some
                        {
                            log.Info("  => Duplicate name found for project on server: " + rp.CentralServerName + " there are " + (allCopies.Count + 1).ToString() + " projects with name: " + rp.Name + " keeping latest.");
                            allCopies.Add(rp);

                            // Newest DateCreated wins, and ties go to the higher Id. Two copies
                            // with equal dates and ids 7 and 9 keep 9 and delete 7.
                            foreach (var older in allCopies.OrderByDescending(r => r.DateCreated).ThenByDescending(r => r.Id).Skip(1).ToList())
                            {
                                odc.RemoteProjects.DeleteOnSubmit(older);
                            }
                            nChange++;
                        }
                    }
                }

                if (nChange > 0)
                {
                    log.Debug("Submitting " + nChange.ToString() + " remote project change(s)...");
                    try
                    {
                        odc.SubmitChanges();
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception when cleaning up duplicate remotes!", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the auto-deactivate setting is true. For each active project it
        /// takes the latest LastModified among that project's server models, and marks the project
        /// for deactivation when that date is older than the cutoff (default 90 days). Projects
        /// with no server models are never deactivated. After a successful submit, the marked
        /// projects and their last activity dates go to the notification sender.
        /// </summary>
        internal void AutoDeactivateInactiveProjects()
        {
            try
            {
                if (!_settings.GetBool("Auto-Deactivate Inactive Projects", false))
                {
                    return;
                }
                log.Info("Checking for inactive projects to auto-deactivate.");

                int inActiveCutOff = _settings.GetInt("Auto-Deactivate After X Days Inactive", 90);
                Dictionary<Project, DateTime> projectsToDeActivate = new Dictionary<Project, DateTime>();
                using (TaskDataClassesDataContext odc = new TaskDataClassesDataContext(_connectionString))
                {
                    foreach (var project in odc.Projects.Where(p => p.Active)) //only care about active projects
                    {
                        var latestServerModel = odc.RevitServerModels.Where(r=> r.ProjectId == project.Id).OrderByDescending(r => r.LastModified).FirstOrDefault();
                        if (latestServerModel != null)
                        {
                            var ts = DateTime.Now - latestServerModel.LastModified;
                            // TotalDays is fractional: with a cutoff of 90, 90.5 days qualifies
                            // but exactly 90 does not.
                            if (ts.TotalDays > inActiveCutOff)
                            {
                                log.Info("=> Project: " + project.Name + " has been inactive for " + ts.TotalDays + " days.");

                                // okay, check for an over-ride and DON'T deactivate this project
                                var setting = odc.ProjectSettings.FirstOrDefault(p => p.ProjectId == project.Id && p.Name != null && p.Name.ToUpper() == "DONOTAUTODEACTIVATE");
                                // The opt-out setting name is matched ignoring case. Only the
                                // values "YES" and "TRUE" (any case) block deactivation, so a
                                // value like "1" does not.
                                if (setting != null && setting.Value != null)
                                {
                                    if (setting.Value.ToUpper() == "YES" || setting.Value.ToUpper() == "TRUE")
                                    {
                                        log.Info("  => However, the project has a setting for DoNotAutoDeactivate. Ignoring.");
                                        continue;
                                    }
                                }
                                // Each project is visited once, so the dictionary never receives a
                                // duplicate key.
                                projectsToDeActivate.Add(project, latestServerModel.LastModified);
                            }
                        }
                    }
                    if (projectsToDeActivate.Count() > 0)
                    {
                        log.Info("Deactivating " + projectsToDeActivate.Count() + " project(s).");
                        foreach (var project in projectsToDeActivate)
                        {
                            // The projects are tracked by this same context, so changing Active
                            // here is what the submit below saves.
                            project.Key.Active = false;
                        }
                        // If the submit throws, the catch below skips the notification.
                        odc.SubmitChanges();

                        log.Info("Sending notification of deactivated projects...");
                        _notifications.SendAutoDeactivatedProjects(projectsToDeActivate, inActiveCutOff);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Exception while checking for projects to auto-archive", e);
            }
        }
    }
}
