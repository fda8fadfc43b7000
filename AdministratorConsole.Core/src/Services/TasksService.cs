/*
 * Handles follow-up after a task finishes and queries tasks for a set of projects. NotifyComplete
 * reads the schedule and child tasks through TasksDataRepository and collects addresses from
 * RevitUserDataRepository. It then sends one HTML group e-mail through EmailHelper. The two task
 * queries go straight to a RevitDataContext, and UpdateTaskScheduleTimeSummary keeps a running
 * total of seconds per schedule and target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Services
{
    /// <summary>What happens when a task finishes: the notice to the project's users and the time its schedule took.</summary>
    public class TasksService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public TasksService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// When the task's schedule asks for e-mail notification, tells the project's users to
        /// notify how the task and its child tasks ended.
        /// </summary>
        public bool NotifyComplete(Task task, IList<int> childTaskIds)
        {
            using (var tasks = new TasksDataRepository(_databaseConnectionString, _projectConnectionString))
            {
                var schedule = tasks.GetTaskSchedule(task.DefinitionId);
                // No notice is sent when the schedule is missing, has e-mail notification off, or
                // the task has no project; each case returns false.
                if (schedule == null || !schedule.EmailNotification || !task.ProjectId.HasValue)
                {
                    return false;
                }
                // Blank addresses are dropped and exact duplicates removed; if none remain, false
                // is returned without sending.
                var recipients = new RevitUserDataRepository(_databaseConnectionString).GetTaskUsersToNotify(task.ProjectId.Value)
                    .Select(u => u.Email).Where(e => !string.IsNullOrEmpty(e)).Distinct().ToList();
                if (recipients.Count == 0)
                {
                    return false;
                }
                // The HTML body is a paragraph with name, target and status, an error paragraph
                // when ErrorMessage is set, and a list of child targets and statuses.
                var body = new StringBuilder();
                body.Append("<p>").Append(task.Name).Append(" (").Append(task.Target).Append("): ").Append(task.Status).Append("</p>");
                if (!string.IsNullOrEmpty(task.ErrorMessage))
                {
                    body.Append("<p>").Append(task.ErrorMessage).Append("</p>");
                }
                if (childTaskIds != null && childTaskIds.Count > 0)
                {
                    body.Append("<ul>");
                    // Child ids with no task row are skipped, so if all are unknown the list is
                    // emitted empty.
                    foreach (var child in childTaskIds.Select(tasks.Get).Where(c => c != null))
                    {
                        body.Append("<li>").Append(child.Target).Append(": ").Append(child.Status).Append("</li>");
                    }
                    body.Append("</ul>");
                }
                // Recipients are joined with commas into one address string, and SendGroupEmail's
                // result becomes this method's result.
                return EmailHelper.SendGroupEmail(_databaseConnectionString, string.Join(",", recipients), "Task " + task.Name + " " + task.Status, body.ToString(), true, false);
            }
        }

        /// <summary>The tasks of the projects created in that period.</summary>
        public IList<Task> GetAllTasks(IList<int> projectIds, DateTime start, DateTime end)
        {
            // The ids go into an array used by Contains in the query; both date bounds are
            // inclusive, and ToList runs the query before the context is disposed.
            var ids = projectIds.ToArray();
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                return context.Tasks.Where(t => t.ProjectId.HasValue && ids.Contains(t.ProjectId.Value) && t.DateCreated >= start && t.DateCreated <= end).ToList();
            }
        }

        /// <summary>The tasks of the projects still waiting for a task server (status "New").</summary>
        public IList<Task> GetAllNewTasks(IList<int> projectIds)
        {
            // Status is compared as text, against the enum member's name "New".
            var status = TaskStatus.New.ToString();
            var ids = projectIds.ToArray();
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                return context.Tasks.Where(t => t.ProjectId.HasValue && ids.Contains(t.ProjectId.Value) && t.Status == status).ToList();
            }
        }

        /// <summary>Adds the seconds a run took to the time summary of its schedule and target.</summary>
        public void UpdateTaskScheduleTimeSummary(int taskScheduleId, string target, int seconds)
        {
            // The first run for a schedule and target inserts a summary starting at the given
            // seconds; later runs add to it, e.g. 120 then 45 gives 165.
            var repository = new TaskScheduleTimeSummaryDataRepository(_databaseConnectionString);
            var summary = repository.GetTaskScheduleTimeSummary(taskScheduleId, target);
            if (summary == null)
            {
                repository.InsertTaskScheduleTimeSummary(new TaskScheduleTimeSummary { TaskScheduleId = taskScheduleId, Target = target, TotalTaskTime = seconds });
            }
            else
            {
                summary.TotalTaskTime += seconds;
                repository.Save();
            }
        }
    }
}
