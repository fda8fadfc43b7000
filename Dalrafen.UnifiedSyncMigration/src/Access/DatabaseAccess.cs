/*
 * Static methods that read and change scheduled-task rows in a SQL Server database through Entity
 * Framework Core. Each method opens its own context from the given connection string, does one
 * query or one save, and disposes the context, so no state is kept between calls. Entities loaded
 * by one method and passed to a Remove method are attached to that method's new context and
 * deleted by key. ValidConnectionString can be called first to check that the database is
 * reachable.
 */
using Dalrafen.UnifiedSyncMigration.Helpers;
using Dalrafen.UnifiedSyncMigration.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static Dalrafen.UnifiedSyncMigration.Helpers.DatabaseHelper;

namespace Dalrafen.UnifiedSyncMigration.Access
{
    public class DatabaseAccess
    {
        /// <summary>
        /// Checks the connection by running a small query that asks only for the Id of task 1. Any
        /// exception gives false. A table with no such row still gives true, because an empty
        /// result is not an error.
        /// </summary>
        public static bool ValidConnectionString(string conn)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                try
                {
                    context.TaskSchedules.Where(task => task.Id == 1).Select(task => new { task.Id }).ToList(); 
                    return true;
                }
                catch 
                {
                    return false; //connection not successful
                }
            }            
        }

        public static List<TaskSchedule> GetFilteredTaskSchedules(string conn)
        {
            // Task types to select, compared in lower case on both sides, so a stored "BoxSync"
            // becomes "boxsync" and matches.
            var filter = new List<string>()
            {
                "a360download".ToLower(),
                "boxsync".ToLower(),
                "dropboxsync".ToLower(),
                "egnytesync".ToLower(),
                "filecopy".ToLower(),
                "googledrivesync".ToLower(),
                "onedrivesync".ToLower(),
                "procoresync".ToLower(),
                "projectwisedownload".ToLower()
            };

            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                // EF Core turns Contains on this local list into a SQL IN test over the lowered
                // TaskType.
                return context.TaskSchedules.Where(item => filter.Contains(item.TaskType.ToLower())).ToList();
            }
        }

        public static List<TaskScheduleParameter> GetFilteredTaskScheduleParameters(string conn, int id)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                return context.TaskScheduleParameter.Where(item => item.TaskScheduleId == id).ToList();
            }
        }

        public static List<TaskActionParameter> GetFilteredTaskActionParameters(string conn, int id)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                return context.TaskActionParameter.Where(item => item.TaskScheduleId == id).ToList();
            }
        }

        /// <summary>
        /// SaveChanges writes the key that the database generates back onto the entity, so the
        /// returned Id is the new row's key and can be used for related parameter rows.
        /// </summary>
        public static int InsertTask(string conn, TaskSchedule taskSchedule)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                context.TaskSchedules.Add(taskSchedule);
                context.SaveChanges();

                return taskSchedule.Id;
            }
        }

        public static void InsertParameters(string conn, List<TaskScheduleParameter> parameters)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                context.TaskScheduleParameter.AddRange(parameters);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Loads every row with this Id before removing it. If no row matches, the list is empty
        /// and SaveChanges deletes nothing.
        /// </summary>
        public static void RemoveTask(string conn, int taskid)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                var tasks = context.TaskSchedules.Where(item => item.Id == taskid).ToList();
                context.TaskSchedules.RemoveRange(tasks);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// The list usually comes from a different, already disposed context, so RemoveRange
        /// attaches each item here and marks it deleted by its Id.
        /// </summary>
        public static void RemoveParameters(string conn, List<TaskScheduleParameter> parameters)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                context.TaskScheduleParameter.RemoveRange(parameters);
                context.SaveChanges();
            }
        }

        public static void RemoveActions(string conn, List<TaskActionParameter> actions)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                context.TaskActionParameter.RemoveRange(actions);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes every time-summary row that belongs to the task. A task with no summaries leaves
        /// the table unchanged.
        /// </summary>
        public static void RemoveTimeSummaries(string conn, int taskid)
        {
            using (SelvaTiaContext context = new SelvaTiaContext(conn))
            {
                var summaries = context.TaskScheduleTimeSummary.Where(item => item.TaskScheduleId == taskid).ToList();
                context.TaskScheduleTimeSummary.RemoveRange(summaries);
                context.SaveChanges();
            }
        }
    }
}
