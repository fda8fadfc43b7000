/*
 * Tests the TaskUtility Controller against a SQL Server shared by the SqlServer collection, on a
 * fresh catalog per test whose schema comes from the shared mapping. Rows are seeded with
 * RevitDataContext, and the Controller is built with the fixture's server and a Feedback that
 * records its messages. Results are read back through the tool's own SelvaTiaDataContext. The
 * connection setting lives in static Settings.Default, and each test sets it before it builds a
 * Controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.TaskUtility;
using Dalrafen.TaskUtility.Data;
using AdministratorConsole.Core.Models.DB.Tests;
using Db = AdministratorConsole.Core.Models.DB;
using Xunit;

namespace WinFormsTools.Tests
{
    /// <summary>
    /// 023 Dalrafen.TaskUtility: the Controller's jobs on a SelvaTia database made from the shared
    /// mapping in the stand-in; rows are seeded through that mapping.
    /// </summary>
    [Collection("SqlServer")]
    public class TaskUtilityTests
    {
        /// <summary>
        /// Keeps log and status messages in one list, in arrival order, so a test can search both
        /// at once.
        /// </summary>
        private class Feedback : IFeedback
        {
            public List<string> Lines = new List<string>();
            public void AddToLog(string msg) { Lines.Add(msg); }
            public void UpdateStatus(string msg) { Lines.Add(msg); }
        }

        private readonly SqlServerFixture _sql;
        private readonly string _connStr;

        public TaskUtilityTests(SqlServerFixture sql)
        {
            _sql = sql;
            // A random suffix gives each test its own catalog, since xUnit constructs the class
            // once per test.
            var db = "TaskUtility" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Dalrafen.TaskUtility.Properties.Settings.Default["SelvaTiaConnectionString"] =
                "Data Source=[DBSERVER];Initial Catalog=" + db + ";User ID=sa;Password=sa;";
            _connStr = _sql.ConnectionString(db);
            SelvaTiaSchema.Create(_connStr);
        }

        private static Db.Project project(string name)
        {
            return new Db.Project { Name = name, ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "File", Active = true };
        }

        /// <summary>
        /// The task's Name repeats its status so rows can be told apart, and the message is
        /// optional so tests can use null, empty or text.
        /// </summary>
        private static Db.Task task(Db.Project p, string status, string error = null)
        {
            return new Db.Task { TypeName = "Export", Scope = "Project", Target = "x", Status = status, ErrorMessage = error, DateCreated = DateTime.Now, ProjectId = p.Id, Name = status };
        }

        private static Db.TaskSchedule schedule(Db.Project p, string name, string type)
        {
            // An enabled daily schedule of the given type on the given project.
            return new Db.TaskSchedule { Name = name, TaskType = type, Scope = "Project", Target = "t", ProjectId = p.Id, ScheduleOption = "Daily", Enabled = true, LastModified = DateTime.Now };
        }

        [Fact]
        public void ManageCurrentTasksAndTaskSetups_FindTheirListsAfterAGoodConnectionTest()
        {
            using (var dc = new Db.RevitDataContext(_connStr))
            {
                var office = new Db.Office { Name = "Boston" };
                dc.Offices.InsertOnSubmit(office);
                dc.SubmitChanges();
                var p = project("P1");
                p.OfficeId = office.Id;
                dc.Projects.InsertOnSubmit(p);
                dc.SubmitChanges();
                dc.GetTable<Db.Task>().InsertAllOnSubmit(new[] { task(p, "New"), task(p, "Claimed"), task(p, "Error") });
                dc.TaskSchedules.InsertOnSubmit(schedule(p, "Nightly", "Export"));
                dc.SubmitChanges();
            }

            // Current tasks are the New and Claimed ones; the Error task is left out.
            var controller = new Controller(_sql.Server, new Feedback());
            // TestConnect runs first, before the lists are read.
            controller.TestConnect();

            // What the two forms load when they open.
            Assert.Equal(new[] { "Claimed", "New" }, controller.GetCurrentTasks().Select(t => t.Status).OrderBy(s => s));
            // Each returned project reaches its Office, so the office name can be read.
            Assert.Equal("P1 Boston", controller.GetAllProjects().Select(p => p.Name + " " + p.Office.Name).Single());
            Assert.Equal("Nightly", controller.GetAllTaskSchedules().Single().Name);
        }

        [Fact]
        public void TestConnect_PassesOnTheErrorOfADatabaseWithoutTheSchema()
        {
            // Creates a bare catalog through master, so the database exists but has none of the
            // tool's tables.
            var db = "NoSchema" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var conn = new System.Data.SqlClient.SqlConnection(_sql.ConnectionString("master")))
            {
                conn.Open();
                new System.Data.SqlClient.SqlCommand("CREATE DATABASE " + db, conn).ExecuteNonQuery();
            }
            // Replaces the constructor's setting so the tool opens the bare catalog instead.
            Dalrafen.TaskUtility.Properties.Settings.Default["SelvaTiaConnectionString"] = "Data Source=[DBSERVER];Initial Catalog=" + db + ";User ID=sa;Password=sa;";
            var feedback = new Feedback();

            // The error is thrown on to the caller and is also reported through feedback in a line
            // that starts with Database Error.
            Assert.ThrowsAny<Exception>(() => new Controller(_sql.Server, feedback).TestConnect());
            Assert.Contains(feedback.Lines, l => l.StartsWith("Database Error"));
        }

        [Fact]
        public void PurgeErrorTasks_DeletesErrorTasksWithTheirLogsAndParameters()
        {
            using (var dc = new Db.RevitDataContext(_connStr))
            {
                var p = project("P1");
                dc.Projects.InsertOnSubmit(p);
                dc.SubmitChanges();
                var error = task(p, "Error", "boom");
                // Five tasks, of which only one has status Error; the Completed ones carry a
                // message or an empty one.
                dc.GetTable<Db.Task>().InsertAllOnSubmit(new[] { error, task(p, "New"), task(p, "CompletedWithErrors"), task(p, "Completed", "warn"), task(p, "Completed", "") });
                dc.SubmitChanges();
                dc.TaskLogs.InsertOnSubmit(new Db.TaskLog { TaskId = error.Id, Created = DateTime.Now, LogEntry = "failed" });
                dc.TaskParameters.InsertOnSubmit(new Db.TaskParameter { TaskId = error.Id, Name = "Dalrafen.Project", Value = "P1" });
                dc.SubmitChanges();
            }

            var controller = new Controller(_sql.Server, new Feedback());
            // false limits the list to status Error.
            var errorTasks = controller.GetErrorTasks(false);
            Assert.Equal(new[] { "Error" }, errorTasks.Select(t => t.Status));
            // Deleting also removes the task's logs and parameters, and writes one audit row with
            // the number of tasks.
            controller.DeleteTasks(errorTasks);

            using (var dc = new SelvaTiaDataContext(_connStr))
            {
                // Four tasks remain, so only the Error task was deleted.
                Assert.Equal(4, dc.Tasks.Count());
                Assert.False(dc.Tasks.Any(t => t.Status == "Error"));
                Assert.Equal(0, dc.TaskLogs.Count());
                Assert.Equal(0, dc.TaskParameters.Count());
                Assert.Equal("Force Deletion of 1 task(s)", dc.Logs.Single().Action);
            }
        }

        [Fact]
        public void GetErrorTasks_WithCompletedWithErrors_AddsCompletedTasksThatCarryAMessage()
        {
            using (var dc = new Db.RevitDataContext(_connStr))
            {
                var p = project("P1");
                dc.Projects.InsertOnSubmit(p);
                dc.SubmitChanges();
                // Six tasks: Error, New, CompletedWithErrors, and Completed with text, with empty
                // text and with null.
                dc.GetTable<Db.Task>().InsertAllOnSubmit(new[] { task(p, "Error"), task(p, "New"), task(p, "CompletedWithErrors"), task(p, "Completed", "warn"), task(p, "Completed", ""), task(p, "Completed") });
                dc.SubmitChanges();
            }

            var errorTasks = new Controller(_sql.Server, new Feedback()).GetErrorTasks(true);

            // With true, the list adds CompletedWithErrors and the Completed task whose message
            // has text; empty and null messages stay out. A null message prints as nothing after
            // the colon.
            Assert.Equal(new[] { "Completed:warn", "CompletedWithErrors:", "Error:" },
                errorTasks.Select(t => t.Status + ":" + t.ErrorMessage).OrderBy(s => s));
        }

        [Fact]
        public void CopyTaskSchedules_CopiesParametersAndRebuildsTheSequenceInTheTargetProject()
        {
            int targetId;
            using (var dc = new Db.RevitDataContext(_connStr))
            {
                var source = project("Source");
                var target = project("Target");
                dc.GetTable<Db.Project>().InsertAllOnSubmit(new[] { source, target });
                dc.SubmitChanges();
                targetId = target.Id;
                // The source holds a TaskSequence schedule whose sequence row points at an Export
                // child with one parameter and one action parameter.
                var seq = schedule(source, "Nightly", "TaskSequence");
                var child = schedule(source, "Export", "Export");
                child.TaskScheduleParameters.Add(new Db.TaskScheduleParameter { Name = "Format", Value = "IFC" });
                child.TaskActionParameters.Add(new Db.TaskActionParameter { ActionType = "copy files", ParameterName = "Destination", ParameterValue = "/out" });
                dc.GetTable<Db.TaskSchedule>().InsertAllOnSubmit(new[] { seq, child });
                dc.SubmitChanges();
                dc.TaskSequences.InsertOnSubmit(new Db.TaskSequence { ParentId = seq.Id, ChildId = child.Id, SequenceNo = 1 });
                dc.SubmitChanges();
            }

            var controller = new Controller(_sql.Server, new Feedback());
            // Only the sequence is chosen for copying.
            var toCopy = controller.GetAllTaskSchedules().Where(s => s.Name == "Nightly").ToList();
            var targets = controller.GetAllProjects().Where(p => p.Name == "Target").ToList();
            // Copying the sequence also brings its child into the target project.
            controller.CopyTaskSchedules(toCopy, targets);

            using (var dc = new SelvaTiaDataContext(_connStr))
            {
                var copies = dc.TaskSchedules.Where(s => s.ProjectId == targetId).ToList();
                Assert.Equal(new[] { "Export", "Nightly" }, copies.Select(s => s.Name).OrderBy(n => n));
                var childCopy = copies.Single(s => s.Name == "Export");
                var seqCopy = copies.Single(s => s.Name == "Nightly");
                // The child's parameters and action parameters were copied along with it.
                Assert.Equal("IFC", childCopy.TaskScheduleParameters.Single().Value);
                Assert.Equal("/out", childCopy.TaskActionParameters.Single().ParameterValue);
                // The new sequence row links the copied parent to the copied child, not to the
                // source child, and keeps SequenceNo 1.
                var newSeq = dc.TaskSequences.Single(s => s.ParentId == seqCopy.Id);
                Assert.Equal(childCopy.Id, newSeq.ChildId);
                Assert.Equal(1, newSeq.SequenceNo);
            }
        }

        [Fact]
        public void SetTaskStatus_Killed_LogsEachTaskAndAuditsTheChange()
        {
            using (var dc = new Db.RevitDataContext(_connStr))
            {
                var p = project("P1");
                dc.Projects.InsertOnSubmit(p);
                dc.SubmitChanges();
                dc.GetTable<Db.Task>().InsertAllOnSubmit(new[] { task(p, "New"), task(p, "Claimed"), task(p, "Error") });
                dc.SubmitChanges();
            }

            var controller = new Controller(_sql.Server, new Feedback());
            // Two of the three tasks are current; the Error task is not.
            var current = controller.GetCurrentTasks();
            Assert.Equal(2, current.Count);
            controller.SetTaskStatus(current, "Killed");

            using (var dc = new SelvaTiaDataContext(_connStr))
            {
                // ToList before OrderBy sorts in memory, and the Error task keeps its status.
                Assert.Equal(new[] { "Error", "Killed", "Killed" }, dc.Tasks.Select(t => t.Status).ToList().OrderBy(x => x));
                // Each killed task gets its own log entry, while the change is audited only once
                // in Logs.
                Assert.Equal(2, dc.TaskLogs.Count(l => l.LogEntry.StartsWith("Task Killed from DalrafenTaskUtility")));
                Assert.Equal("Forced Change of Status to: Killed", dc.Logs.Single().Action);
            }
        }
    }
}
