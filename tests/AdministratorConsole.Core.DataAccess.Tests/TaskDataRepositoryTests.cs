/*
 * Checks the task repositories against a fresh database per test. The tests cover how a task
 * server picks and claims waiting tasks, which manual definitions users may launch, how the latest
 * plug-in version is chosen, what a project coordinator's reports hold, and the raw-SQL clean-up
 * of schedules. Rows are seeded in stages through Submit, because tasks, subtasks and links need
 * ids that exist only after an earlier SubmitChanges. Results are then read through a repository
 * and checked again through a separate data context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.DataAccess.Tests
{
    public class TaskDataRepositoryTests : SelvaTiaTest
    {
        public TaskDataRepositoryTests(SelvaTiaServer server) : base(server)
        {
        }

        /// <summary>
        /// ParentId comes from parent.Id, so a parent must be submitted before its subtasks are
        /// built; otherwise its Id is still 0.
        /// </summary>
        private static Task NewTask(RevitUser user, string type, int priority, string status = "New", Task parent = null)
        {
            return new Task { RevitUserId = user.Id, TypeName = type, Scope = "File", Target = "RSN://rs1/Projects/P/M.rvt", Status = status, DateCreated = DateTime.Now, Priority = priority, Name = type + priority, ParentId = parent?.Id, LaunchedByType = "User" };
        }

        /// <summary>
        /// Builds an enabled manual schedule; only the manual and administrator flags vary between
        /// tests.
        /// </summary>
        private static TaskSchedule NewSchedule(Project project, string name, bool manual = true, bool adminRequired = false)
        {
            return new TaskSchedule { Project = project, Name = name, Enabled = true, TaskType = "Export", Scope = "File", Target = "", ScheduleOption = "Manual", ManualLaunchable = manual, AdministratorRequired = adminRequired, LastModified = DateTime.Now, DaysOfWeek = "", TimedScheduleType = "" };
        }

        // A task server picks the waiting top-level tasks of its types, highest priority first,
        // claims one, finds its subtasks, cancels them and logs against the task.
        [Fact]
        public void TaskServerPicksClaimsAndClosesTasks()
        {
            string connectionString = _server.NewDatabase();
            var user = NewUser("t");
            Task low = null, high = null, parent = null;
            Submit(connectionString, context =>
            {
                // The user is submitted first because NewTask copies user.Id, which is 0 until the
                // row exists.
                context.RevitUsers.InsertOnSubmit(user);
                ((IRevitDataContext)context).SubmitChanges();
                low = NewTask(user, "Export", 5);
                // The type differs in case and has a trailing space, yet the task is still picked
                // for "export". Type matching therefore ignores both.
                high = NewTask(user, "export ", 1);
                parent = NewTask(user, "Export", 3);
                context.Tasks.InsertOnSubmit(low);
                context.Tasks.InsertOnSubmit(high);
                context.Tasks.InsertOnSubmit(parent);
                // Neither the Audit task nor the completed Export task may be offered.
                context.Tasks.InsertOnSubmit(NewTask(user, "Audit", 0));
                context.Tasks.InsertOnSubmit(NewTask(user, "Export", 0, "Completed"));
                ((IRevitDataContext)context).SubmitChanges();
                // The subtasks need parent.Id, so they are queued only after the second
                // SubmitChanges.
                context.Tasks.InsertOnSubmit(NewTask(user, "Export", 0, "New", parent));
                context.Tasks.InsertOnSubmit(NewTask(user, "Export", 0, "New", parent));
            });

            using (var repository = new TasksDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                // Lower Priority numbers come first: high (1), parent (3), low (5). The two
                // subtasks have priority 0 yet are absent, so only top-level tasks are offered.
                var available = repository.GetAvailableTasks(new List<string> { "export" }, null, false);
                Assert.Equal(new[] { high.Id, parent.Id, low.Id }, available.Select(t => t.Id));
                // A limit of 2 keeps the first two of that order.
                Assert.Equal(new[] { high.Id, parent.Id }, repository.GetAvailableTasks(new List<string> { "export" }, 2, false).Select(t => t.Id));
                // Both subtasks of the parent are found from the list of available tasks.
                Assert.Equal(2, repository.GetAllChildTasks(available).Count);

                var claimed = repository.GetAvailableTask(parent.Id);
                // A claim sets Processing and a processor of the form server\name, and Save writes
                // both to the database.
                claimed.Status = TaskStatus.Processing.ToString();
                claimed.Processor = "srv\\tp1";
                repository.Save();
                // Once claimed, the task is no longer available.
                Assert.Null(repository.GetAvailableTask(parent.Id));
                // The server and name given here must match the two parts of the stored processor
                // string.
                Assert.Equal(new[] { parent.Id }, repository.GetMyCurrentTasks("srv", "tp1").Select(t => t.Id));

                IList<int> childIds = repository.GetAllChildTaskIds(claimed);
                repository.SetAllTaskStatuses(childIds, TaskStatus.Cancelled.ToString(), "Parent task was killed.");
                repository.InsertTaskLog(new TaskLog { Task = claimed, Created = DateTime.Now, LogEntry = "Starting Post Action: Copy" });
            }

            using (var context = new RevitDataContext(connectionString))
            {
                // A fresh context confirms that the status change reached the database.
                Assert.All(context.Tasks.Where(t => t.ParentId == parent.Id), t => Assert.Equal("Cancelled", t.Status));
                Assert.Equal("Starting Post Action: Copy", context.TaskLogs.Single(l => l.TaskId == parent.Id).LogEntry);
            }
        }

        // Users launch the enabled manual definitions by hand; those needing an administrator are
        // only offered to administrators.
        [Fact]
        public void ManualTaskDefinitionsDependOnAdministratorAccess()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            Submit(connectionString, context =>
            {
                context.TaskSchedules.InsertOnSubmit(NewSchedule(project, "Anyone"));
                context.TaskSchedules.InsertOnSubmit(NewSchedule(project, "AdminOnly", adminRequired: true));
                context.TaskSchedules.InsertOnSubmit(NewSchedule(project, "Scheduled", manual: false));
            });

            using (var repository = new TasksDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                // A plain user sees only the manual definition that needs no administrator; the
                // non-manual one is never offered.
                Assert.Equal(new[] { "Anyone" }, repository.GetAllManualTaskSchedules(project.Id).Select(s => s.Name));
                // Administrators also get the administrator-only definition. The non-manual one is
                // still excluded, and names are sorted because order is not asserted.
                Assert.Equal(new[] { "AdminOnly", "Anyone" }, repository.GetAllAdministratorManualTaskSchedules(project.Id).Select(s => s.Name).OrderBy(n => n));
            }
        }

        // The latest plug-in of a task type is the one of the highest version, counted part by
        // part: 10.0 comes after 9.2.
        [Fact]
        public void LatestPluginIsTheOneOfTheHighestVersion()
        {
            string connectionString = _server.NewDatabase();
            var processor = new TaskProcessor { Server = "TASKHOST1", Name = "Dalrafen", MaxNumberOfProcesses = 1, MaxMemoryConsumption = 1024, DateLastCheckedIn = DateTime.Now };
            Submit(connectionString, context =>
            {
                // Compared as text, "9.2" would sort highest. Compared part by part, 10 beats 9
                // and 2, so "10.0" must win.
                foreach (var version in new[] { "9.2", "10.0", "2.1" })
                {
                    context.TaskPlugins.InsertOnSubmit(new TaskPlugin { TaskProcessor = processor, TaskType = "AuditTask.Audit", Version = version, Platforms = "Revit" });
                }
            });

            using (var repository = new TaskPluginDataRepository(connectionString))
            {
                Assert.Equal("10.0", repository.GetTaskPlugin("AuditTask.Audit").Version);
                Assert.Equal("10.0", repository.GetAllTaskTypes(new List<string> { "AuditTask.Audit" }).Single().Version);
            }
        }

        // A project coordinator's reports hold the definitions and tasks of every active project
        // that is not secure, besides those of the projects they are assigned to.
        [Fact]
        public void CoordinatorReportsCoverOpenAndAssignedProjects()
        {
            string connectionString = _server.NewDatabase();
            // The open project is active and not secure. The assigned project is secure but linked
            // to the coordinator, and the other project is secure and unlinked, so it must stay
            // out of the reports.
            Project open = NewProject("Open"), assigned = NewProject("Assigned", secure: true), other = NewProject("Other", secure: true);
            RevitUser coordinator = NewUser("coord");
            TaskSchedule openSchedule = NewSchedule(open, "OpenExport"), assignedSchedule = NewSchedule(assigned, "AssignedExport");
            Submit(connectionString, context =>
            {
                context.RevitUserRoles.InsertOnSubmit(new RevitUserRole { RevitUser = coordinator, UserRole = new UserRole { Type = "Project Coordinator" } });
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { Project = assigned, RevitUser = coordinator });
                context.TaskSchedules.InsertOnSubmit(openSchedule);
                context.TaskSchedules.InsertOnSubmit(assignedSchedule);
                context.TaskSchedules.InsertOnSubmit(NewSchedule(other, "OtherExport"));
                ((IRevitDataContext)context).SubmitChanges();
                foreach (var schedule in new[] { openSchedule, assignedSchedule })
                {
                    var task = NewTask(coordinator, "Export", 1);
                    task.DefinitionId = schedule.Id;
                    task.Name = schedule.Name;
                    context.Tasks.InsertOnSubmit(task);
                }
            });

            using (var repository = new TaskScheduleDataRepository(connectionString))
            {
                // Only the other project's schedule and tasks are left out, because it is secure
                // and not assigned.
                Assert.Equal(new[] { "AssignedExport", "OpenExport" }, repository.GetAllTaskSchedulesForReporting(coordinator.Id).Select(s => s.Name).ToList().OrderBy(n => n));
                Assert.Equal(new[] { "AssignedExport", "OpenExport" }, repository.GetAllTasksForReporting(coordinator.Id).Select(t => t.Name).ToList().OrderBy(n => n));
            }
        }

        // The raw-SQL clean-up deletes schedules with their summaries and parameters, but keeps a
        // schedule another one runs as a step; parameter values are replaced in place.
        [Fact]
        public void TaskScheduleCleanUpSparesSequencedSchedulesAndRewritesParameters()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            TaskSchedule single = NewSchedule(project, "Single"), step = NewSchedule(project, "Step"), parent = NewSchedule(project, "Parent");
            Submit(connectionString, context =>
            {
                foreach (var schedule in new[] { single, step, parent })
                {
                    context.TaskScheduleParameters.InsertOnSubmit(new TaskScheduleParameter { TaskSchedule = schedule, Name = "Folder", Value = @"C:\Old\Out" });
                }
                ((IRevitDataContext)context).SubmitChanges();
                // The parent schedule runs the step schedule as step 1 of a sequence.
                context.TaskSequences.InsertOnSubmit(new TaskSequence { ParentId = parent.Id, ChildId = step.Id, SequenceNo = 1 });
                context.TaskScheduleTimeSummaries.InsertOnSubmit(new TaskScheduleTimeSummary { TaskScheduleId = single.Id, Target = "t", TotalTaskTime = 5 });
            });

            using (var repository = new TaskScheduleDataRepository(connectionString))
            {
                // Of the two schedules, only the step is referenced by a sequence, so the count is
                // 1.
                Assert.Equal(1, repository.CountTaskScheduleReferences(new[] { single.Id, step.Id }));
                var parameterIds = new RevitDataContext(connectionString).TaskScheduleParameters.Select(p => p.Id).ToList();
                // The replacement holds a single quote, which must survive the raw SQL and be
                // stored as it stands.
                repository.SearchAndReplaceParameterValue(parameterIds.Take(2), "Old", "New'er");
                repository.ReplaceParameterValue(parameterIds.Skip(2), "X");
                // The step is listed for deletion but is kept because a sequence uses it. The
                // single schedule goes, together with its time summary and parameter.
                repository.DeleteTaskSchedules(new[] { single.Id, step.Id });
            }

            using (var context = new RevitDataContext(connectionString))
            {
                Assert.Equal(new[] { "Parent", "Step" }, context.TaskSchedules.Select(s => s.Name).OrderBy(n => n));
                Assert.Empty(context.TaskScheduleTimeSummaries);
                // One parameter is expected to be replaced wholesale by "X" and one rewritten in
                // place. The ordering puts the one-character value first.
                Assert.Equal(new[] { "X", @"C:\New'er\Out" }, context.TaskScheduleParameters.Select(p => p.Value).OrderByDescending(v => v.Length == 1).ToList());
            }
        }
    }
}
