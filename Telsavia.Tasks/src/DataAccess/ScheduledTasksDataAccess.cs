/*
 * Reads task schedules: the enabled timed ones across all projects, the schedule behind a given
 * task, and the enabled schedules of one project. Each call opens its own data context, catches
 * any exception, logs it and returns an empty list or null. Callers therefore see an error the
 * same way as no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Linq;
using log4net;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    class ScheduledTasksDataAccess
    {
        #region logging

       private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        private string _connStr = string.Empty;

        internal ScheduledTasksDataAccess(string connStr)
        {
            _connStr = connStr;
        }   

        public IList<TaskSchedule> GetAll()
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // Only enabled schedules whose ScheduleOption string equals the name of the
                    // Timed enum value are returned, with the lowest Priority value first.
                    return context.TaskSchedules.Where(s => s.Enabled == true && s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Timed.ToString()).OrderBy(t => t.Priority).ToList<TaskSchedule>();
                }
            }
            catch (Exception ex)
            {
                log.Error("GetAll(): Unable to retrieve scheduled tasks", ex);
                return new List<TaskSchedule>();
            }
        }


        // used for the scan task only
        // This is really hacky but I don't want to make a change to the interface.
        public TaskSchedule LookupScheduleFromTask(Telsavia.Tasks.Task t)
        {
            try
            {
                // A DefinitionId of 0 means the task has no schedule, so no query is made.
                if (t.DefinitionId == 0) return null;

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // SingleOrDefault throws when more than one schedule shares the id; the catch
                    // turns that into null, just like a missing schedule.
                    return context.TaskSchedules.SingleOrDefault(s => s.Id == t.DefinitionId);
                }
            }
            catch (Exception ex)
            {
                log.Error("LookupScheduleFromTask(): Unable to retrieve scheduled tasks", ex);
                return null;
            }
        }        

        /// <summary>
        /// A null or empty scheduleOption returns all enabled schedules of the project whatever
        /// their option; otherwise the option must match exactly.
        /// </summary>
        public IList<TaskSchedule> GetAllInProject(int projectId, string scheduleOption)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    if (String.IsNullOrEmpty(scheduleOption)) 
                        return context.TaskSchedules.Where(t => t.Enabled == true && t.ProjectId == projectId).ToList<TaskSchedule>();
                    else
                        return context.TaskSchedules.Where(t => t.Enabled == true && t.ProjectId == projectId && t.ScheduleOption == scheduleOption).ToList<TaskSchedule>();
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
