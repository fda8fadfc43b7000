using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.DataAccess.Tests;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared;
using AdministratorConsole.Models.TaskController;
using AdministratorConsole.Models.TaskController.Partials;
using Xunit;
using Task = AdministratorConsole.Core.Models.DB.Task;

namespace AdministratorConsole.Tests
{
    public class TaskServerPagesTests : ConsoleTest
    {
        public TaskServerPagesTests(SelvaTiaServer server) : base(server)
        {
        }

        /// <summary>
        /// Checked in now. The coordinator page's count of available servers relies on that.
        /// </summary>
        private static TaskProcessor NewTaskProcessor(string server, int? officeId = null)
        {
            return new TaskProcessor { Server = server, Name = "Dalrafen", MaxNumberOfProcesses = 2, MaxMemoryConsumption = 80, DateLastCheckedIn = DateTime.Now, OfficeId = officeId };
        }

        /// <summary>
        /// A new data context on each call, so values come from the database rather than from the
        /// controller's context. Ordered by server, so assertions can compare by position.
        /// </summary>
        private static IList<TaskProcessor> Processors(string connectionString)
        {
            return new RevitDataContext(connectionString).TaskProcessors.OrderBy(tp => tp.Server).ToList();
        }

        // The page lists the task servers by server name; with the upgrade check off none offers
        // an upgrade.
        [Fact]
        public void TaskServersAreListedByServer()
        {
            string connectionString = _server.NewDatabase();
            var admin = NewUserWithRole(connectionString, "ada", "Administrator");
            Submit(connectionString, context =>
            {
                context.TaskProcessors.InsertOnSubmit(NewTaskProcessor("ZETA"));
                context.TaskProcessors.InsertOnSubmit(NewTaskProcessor("ALPHA"));
            });

            var page = (ViewResult)SignedIn<TaskController>(admin).TaskServers();

            var model = (TaskServersViewModel)page.Model;
            Assert.Equal(new[] { "ALPHA", "ZETA" }, model.TaskProcessors.Select(tp => tp.Server));
            Assert.All(model.TaskProcessors, tp => Assert.False(tp.UpgradeAvailable));
            Assert.Equal("TaskServers", model.MenuNavigationModel.ActiveMenu);
        }

        // One server or all of them are paused and unpaused, and the page is shown again.
        [Fact]
        public void TaskServersArePausedAndUnpaused()
        {
            string connectionString = _server.NewDatabase();
            var admin = NewUserWithRole(connectionString, "ada", "Administrator");
            var alpha = NewTaskProcessor("ALPHA");
            Submit(connectionString, context =>
            {
                context.TaskProcessors.InsertOnSubmit(alpha);
                context.TaskProcessors.InsertOnSubmit(NewTaskProcessor("BETA"));
            });

            // This controller is kept so the TempData its action leaves can be read.
            var controller = SignedIn<TaskController>(admin);
            var redirect = (RedirectToRouteResult)controller.PauseTaskServer(alpha.Id);
            Assert.Equal("TaskServers", redirect.RouteValues["action"]);
            Assert.Equal("The task server was successfully paused", controller.TempData["AlertMessage"]);
            // In the order ALPHA, BETA: only the server with alpha's id is paused.
            Assert.Equal(new[] { true, false }, Processors(connectionString).Select(tp => tp.IsPaused));

            // A null id pauses every server, including one that is already paused.
            SignedIn<TaskController>(admin).PauseTaskServer(null);
            Assert.All(Processors(connectionString), tp => Assert.True(tp.IsPaused));

            SignedIn<TaskController>(admin).UnpauseTaskServer(alpha.Id);
            // Unpausing by id leaves the other servers as they were.
            Assert.Equal(new[] { false, true }, Processors(connectionString).Select(tp => tp.IsPaused));

            SignedIn<TaskController>(admin).UnpauseTaskServer(null);
            Assert.All(Processors(connectionString), tp => Assert.False(tp.IsPaused));
        }

