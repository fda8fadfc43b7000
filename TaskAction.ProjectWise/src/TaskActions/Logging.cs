/*
 * Collects progress messages for a task action and sends each one to up to three places. Add
 * writes to the Task's main or detailed log when a task was given. It also always appends the bare
 * message to an in-memory buffer that ToString returns, and logs it at Info level through log4net
 * with the optional prefix and task id. AddDebug goes to log4net only, bypassing both the task and
 * the buffer.
 */
using log4net;
using System.Text;
using TaskActionAPI;

namespace TaskActions
{
    /// <summary>
    /// Sends each message to the task log, a buffer returned by ToString, and log4net.
    /// </summary>
    public class Logging
    {
        private Task _task;
        private string _taskPrefix;

        /// <summary>
        /// One logger is shared by all instances and named after the Logging type.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private StringBuilder _logBuilder = new StringBuilder();

        public Logging()
        {
        }

        public Logging(Task task, string taskPrefix = null)
        {
            _task = task;
            _taskPrefix = taskPrefix;
        }

        public void Add(string log, bool toTask = true)
        {
            if (_task != null)
            {
                if (_taskPrefix != null)
                {
                    // When toTask is false, the message goes to the detailed log instead of the
                    // main one.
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

            // The buffer receives the message without the prefix, so ToString reads as plain text
            // even when task messages are prefixed.
            _logBuilder.AppendLine(log);

            if (_taskPrefix != null)
            {
                // With a prefix and no task, the id is left empty.
                _Log.Info($"{_taskPrefix}:{_task?.Id}: {log}");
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

        public override string ToString()
        {
            return _logBuilder.ToString();
        }
    }
}
