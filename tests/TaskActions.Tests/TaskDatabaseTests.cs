/*
 * Starts its own SQL Server process on a free port, creates the SelvaTia schema, and stores two
 * task schedules with action parameters plus one running task through RevitDataContext. It then
 * reads the first schedule's parameters through TaskActionService and writes a log line through
 * TaskActionAPI.Task. A direct query checks that the line reached the TaskLog table. The finally
 * block stops the server and deletes its data folder whether or not the asserts pass.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Tests;
using SpacePlanning.Tests;
using TaskActionAPI;
using Task = TaskActionAPI.Task;
using Xunit;

namespace TaskActions.Tests
{
    public class TaskDatabaseTests
    {
        // A task definition's action parameters come from the database, and the action's log lines
        // go back into the task's log there.
        [Fact]
        public void ActionParametersAndLogLinesGoThroughTheDatabase()
        {
            // Port 0 lets the OS choose a free port, which is released for the server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string data = Plugins.TempFolder();
            var server = SqlServerStandIn.Start(port, data);
            try
            {
                string connectionString = $"Server=127.0.0.1,{port};Database=SelvaTia;User Id=sa;Password=x";
                SelvaTiaSchema.Create(connectionString);
                int scheduleId, taskId;
                using (var context = new RevitDataContext(connectionString))
                {
                    // One project owns both schedules.
                    var project = new Project { Name = "Tower", ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "2024" };
                    // Builds a manual project-scoped "Task Action" schedule named after the action
                    // it runs.
                    Func<string, TaskSchedule> schedule = action => new TaskSchedule { Name = action, TaskType = "Task Action", Scope = "Project", Target = "", ScheduleOption = "Manual", LastModified = DateTime.Now, Project = project };
                    // The second schedule's own parameter lets the test check that lookup by
                    // schedule Id returns only that schedule's rows.
                    TaskSchedule issue = schedule("Move/Copy Files"), post = schedule("Post to FTP");
                    issue.TaskActionParameters.Add(new TaskActionParameter { ActionType = "Move/Copy Files", ParameterName = "targetFolder", ParameterValue = "D:\\Issued\\[Project]" });
                    issue.TaskActionParameters.Add(new TaskActionParameter { ActionType = "Move/Copy Files", ParameterName = "moveOrCopy", ParameterValue = "Move" });
                    post.TaskActionParameters.Add(new TaskActionParameter { ActionType = "Post to FTP", ParameterName = "server", ParameterValue = "ftp.example.com" });
                    var task = new AdministratorConsole.Core.Models.DB.Task { TypeName = "Task Action", Scope = "Project", Target = "", Status = "Running", DateCreated = DateTime.Now };
                    context.TaskSchedules.InsertOnSubmit(issue);
                    context.TaskSchedules.InsertOnSubmit(post);
                    context.Tasks.InsertOnSubmit(task);
                    context.SubmitChanges();
                    // Ids are read after SubmitChanges, once the database has assigned them.
                    scheduleId = issue.Id;
                    taskId = task.Id;
                }

                var parameters = new TaskActionService(connectionString).GetTaskActionParameterDictionary(scheduleId);
                // Two rather than three confirms that the other schedule's "server" parameter is
                // left out.
                Assert.Equal(2, parameters.Count);
                Assert.Equal("D:\\Issued\\[Project]", parameters["targetFolder"]);
                Assert.Equal("Move", parameters["moveOrCopy"]);

                // Here Task is TaskActionAPI.Task through the alias above; it is given only the
                // connection string and the task Id.
                new Task(connectionString) { Id = taskId }.AddToLog("Copied 2 files");
                using (var connection = new SqlConnection(connectionString))
                using (var command = new SqlCommand("SELECT LogEntry FROM TaskLog WHERE TaskId = " + taskId, connection))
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
