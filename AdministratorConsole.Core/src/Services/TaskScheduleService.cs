/*
 * Reads and creates task schedules through TaskScheduleDataRepository. A read fetches either one
 * schedule by id or all schedules of several projects with both parameter collections loaded up
 * front. Creation first resolves the project's external id to its database id through
 * ProjectDataRepository. It then builds the schedule and its parameters in memory and inserts and
 * saves them in one repository session.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The task schedules (task definitions) of projects.</summary>
    public class TaskScheduleService
    {
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public TaskScheduleService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        public TaskSchedule GetTaskSchedule(int taskScheduleId)
        {
            using (var repository = new TaskScheduleDataRepository(_databaseConnectionString))
            {
                // Returns null when no schedule has that id.
                return repository.GetAllTaskSchedules(taskScheduleId).FirstOrDefault();
            }
        }

        /// <summary>The projects' task schedules, with their parameters and post-task action parameters.</summary>
        public List<TaskSchedule> GetAllTaskSchedulesByProjectId(List<int> projectIds)
        {
            // LoadWith makes the context fetch both parameter collections together with the
            // schedules, so they can still be read after the context is disposed at the end of the
            // using block.
            var options = new DataLoadOptions();
            options.LoadWith<TaskSchedule>(t => t.TaskScheduleParameters);
            options.LoadWith<TaskSchedule>(t => t.TaskActionParameters);
            // The repository is given a context carrying these load options instead of a
            // connection string, so the options apply to its query.
            using (var repository = new TaskScheduleDataRepository(new RevitDataContext(_databaseConnectionString) { LoadOptions = options }))
            {
                return repository.GetAllProjectTaskSchedules(projectIds);
            }
        }

        /// <summary>
        /// Adds an enabled task schedule to the project (by ExternalId) with the options (each a
        /// "Name" and a "Value") as its parameters.
        /// </summary>
        public TaskSchedule CreateTaskSchedule(string projectId, string name, string taskType, string scope, string target, int priority,
            TimeSpan? scheduleTime, string scheduleOption, string daysOfWeek, string notes, bool onlyOnChange, bool emailNotification,
            bool administratorRequired, bool manualTarget, bool manualLaunchable, string postTaskActionType, List<Dictionary<string, string>> options)
        {
            Project project;
            using (var projects = new ProjectDataRepository(_databaseConnectionString, _projectConnectionString))
            {
                project = projects.GetProject(projectId);
            }
            // An unknown project throws ArgumentException before anything is written.
            if (project == null)
            {
                throw new ArgumentException("The project " + projectId + " does not exist");
            }
            // New schedules always start enabled; LastModified and CreatedOn each take local time
            // from their own DateTime.Now read.
            var schedule = new TaskSchedule
            {
                ProjectId = project.Id,
                Name = name,
                Enabled = true,
                TaskType = taskType,
                Scope = scope,
                Target = target,
                Priority = priority,
                ScheduleTime = scheduleTime,
                ScheduleOption = scheduleOption,
                DaysOfWeek = daysOfWeek,
                Notes = notes,
                OnlyOnChange = onlyOnChange,
                EmailNotification = emailNotification,
                AdministratorRequired = administratorRequired,
                ManualTarget = manualTarget,
                ManualLaunchable = manualLaunchable,
                PostTaskActionType = postTaskActionType,
                LastModified = DateTime.Now,
                CreatedOn = DateTime.Now
            };
            // A null options list adds no parameters; each dictionary must hold both a "Name" and
            // a "Value" key, or the indexer throws KeyNotFoundException before the insert.
            foreach (var option in options ?? new List<Dictionary<string, string>>())
            {
                schedule.TaskScheduleParameters.Add(new TaskScheduleParameter { Name = option["Name"], Value = option["Value"] });
            }
            using (var repository = new TaskScheduleDataRepository(_databaseConnectionString))
            {
                // The parameters are not inserted on their own; they reach the repository only
                // through the schedule's TaskScheduleParameters collection.
                repository.Insert(schedule);
                repository.Save();
            }
            return schedule;
        }
    }
}
