using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using System;
using System.Threading;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Static helpers that write one Log row per call, each on its own background thread, so
    /// callers return before the insert runs and never see its exceptions.
    /// </summary>
    public class LogHelper
    {
        #region Static Methods

        /// <summary>
        /// Adds a <see cref="Log"/> to the log table on a new thread
        /// </summary>
        public static void LogAction(string databaseConnectionString, int userId, string username, LogType action, string target, string additional = null)
        {
            //Create a new thread to run the log data insert on so we
            //don't interupt the flow of the application while we do so //(performance tweak)

            new Thread(() =>
            {
                // A repository is created per call inside the thread, so concurrent log writes
                // share no repository instance.
                LogDataRepository logRepo = new LogDataRepository(databaseConnectionString);

                Log log = new Log
                {
                    RevitUserId = userId,
                    Username = username,
                    Action = action.ToString(),
                };

                // A null target is stored as an empty string, so every row written here has a
                // non-null Target.
                if (target != null)
                {
                    log.Target = target;
                }
                else
                {
                    log.Target = string.Empty;
                }

                // Additional is only assigned when supplied; otherwise the Log keeps whatever
                // default its initialiser gives.
                if (additional != null)
                {
                    log.Additional = additional;
                }

                // The time is taken when the thread runs, not when LogAction was called, so it can
                // trail the action slightly.
                log.DateLogged = DateTime.Now;

                // Background threads do not keep the process alive, so an insert still pending at
                // shutdown can be lost.
                logRepo.Insert(log);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Adds a <see cref="Log"/> to the log table on a new thread
        /// </summary>
        public static void LogAction(string databaseConnectionString, string username, LogType action, string target, string additional = null)
        {
            //Create a new thread to run the log data insert on so we
            //don't interupt the flow of the application while we do so //(performance tweak)

            new Thread(() =>
            {
                LogDataRepository logRepo = new LogDataRepository(databaseConnectionString);

                // This overload has no user id, so RevitUserId keeps its default.
                Log log = new Log
                {
                    Username = username,
                    Action = action.ToString(),
                };

                if (target != null)
                {
                    log.Target = target;
                }
                else
                {
                    log.Target = string.Empty;
                }

                if (additional != null)
                {
                    log.Additional = additional;
                }

                log.DateLogged = DateTime.Now;

                logRepo.Insert(log);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Logs the action for a project related event
        /// </summary>
        public static void LogAction(string databaseConnectionString, int projectId, string projectName, string username, LogType action, string target)
        {
            //Create a new thread to run the log data insert on so we
            //don't interupt the flow of the application while we do so //(performance tweak)

            new Thread(() =>
            {
                LogDataRepository logRepo = new LogDataRepository(databaseConnectionString);

                // Project events without an Additional value; RevitUserId keeps its default here.
                Log log = new Log
                {
                    ProjectId = projectId,
                    ProjectName = projectName,
                    Username = username,
                    Action = action.ToString(),
                };

                if (target != null)
                {
                    log.Target = target;
                }
                else
                {
                    log.Target = string.Empty;
                }

                log.DateLogged = DateTime.Now;

                logRepo.Insert(log);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Logs the action for a project related event
        /// </summary>
        public static void LogAction(string databaseConnectionString, int projectId, string projectName, int userId, string username, LogType action, string target)
        {
            //Create a new thread to run the log data insert on so we
            //don't interupt the flow of the application while we do so //(performance tweak)

            new Thread(() =>
            {
                LogDataRepository logRepo = new LogDataRepository(databaseConnectionString);

                // Same as the project overload above but also records the user id.
                Log log = new Log
                {
                    ProjectId = projectId,
                    ProjectName = projectName,
                    RevitUserId = userId,
                    Username = username,
                    Action = action.ToString(),
                };

                if (target != null)
                {
                    log.Target = target;
                }
                else
                {
                    log.Target = string.Empty;
                }

                log.DateLogged = DateTime.Now;

                logRepo.Insert(log);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Logs the action for a project related event
        /// </summary>
        public static void LogAction(string databaseConnectionString, int projectId, string projectName, int userId, string username, LogType action, string target, string additional)
        {
            //Create a new thread to run the log data insert on so we
            //don't interupt the flow of the application while we do so //(performance tweak)

            new Thread(() =>
            {
                LogDataRepository logRepo = new LogDataRepository(databaseConnectionString);

                Log log = new Log
                {
                    ProjectId = projectId,
                    ProjectName = projectName,
                    RevitUserId = userId,
                    Username = username,
                    Action = action.ToString(),
                };

                if (target != null)
                {
                    log.Target = target;
                }
                else
                {
                    log.Target = string.Empty;
                }

                // Assigned unconditionally, so a null argument is passed straight through to the
                // row.
                log.Additional = additional;

                log.DateLogged = DateTime.Now;

                logRepo.Insert(log);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Logs the action for a server log entry
        /// </summary>
        /// <param name="databaseConnectionString"></param>
        /// <param name="serverLog"></param>
        public static void LogAction(string databaseConnectionString, ServerLog serverLog)
        {
                //Create a new thread to run the log data insert on so we
                //don't interupt the flow of the application while we do so //(performance tweak)

                new Thread(() =>
                {
                    LogDataRepository logRepo = new LogDataRepository(databaseConnectionString);

                    // Server entries carry no user id or project id; only the project name is
                    // copied.
                    Log log = new Log
                    {
                        ProjectName = serverLog.Project,
                        Username = serverLog.Username,
                        Action = serverLog.ServerLogType.ToString(),
                    };

                    // The server log's Detail goes into Target, with null mapped to an empty
                    // string like the other overloads.
                    if (serverLog.Detail != null)
                    {
                        log.Target = serverLog.Detail;
                    }
                    else
                    {
                        log.Target = string.Empty;
                    }

                    // Uses the time the server log was created rather than DateTime.Now, so the
                    // row reflects when the server event happened.
                    log.DateLogged = serverLog.DateCreated;

                    logRepo.Insert(log);
                })
                { IsBackground = true }.Start();
        }
        #endregion
    }
}
