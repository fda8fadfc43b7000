/*
 * Logging sends each message to a task's log when a task is given, and always to a log4net logger.
 * Add also keeps every message in an in-memory buffer that ToString returns. Add's flag picks
 * between the task's main log and its detailed log, and the task prefix is put in front of the
 * text when one is set. AddDebug writes only to log4net at debug level and leaves both the task
 * and the buffer untouched.
 */
using System.Text;
using log4net;
using TaskActionAPI;

namespace TaskActions
{
    /// <summary>
    /// Class to control logging
    /// </summary>
    public class Logging
    {
        private Task _task;
        private string _taskPrefix;        
        /// <summary>
        /// Holds each message passed to Add, without the prefix, one per line; AddDebug entries are
        /// not kept.
        /// </summary>
        private StringBuilder _logBuilder = new StringBuilder();

        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Instantiate without task logging
        /// </summary>
        public Logging()
        {
        }
        
        /// <summary>
        /// Get the Active Configuration to instantiate for
        /// </summary>
        /// <param name="task"></param>
        /// <param name="taskPrefix">The task name prefix</param>
        public Logging(Task task, string taskPrefix = null)
        {
            _task = task;
            _taskPrefix = taskPrefix;
        }

        /// <summary>
        /// With a task set and toTask false, the text goes to the detailed log. For example, prefix
        /// "Google Drive Upload" and log "x" give "Google Drive Upload: x".
        /// </summary>
        public void Add(string log, bool toTask = true)
        {
            if (_task != null)
            {
                if (_taskPrefix != null)
                {
                    if (toTask)
                    {
                        _task.AddToLog(_taskPrefix + ": " + log);
                    }
                    else
                    {
                        _task.AddToDetailedLog(_taskPrefix + ": " + log);
                    }
                }
                else
                {
                    if (toTask)
                    {
                        _task.AddToLog(log);
                    }
                    else
                    {
                        _task.AddToDetailedLog(log);
                    }
                }
            }

            // Appended even when there is no task, so the parameterless constructor still collects
            // messages for ToString.
            _logBuilder.AppendLine(log);
            if (_taskPrefix != null)
            {
                // Includes the task id whenever a prefix is set, left empty when there is no
                // task.
                _Log.Info(string.Format("{0}:{1}: {2}", _taskPrefix, _task != null ? (object)_task.Id : string.Empty, log));
            }
            else
            {
                _Log.Info(log);
            }
        }

        public void AddDebug(string log)
        {
            if (_taskPrefix != null)
            {
                _Log.Debug(_taskPrefix + ": " + log);
            }
            else
            {
                _Log.Debug(log);
            }
        }

        /// <summary>
        /// Returns the Add messages in order, each followed by a newline, or an empty string if Add
        /// was never called.
        /// </summary>
        public override string ToString()
        {
            return _logBuilder.ToString();
        }
    }
}
