using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using log4net;

namespace TaskActionAPI
{
    /// <summary>
    /// The finished task an action works on: its output files, project and parameters. With a
    /// connection string, AddToLog also writes the line to the task's log in the database, so
    /// progress shows while the action runs.
    /// </summary>
    public class Task
    {
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _connectionString;

        public enum TaskStatusEnum
        {
            Unknown,
            New,
            InProgress,
            Completed,
            CompletedWithErrors,
            Error
        }

        public Task()
        {
            OutputFiles = new List<string>();
            TaskParameters = new Dictionary<string, string>();
        }

        public Task(string connectionString) : this()
        {
            _connectionString = connectionString;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string Target { get; set; }
        public string TargetType { get; set; }
        public string ProjectName { get; set; }
        /// <summary>The project's external id.</summary>
        public string ProjectId { get; set; }
        public string ProjectWorkingFolder { get; set; }
        public int? RevitUserId { get; set; }
        public string Server { get; set; }
        public TaskStatusEnum Status { get; set; }
        public string OutputRootFolder { get; set; }
        public IList<string> OutputFiles { get; set; }
        public IDictionary<string, string> TaskParameters { get; set; }

        /// <summary>A line of the task's log, as users see it.</summary>
        public void AddToLog(string message)
        {
            _Log.Info("Task " + Id + ": " + message);

            if (string.IsNullOrEmpty(_connectionString))
                return;

            try
            {
                using (var connection = new SqlConnection(_connectionString))
                using (var command = new SqlCommand("INSERT INTO dbo.TaskLog (TaskId, Created, LogEntry) VALUES (@TaskId, @Created, @LogEntry)", connection))
                {
                    command.Parameters.AddWithValue("@TaskId", Id);
                    command.Parameters.AddWithValue("@Created", DateTime.Now);
                    command.Parameters.AddWithValue("@LogEntry", (object)message ?? DBNull.Value);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Task " + Id + ": unable to write the task log", ex);
            }
        }

        /// <summary>A detail line, kept in the server log only.</summary>
        public void AddToDetailedLog(string message)
        {
            _Log.Info("Task " + Id + " (detail): " + message);
        }
    }
}
