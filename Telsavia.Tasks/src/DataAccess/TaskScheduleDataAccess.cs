/*
 * Reads TaskSchedule rows, mainly the enabled Timed ones for active projects. It gets the active
 * project Ids from a ProjectService built on the same connection string. Each read opens its own
 * context and, on failure, logs and returns an empty list. GetAllActive filters in the database or
 * in memory depending on how many active projects there are.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

using log4net;

using Telsavia.Tasks.Models;
using Telsavia.Tasks.DataServices;
using System.Net.Http.Headers;

namespace Telsavia.Tasks.DataAccess
{
    internal class TaskScheduleDataAccess
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService; 
        private string _connStr = string.Empty;

        internal TaskScheduleDataAccess(string connStr)
        {
            _connStr = connStr;
            _projectService = new ProjectService(connStr); 
        }


        /// <summary>
        /// Loads every TaskSchedule row only to prove the table can be queried; any exception
        /// inside the try gives false.
        /// </summary>
        internal bool TestAccess()
        {
            using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    List<TaskSchedule> polls = da.TaskSchedules.ToList();
                }
                catch (Exception ex)
                {
                    log.Error("Error accessing TaskSchedules database table", ex);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get all active TaskSchedules from database that are also timed
        /// </summary>
        /// <returns></returns>
        internal IList<TaskSchedule> GetAllActive()
        {
            try
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    IList<int> activeProjects = _projectService.GetAllActiveProjects();

                    // SQL IN-operator is limited to 2100 values: https://stackoverflow.com/a/37632042
                    if (activeProjects.Count >= 2100)
                    {
                        log.Info($"Finding th active task schedules for {activeProjects.Count} Projects in-use.");
                        List<TaskSchedule> taskSchedules = da.TaskSchedules.Where(s => s.Enabled && s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Timed.ToString()).OrderBy(t => t.Priority).ToList();

                        // Remove any that we don't actually need. 
                        foreach (int pp in activeProjects.Reverse())
                        {
                            if (!taskSchedules.Any(x => x.ProjectId == pp))
                                activeProjects.Remove(pp);
                        }

                        // Where keeps the Priority order that the database query produced.
                        return taskSchedules.Where(x => activeProjects.Contains(x.ProjectId)).ToList();

                    }
                    else
                    {

                        // Below the limit, the project filter and the Priority ordering are both
                        // done in SQL.
                        return da.TaskSchedules.Where(s => s.Enabled && s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Timed.ToString() && activeProjects.Contains(s.ProjectId)).OrderBy(t => t.Priority).ToList();
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error("GetAll(): Unable to retrieve TaskSchedules", ex);
                return new List<TaskSchedule>();
            }
        }

        /// <summary>
        /// The plain throw rethrows the same exception after logging, keeping its original stack
        /// trace.
        /// </summary>
        private void Save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception ex)
            {
                log.Error("Error updating Dalrafen TaskSchedules", ex);
                throw;
            }
        }

        /// <summary>
        /// Get all TaskSchedules from database
        /// </summary>
        /// <returns></returns>
        internal IList<TaskSchedule> GetAll()
        {
            try
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // Returns every schedule, enabled or not and of any ScheduleOption, with no
                    // ordering applied.
                    return da.TaskSchedules.ToList<TaskSchedule>();
                }
            }
            catch (Exception ex)
            {
                log.Error("GetAll(): Unable to retrieve TaskSchedules", ex);
                return new List<TaskSchedule>();
            }
        }
    }
}