        // Purging asks first; a server that projects prefer stays, any other is removed.
        [Fact]
        public void PurgeKeepsAServerThatProjectsPrefer()
        {
            string connectionString = _server.NewDatabase();
            var admin = NewUserWithRole(connectionString, "ada", "Administrator");
            var preferred = NewTaskProcessor("ALPHA");
            var idle = NewTaskProcessor("BETA");
            Submit(connectionString, context =>
            {
                // The preferred server and the project are inserted through this row's references,
                // so neither needs an insert of its own.
                context.PreferredTaskProcessors.InsertOnSubmit(new PreferredTaskProcessor { Project = NewProject("Bridge"), TaskProcessor = preferred });
                context.TaskProcessors.InsertOnSubmit(idle);
            });

            // The id goes in as a string and comes back in the target action as
            // PurgeTaskServer/{id}.
            var confirm = (PartialViewResult)SignedIn<TaskController>(admin).PurgeTaskServerConfirm(idle.Id.ToString());
            Assert.Equal("Partials/ConfirmMessage", confirm.ViewName);
            Assert.Equal("PurgeTaskServer/" + idle.Id, ((DeleteConfirmViewModel)confirm.Model).TargetAction);

            // A new controller for each purge, so the alert that is read belongs to that action
            // alone.
            var controller = SignedIn<TaskController>(admin);
            controller.PurgeTaskServer(preferred.Id);
            Assert.Equal("The task server could not be purged because it has projects assigned to it.", controller.TempData["AlertMessage"]);

            controller = SignedIn<TaskController>(admin);
            controller.PurgeTaskServer(idle.Id);
            Assert.Equal("The task server was successfully purged", controller.TempData["AlertMessage"]);
            // ALPHA is still here after its refused purge, and BETA is gone.
            Assert.Equal(new[] { "ALPHA" }, Processors(connectionString).Select(tp => tp.Server));
        }

