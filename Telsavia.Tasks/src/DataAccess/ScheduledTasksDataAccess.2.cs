/*
 * Reads TaskSchedule rows through a fresh TaskDataClassesDataContext per call, filtering out
 * disabled schedules in the list queries. Failures are logged and turned into an empty list or
 * null, so callers never see exceptions from these queries.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class ScheduledTasksDataAccess
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _connStr = string.Empty;

        internal ScheduledTasksDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        public IList<TaskSchedule> GetAll()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // Only enabled schedules whose ScheduleOption equals the name of the Timed
                    // enum value are returned, ordered by ascending Priority.
                    return context.TaskSchedules.Where(s => s.Enabled && s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Timed.ToString()).OrderBy(t => t.Priority).ToList();
                }
            }
            catch (Exception ex)
            {
                log.Error("GetAll(): Unable to retrieve scheduled tasks", ex);
                return new List<TaskSchedule>();
            }
        }

        /// <summary>
        /// A DefinitionId of 0 means the task has no schedule, so null is returned without touching
        /// the database. If more than one schedule shared the Id, SingleOrDefault would throw and
        /// the catch would also return null.
        /// </summary>
        public TaskSchedule LookupScheduleFromTask(Task t)
        {
            try
            {
                if (t.DefinitionId == 0)
                    return null;
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.TaskSchedules.SingleOrDefault(s => s.Id == t.DefinitionId);
                }
            }
            catch (Exception ex)
            {
                log.Error("LookupScheduleFromTask(): Unable to retrieve scheduled tasks", ex);
                return null;
            }
        }

        public IList<TaskSchedule> GetAllInProject(int projectId, string scheduleOption)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // A null or empty scheduleOption drops the option filter, returning every
                    // enabled schedule of the project.
                    if (string.IsNullOrEmpty(scheduleOption))
                        return context.TaskSchedules.Where(t => t.Enabled && t.ProjectId == projectId).ToList();
                    else
                        return context.TaskSchedules.Where(t => t.Enabled && t.ProjectId == projectId && t.ScheduleOption == scheduleOption).ToList();
                }
            }
            catch (Exception ex)
            {
                log.Error("GetAll(): Unable to retrieve scheduled tasks", ex);
                return new List<TaskSchedule>();
            }
        }
    }
}
