using System;
using System.Linq;
using System.Reflection;
using Telsavia.Tasks.DataAccess;
using Xunit;

namespace Telsavia.Tasks.Tests
{
    public class TaskEngineTests : IClassFixture<SelvaTiaDatabase>
    {
        private readonly SelvaTiaDatabase _db;

        public TaskEngineTests(SelvaTiaDatabase db)
        {
            _db = db;
        }

        private Project addProject(string name)
        {
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var project = new Project { Name = name, ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "2024", Active = true, DateCreated = DateTime.Now, LastScanDate = DateTime.Now };
                context.Projects.InsertOnSubmit(project);
                context.SubmitChanges();
                return project;
            }
        }

        // The scheduler's 27-second pass turns a timed schedule that is due into a task row for the
        // task processors.
        [Fact]
        public void DueScheduleBecomesATask()
        {
            var project = addProject("Scheduled " + Guid.NewGuid().ToString("N"));
            runDueSchedule(project.Id, "Nightly export", "Weekly", null);

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var task = context.Tasks.Single(t => t.ProjectId == project.Id);
                Assert.Equal("ExportData", task.TypeName);
                Assert.Equal(Task.TaskStatusEnum.New.ToString(), task.Status);
            }
        }

        // A file-scope schedule on a Revit Server 2024 project with an external model that has no
        // version of its own: the task manager gives the model's task the project's version.
        [Fact]
        public void ExternalModelTaskTakesTheRevitServerVersion()
        {
            var project = addProject("External " + Guid.NewGuid().ToString("N"));
            var schedule = new TaskSchedule { Name = "Model export", Enabled = true, TaskType = "ExportData", Scope = "File", Target = "Tower/Link.rvt", ProjectId = project.Id, Priority = 5 };
            var user = new AdministratorConsole.Core.Models.DB.RevitUser { InternalId = Guid.NewGuid().ToString(), ExternalId = Guid.NewGuid().ToString(), Email = "a@example.com", Firstname = "A", Lastname = "A", RevitUsername = "a", AutodeskId = "", DateCreated = DateTime.Now };
            using (var admin = new AdministratorConsole.Core.Models.DB.RevitDataContext(_db.ConnectionString))
            {
                admin.RevitUsers.InsertOnSubmit(user);
                admin.SubmitChanges();
            }
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                context.ExternalRevitModels.InsertOnSubmit(new ExternalRevitModel { ExternalId = Guid.NewGuid().ToString(), ProjectId = project.Id, Path = "Tower/Link.rvt", Priority = 1, AddedBy = user.Id, Added = DateTime.Now, LastModified = DateTime.Now, LastModifiedBy = "" });
                context.SubmitChanges();
            }

            var tasks = new TaskManager(_db.ConnectionString, new Settings(_db.ConnectionString), true).CreateTasks(schedule, project, "TASKHOST");

            Assert.Equal("2024", Assert.Single(tasks).ProcessingApplication);
        }

        // A due two-weekly schedule with no days chosen has no next run time: the scheduler's pass
        // logs it and makes no task for it, and goes on.
        [Fact]
        public void TwoWeekScheduleWithoutDaysMakesNoTask()
        {
            var project = addProject("Fortnightly " + Guid.NewGuid().ToString("N"));
            runDueSchedule(project.Id, "Fortnightly export", "2weeks", "");

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                Assert.Empty(context.Tasks.Where(t => t.ProjectId == project.Id).ToList());
        }

        // Stores a timed project schedule that fell due two minutes ago and runs one pass of the
        // scheduler over it.
        private void runDueSchedule(int projectId, string name, string timedScheduleType, string daysOfWeek)
        {
            var due = DateTime.Now.AddMinutes(-2);
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                context.TaskSchedules.InsertOnSubmit(new TaskSchedule
                {
                    Name = name, Enabled = true, TaskType = "ExportData", Scope = "Project", Target = "", ProjectId = projectId,
                    ScheduleOption = TaskSchedule.ScheduleOptionEnum.Timed.ToString(), ScheduleTime = due.TimeOfDay, NextRunTime = due,
                    Priority = 5, LastModified = DateTime.Now, TimedScheduleType = timedScheduleType, DaysOfWeek = daysOfWeek
                });
                context.SubmitChanges();
            }

            var manager = new ScheduleManager("TASKHOST", _db.ConnectionString);
            typeof(ScheduleManager).GetMethod("checkScheduledTasks", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null);
        }

        // The task monitor errors out a task that has been in progress past the timeout with no
        // recent log output.
        [Fact]
        public void StuckTaskIsCaughtByTheMonitor()
        {
            var project = addProject("Monitored " + Guid.NewGuid().ToString("N"));
            int taskId;
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var task = new Task { RevitUserId = 0, TypeName = "ExportData", Scope = "Project", Target = "", Status = Task.TaskStatusEnum.InProgress.ToString(), DateCreated = DateTime.Now.AddHours(-6), StartDate = DateTime.Now.AddHours(-5), Priority = 5, ProjectId = project.Id, Name = "Export", Processor = "TS1\\P1" };
                context.Tasks.InsertOnSubmit(task);
                context.SubmitChanges();
                taskId = task.Id;
            }

            var settings = new Settings(_db.ConnectionString);
            new TaskMonitoring(_db.ConnectionString, settings, new TaskManager(_db.ConnectionString, settings, true)).Monitor();

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var task = context.Tasks.Single(t => t.Id == taskId);
                Assert.Equal(Task.TaskStatusEnum.Error.ToString(), task.Status);
                Assert.Contains("TOO LONG", task.ErrorMessage);
            }
        }

        // A long-running task that still writes to its log is alive, and the monitor leaves it be.
        [Fact]
        public void LongTaskWithRecentLogIsLeftRunning()
        {
            var project = addProject("Logging " + Guid.NewGuid().ToString("N"));
            int taskId;
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var task = new Task { RevitUserId = 0, TypeName = "ExportData", Scope = "Project", Target = "", Status = Task.TaskStatusEnum.InProgress.ToString(), DateCreated = DateTime.Now.AddHours(-6), StartDate = DateTime.Now.AddHours(-5), Priority = 5, ProjectId = project.Id, Name = "Export", Processor = "TS1\\P1" };
                task.TaskLogs.Add(new TaskLog { Created = DateTime.Now.AddMinutes(-10), LogEntry = "Exporting sheet 40 of 90" });
                context.Tasks.InsertOnSubmit(task);
                context.SubmitChanges();
                taskId = task.Id;
            }

            var settings = new Settings(_db.ConnectionString);
            new TaskMonitoring(_db.ConnectionString, settings, new TaskManager(_db.ConnectionString, settings, true)).Monitor();

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                Assert.Equal(Task.TaskStatusEnum.InProgress.ToString(), context.Tasks.Single(t => t.Id == taskId).Status);
        }

        // An active health rule (CPU over 90 on any server) and a local server's reading of 97.5:
        // the alert manager's pass mails the rule's recipients through the SMTP server the system
        // settings name.
        [Fact]
        public void HealthRulePastItsLimitSendsItsAlertMail()
        {
            using (var smtp = new SmtpListener())
            {
                using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                {
                    context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "Smtp Server", Value = "127.0.0.1", DataType = "String" });
                    context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "Smtp Port", Value = smtp.Port.ToString(), DataType = "Int" });
                    var package = new ServerHealthPackage { LocalServer = new LocalServer { Name = "ACCEL1", WebserviceInstallation = "", ConnectionType = "LAN" }, DateCreated = DateTime.Now.AddMinutes(-5) };
                    package.ServerDiagnostics.Add(new ServerDiagnostic { Name = "CPU", Value = 97.5 });
                    context.ServerHealthPackages.InsertOnSubmit(package);
                    context.ServerMetricAlerts.InsertOnSubmit(new ServerMetricAlert { Active = true, LocalServer = "ALL", Metric = "CPU", ChangeType = "GT", Amount = 90, Notify = "ops@firm.example" });
                    context.SubmitChanges();
                }

                var manager = new ScheduleManager("TASKHOST", _db.ConnectionString);
                manager.InitAlertMgr(null);
                manager.AlertMgr.Synch();

                var mail = smtp.Received(TimeSpan.FromSeconds(10));
                Assert.Contains("RCPT TO:<ops@firm.example>", mail);
                Assert.Contains("Subject: Diagnostic Alert for Server: ACCEL1", mail);
            }
        }

        // Three copies of one project listed for another server, all made at the same moment: the
        // nightly duplicate cleanup keeps one of them (the newest row) and removes the others.
        [Fact]
        public void DuplicateRemoteProjectsKeepOneCopy()
        {
            var name = "Remote tower " + Guid.NewGuid().ToString("N");
            var created = DateTime.Now.AddDays(-3);
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                for (int i = 0; i < 3; i++)
                    context.RemoteProjects.InsertOnSubmit(new RemoteProject { Name = name, ExternalId = Guid.NewGuid().ToString(), CentralServerName = "OTHERHOST", DateCreated = created, Active = true });
                context.SubmitChanges();
            }

            new Cleanup(_db.ConnectionString, new Settings(_db.ConnectionString), null).CleanupDuplicateRemotes();

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                Assert.Single(context.RemoteProjects.Where(r => r.Name == name).ToList());
        }

        // Two- and three-weekly schedules on Mondays whose start lies five weeks ahead: the first
        // run is the start itself, not an earlier Monday of the cycle.
        [Fact]
        public void MultiWeekScheduleFirstRunsOnItsStart()
        {
            var now = new DateTime(2025, 1, 1, 10, 0, 0);   // a Wednesday
            var start = new DateTime(2025, 2, 3);           // the Monday five weeks later

            Assert.Equal(start.AddHours(9), ExternalAdminConsole.TaskSchedulingHelper.GetNextRunTime("2weeks", "Monday", start.ToString(), 9, 0, now));
            Assert.Equal(start.AddHours(9), ExternalAdminConsole.TaskSchedulingHelper.GetNextRunTime("3weeks", "Monday", start.ToString(), 9, 0, now));
        }

        // The trigger processors of two tenants on one Service Bus client, as the trigger manager
        // asks for them: each has its own, and closing one leaves the other open. Nothing is
        // received (the namespace can't be had here).
        [Fact]
        public async System.Threading.Tasks.Task TriggerProcessorsOfTwoTenantsAreSeparate()
        {
            var client = new IntegrationEventProcessor.IntegrationEventServiceClient("Endpoint=sb://triggers.example.servicebus.windows.net/;SharedAccessKeyName=listen;SharedAccessKey=a2V5");
            var first = client.CreateProcessor("tenant-a");
            var second = client.CreateProcessor("tenant-b");

            await first.DisposeAsync();

            Assert.True(first.IsClosed);
            Assert.False(second.IsClosed);
        }

        // A client made again with another connection string, as the trigger manager is after a
        // bus error with the subscription key fetched anew, talks to that string's namespace: its
        // processor's errors name it.
        [Fact]
        public async System.Threading.Tasks.Task AClientWithAnotherConnectionStringUsesItsNamespace()
        {
            new IntegrationEventProcessor.IntegrationEventServiceClient("Endpoint=sb://old-triggers.example.servicebus.windows.net/;SharedAccessKeyName=listen;SharedAccessKey=a2V5");
            var client = new IntegrationEventProcessor.IntegrationEventServiceClient("Endpoint=sb://new-triggers.example.servicebus.windows.net/;SharedAccessKeyName=listen;SharedAccessKey=a2V5");
            var processor = client.CreateProcessor("tenant-a");
            var failedNamespace = new System.Threading.Tasks.TaskCompletionSource<string>();
            processor.ProcessErrorAsync += args => { failedNamespace.TrySetResult(args.FullyQualifiedNamespace); return System.Threading.Tasks.Task.CompletedTask; };

            await processor.StartProcessingAsync();
            await System.Threading.Tasks.Task.WhenAny(failedNamespace.Task, System.Threading.Tasks.Task.Delay(60000));
            await processor.StopProcessingAsync();
            await processor.DisposeAsync();

            Assert.Equal("new-triggers.example.servicebus.windows.net", failedNamespace.Task.Result);
        }

        // A ProjectWise document set whose load fails (here: the native library is missing) is not
        // handed back half filled: its constructor passes the failure on.
        [Fact]
        public void ADocumentSetWhoseLoadFailsIsNotMade()
        {
            Assert.Throws<DllNotFoundException>(() => new ProjectWiseBridge.ProjectWiseDocumentSet(null, 7));
            Assert.Throws<DllNotFoundException>(() => new ProjectWiseBridge.ProjectWiseDocumentSet(null, 7, 0));
        }

        // The service finds its project monitors as MEF exports in its own folder: the three in this
        // library and the ProjectWise plug-in.
        [Fact]
        public void MefScanFindsTheFourMonitors()
        {
            var monitors = new ProjectMonitorManager(_db.ConnectionString, new Settings(_db.ConnectionString), null, new ExceptionCounts(), null, false, false, true, true, false);

            Assert.Equal(4, monitors.AvailableNumberOfProjects);
            Assert.Equal("Telsavia.Tasks.ProjectMonitors.FileBasedProjectMonitor", monitors.GetProjectMonitor("FileBased").GetType().FullName);
            Assert.Equal("Telsavia.Tasks.DataAccess.BIM360Monitor", monitors.GetProjectMonitor("BIM360DOCS").GetType().FullName);
            Assert.Equal("Telsavia.Tasks.ProjectMonitors.RemoteRevitServerProjectMonitor", monitors.GetProjectMonitor("RemoteRevitServer").GetType().FullName);
            Assert.Equal("Dalrafen.ProjectWiseMonitor.ProjectWiseMonitor", monitors.GetProjectMonitor("ProjectWise").GetType().FullName);
        }
    }
}