        // The global settings are shown by group and the posted values are stored.
        [Fact]
        public void GlobalSettingsAreShownByGroupAndSaved()
        {
            string connectionString = _server.NewDatabase();
            var admin = NewUserWithRole(connectionString, "ada", "Administrator");
            Submit(connectionString, context =>
            {
                // Values are stored as strings whatever their Type.
                context.TaskServerGlobalSettings.InsertOnSubmit(new TaskServerGlobalSetting { GroupName = "Revit", Name = "Revit Timeout", Type = "int", Value = "30", State = "Enabled" });
                context.TaskServerGlobalSettings.InsertOnSubmit(new TaskServerGlobalSetting { GroupName = "Revit", Name = "Revit Audit", Type = "bool", Value = "false", State = "Enabled" });
                context.TaskServerGlobalSettings.InsertOnSubmit(new TaskServerGlobalSetting { GroupName = "Email", Name = "Email Errors", Type = "bool", Value = "true", State = "Enabled" });
            });

            var model = (TaskServerConfigurationModel)((ViewResult)SignedIn<TaskController>(admin).Configuration()).Model;
            Assert.Equal(new[] { "Email", "Revit" }, model.Categories.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(2, model.Categories.Single(c => c.Name == "Revit").Settings.Count);

            // The shown model is edited and posted back, as the form would send it. Only Revit
            // Timeout changes.
            model.Categories.Single(c => c.Name == "Revit").Settings.Single(s => s.Name == "Revit Timeout").Value = "45";
            var controller = SignedIn<TaskController>(admin);
            controller.Configuration(model);

            Assert.Equal("Updated global task server configuration.", controller.TempData["AlertMessage"]);
            // Read through a new context, so the check is on the stored value.
            Assert.Equal("45", new RevitDataContext(connectionString).TaskServerGlobalSettings.Single(s => s.Name == "Revit Timeout").Value);
        }

        // Fallbacks are added for one office or for all, shown as a tree under their office, and
        // deleted.
        [Fact]
        public void OfficeFallbacksAreAddedShownAndDeleted()
        {
            string connectionString = _server.NewDatabase();
            var admin = NewUserWithRole(connectionString, "ada", "Administrator");
            var london = new Office { Name = "London" };
            var leeds = new Office { Name = "Leeds" };
            Submit(connectionString, context =>
            {
                context.Offices.InsertOnSubmit(london);
                context.Offices.InsertOnSubmit(leeds);
            });

            var form = (AddFallbackFormModel)((PartialViewResult)SignedIn<TaskController>(admin).GetAddFallbackForm(london.Id)).Model;
            Assert.Equal("London", form.MainOfficeName);
            // The form for London offers All and the other offices, never London itself.
            Assert.Equal(new[] { "All", "Leeds" }, form.AvailableOffices.Select(o => o.Name));

            SignedIn<TaskController>(admin).AddFallback(new AddFallbackFormModel { MainOffice = london.Id, OfficeId = leeds.Id, MinutesThreshold = 10 });
            // -1 as both main office and fallback means all offices. It shows up as a node with id
            // -1 holding a sub-node named All.
            SignedIn<TaskController>(admin).AddFallback(new AddFallbackFormModel { MainOffice = -1, OfficeId = -1, MinutesThreshold = 30 });

            var tree = (FallbacksModel)((ViewResult)SignedIn<TaskController>(admin).Fallbacks()).Model;
            var allOffices = tree.Nodes.Single(n => n.Id == -1);
            Assert.Equal("All", allOffices.SubNodes.Single().Name);
            Assert.Equal(30, allOffices.SubNodes.Single().Minutes);
            var londonFallback = tree.Nodes.Single(n => n.Name == "London").SubNodes.Single();
            Assert.Equal("Leeds", londonFallback.Name);
            Assert.Equal(10, londonFallback.Minutes);
            // Being London's fallback puts nothing under Leeds's own node.
            Assert.Empty(tree.Nodes.Single(n => n.Name == "Leeds").SubNodes);

            // The fallback's id goes in as a string, and the updated tree comes back as a partial.
            var afterDelete = (PartialViewResult)SignedIn<TaskController>(admin).DeleteFallback(londonFallback.Id.ToString());
            Assert.Equal("Partials/OfficeFallbackTreeView", afterDelete.ViewName);
            Assert.Empty(((FallbacksModel)afterDelete.Model).Nodes.Single(n => n.Name == "London").SubNodes);
        }

        // A coordinator sees the servers, projects, queue and alerts of their offices, the day's
        // tasks by hour and status, and drills down into one hour's tasks of one status.
        [Fact]
        public void CoordinatorSeesTheirOfficesAndDrillsDownIntoAnHour()
        {
            string connectionString = _server.NewDatabase();
            var coordinator = NewUserWithRole(connectionString, "cyd", "Project Coordinator");
            var london = new Office { Name = "London" };
            var project = NewProject("Bridge");
            var hour = DateTime.Now.AddHours(-2);
            // Cut to the start of the hour two hours back, so the tasks at +5, +10 and +40 minutes
            // share one hour. For example, at 14:25 the hour is 12:00 and the tasks fall at 12:05,
            // 12:10 and 12:40.
            hour = new DateTime(hour.Year, hour.Month, hour.Day, hour.Hour, 0, 0);
            // Every task belongs to the project, which gets the coordinator's office below. That
            // link is what brings the tasks onto the page.
            Func<string, DateTime, Task> task = (status, created) => new Task { RevitUserId = coordinator.Id, TypeName = "Export", Scope = "File", Target = "Deck.rvt", Status = status, DateCreated = created, Priority = 1, Name = "Export", LaunchedByType = "User", ProjectId = project.Id };
            Submit(connectionString, context =>
            {
                context.Offices.InsertOnSubmit(london);
                context.Projects.InsertOnSubmit(project);
            });
            Submit(connectionString, context =>
            {
                context.Tasks.InsertOnSubmit(task("Failed", hour.AddMinutes(5)));
                context.Tasks.InsertOnSubmit(task("Failed", hour.AddMinutes(40)));
                context.Tasks.InsertOnSubmit(task("Completed", hour.AddMinutes(10)));
                // The only New task, so the queue count of 1 is this one.
                context.Tasks.InsertOnSubmit(task("New", DateTime.Now));
                context.SystemAlerts.InsertOnSubmit(new SystemAlert { SystemAlertCategory = new SystemAlertCategory { Name = "General Administration" }, SystemAlertType = new SystemAlertType(), Message = "Disk low", Active = true, DateCreated = DateTime.Now });
            });
            // A third submit, because the project's office and the processor's office need ids
            // from the earlier submits.
            Submit(connectionString, context =>
            {
                context.Projects.Single(p => p.Id == project.Id).OfficeId = london.Id;
                context.TaskProcessors.InsertOnSubmit(NewTaskProcessor("ALPHA", london.Id));
            });
            // The coordinator sees only the offices assigned to them here.
            new OfficeRepository(connectionString).AssignUserToOffice(london.Id, coordinator.Id);

            var model = (TaskCoordinatorViewModel)((ViewResult)SignedIn<TaskController>(coordinator).TaskCoordinatorView()).Model;
            Assert.Equal(new[] { "London" }, model.Offices);
            Assert.Equal(1, model.ServersAvailable);
            Assert.Equal(1, model.ActiveProjects);
            Assert.Equal(1, model.TasksInQueue);
            Assert.Equal("Disk low", model.Alerts.Single().Message);
            // The two failed tasks, at +5 and +40 minutes, fall in one hour with a count of 2.
            Assert.Equal(2, model.Tasks.First(t => t.Status == "Failed").Count);

            // The hour in the sortable "s" form, yyyy-MM-ddTHH:mm:ss. Both failed tasks come back,
            // and the completed one in the same hour does not.
            var drillDown = (PartialViewResult)SignedIn<TaskController>(coordinator).DrillDownCoordinatorGridViewPartial(hour.ToString("s"), "Failed");
            Assert.Equal("Partials/CoordinatorDrilldown", drillDown.ViewName);
            Assert.Equal(2, ((List<Task>)drillDown.Model).Count);
        }

        // Over a range longer than a month, tasks of the same day of the month and hour in two
        // months fall in an hour of their own each.
        [Fact]
        public void CoordinatorChartOverMonthsKeepsTheSameHourOfTwoMonthsApart()
        {
            string connectionString = _server.NewDatabase();
            var coordinator = NewUserWithRole(connectionString, "cyd", "Project Coordinator");
            var london = new Office { Name = "London" };
            var project = NewProject("Bridge");
            var first = DateTime.Today.AddMonths(-2);
            // Two months back, on the 5th at 10:15. The second task falls a month later on the
            // same day and time.
            first = new DateTime(first.Year, first.Month, 5, 10, 15, 0);
            var second = first.AddMonths(1);
            Func<DateTime, Task> task = created => new Task { RevitUserId = coordinator.Id, TypeName = "Export", Scope = "File", Target = "Deck.rvt", Status = "Failed", DateCreated = created, Priority = 1, Name = "Export", LaunchedByType = "User", ProjectId = project.Id };
            Submit(connectionString, context =>
            {
                context.Offices.InsertOnSubmit(london);
                context.Projects.InsertOnSubmit(project);
            });
            Submit(connectionString, context =>
            {
                context.Tasks.InsertOnSubmit(task(first));
                context.Tasks.InsertOnSubmit(task(second));
                context.Projects.Single(p => p.Id == project.Id).OfficeId = london.Id;
            });
            new OfficeRepository(connectionString).AssignUserToOffice(london.Id, coordinator.Id);

            // The range runs from one day before the first task to one day after the second.
            // MM/dd/yyyy is written with the invariant culture, so the text does not depend on the
            // machine's culture.
            var chart = (PartialViewResult)SignedIn<TaskController>(coordinator).CoordinatorChartRebinding(first.AddDays(-1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), second.AddDays(1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));

            var model = (TaskCoordinatorViewModel)chart.Model;
            Assert.Equal(2, model.Tasks.Count);
            Assert.All(model.Tasks, t => Assert.Equal(1, t.Count));
            // Two distinct hours, each with one task. Keying the hour only by day of month and
            // hour would have merged them into one hour with a count of 2.
            Assert.Equal(2, model.Tasks.Select(t => t.HourCreated).Distinct().Count());
        }
    }
}
