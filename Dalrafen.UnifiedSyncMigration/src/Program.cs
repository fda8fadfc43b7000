/*
 * Command-line tool that replaces every legacy sync task in the database with a UnifiedSync task.
 * For each task it reads the old parameters and actions and has TaskConverter build the new
 * parameters. It then inserts the task again under a new id with those parameters, and finally
 * deletes the old rows.
 */
using Dalrafen.UnifiedSyncMigration.Access;
using Dalrafen.UnifiedSyncMigration.Helpers;
using Dalrafen.UnifiedSyncMigration.Models;
using System;

namespace Dalrafen.UnifiedSyncMigration
{
    class Program
    {
        /// <summary>
        /// Turns every legacy sync task into a UnifiedSync task. Exit codes: 0 ok, 1 no database,
        /// 3 exception.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                var conn = SQLHelper.FindConnectionString();
                if (!DatabaseAccess.ValidConnectionString(conn))
                {
                    Logger.WriteLine("Unable to connect to the database.", ConsoleColor.Red);
                    return 1;
                }

                var tasks = DatabaseAccess.GetFilteredTaskSchedules(conn);
                Logger.WriteLine(tasks.Count + " sync task(s) to migrate.");
                foreach (var task in tasks)
                {
                    var oldId = task.Id;
                    var parameters = DatabaseAccess.GetFilteredTaskScheduleParameters(conn, oldId);
                    var actions = DatabaseAccess.GetFilteredTaskActionParameters(conn, oldId);
                    Logger.WriteLine("Migrating task " + oldId + " '" + task.Name + "' (" + task.TaskType + ")");

                    // Convert reads task.TaskType to choose the source provider, so it has to run
                    // before TaskType is replaced; afterwards every task would fall to the network
                    // provider.
                    var newParameters = TaskConverter.Convert(task, parameters);
                    // Id is reset before InsertTask, while oldId keeps the old id for the deletes
                    // below.
                    task.Id = 0;
                    task.TaskType = TaskConverter.UnifiedSyncTaskType;
                    task.LastModified = DateTime.Now;
                    var newId = DatabaseAccess.InsertTask(conn, task);
                    // Convert leaves TaskScheduleId unset, so each new parameter is pointed at the
                    // inserted task here.
                    newParameters.ForEach(parameter => parameter.TaskScheduleId = newId);
                    DatabaseAccess.InsertParameters(conn, newParameters);

                    // The old task's parameters, actions and time summaries are removed before the
                    // task itself. Each step is a separate call, so an exception after InsertTask
                    // stops the loop with exit code 3 while that task's old rows are still
                    // present; tasks finished earlier stay migrated.
                    DatabaseAccess.RemoveParameters(conn, parameters);
                    DatabaseAccess.RemoveActions(conn, actions);
                    DatabaseAccess.RemoveTimeSummaries(conn, oldId);
                    DatabaseAccess.RemoveTask(conn, oldId);
                    Logger.WriteLine("  => new UnifiedSync task " + newId);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Logger.WriteException("Migration failed.", ex);
                return 3;
            }
        }
    }
}
