using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SpacePlanning.Tests;
using TaskActionAPI;
using Xunit;

namespace TaskActions.Tests
{
    public class TaskDatabaseTests
    {
        private static void Execute(string connectionString, params string[] statements)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (var statement in statements)
                    using (var command = new SqlCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }

        // A task definition's action parameters come from the database, and the action's log lines
        // go back into the task's log there.
        [Fact]
        public void ActionParametersAndLogLinesGoThroughTheDatabase()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string data = Plugins.TempFolder();
            var server = SqlServerStandIn.Start(port, data);
            try
            {
                Execute($"Server=127.0.0.1,{port};Database=master;User Id=sa;Password=x", "CREATE DATABASE SelvaTia");
                string connectionString = $"Server=127.0.0.1,{port};Database=SelvaTia;User Id=sa;Password=x";
                Execute(connectionString,
                    "CREATE TABLE TaskActionParameter (Id int IDENTITY(1,1) PRIMARY KEY, TaskScheduleId int NOT NULL, ActionType nvarchar(250), ParameterName nvarchar(250) NOT NULL, ParameterValue nvarchar(max))",
                    "CREATE TABLE TaskLog (Id int IDENTITY(1,1) PRIMARY KEY, TaskId int NOT NULL, Created datetime NOT NULL, LogEntry nvarchar(max))",
                    "INSERT INTO TaskActionParameter (TaskScheduleId, ActionType, ParameterName, ParameterValue) VALUES (3, 'Move/Copy Files', 'targetFolder', 'D:\\Issued\\[Project]')",
                    "INSERT INTO TaskActionParameter (TaskScheduleId, ActionType, ParameterName, ParameterValue) VALUES (3, 'Move/Copy Files', 'moveOrCopy', 'Move')",
                    "INSERT INTO TaskActionParameter (TaskScheduleId, ActionType, ParameterName, ParameterValue) VALUES (4, 'Post to FTP', 'server', 'ftp.example.com')");

                var parameters = new TaskActionService(connectionString).GetTaskActionParameterDictionary(3);
                Assert.Equal(2, parameters.Count);
                Assert.Equal("D:\\Issued\\[Project]", parameters["targetFolder"]);
                Assert.Equal("Move", parameters["moveOrCopy"]);

                new Task(connectionString) { Id = 7 }.AddToLog("Copied 2 files");
                using (var connection = new SqlConnection(connectionString))
                using (var command = new SqlCommand("SELECT LogEntry FROM TaskLog WHERE TaskId = 7", connection))
                {
                    connection.Open();
                    Assert.Equal("Copied 2 files", command.ExecuteScalar());
                }
            }
            finally
            {
                SqlServerStandIn.Stop(server);
                Directory.Delete(data, true);
            }
        }
    }
}
