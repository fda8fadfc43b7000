using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Telsavia.Tasks.DataAccess;
using Xunit;

namespace Telsavia.Tasks.Tests
{
    public class FileBasedProjectTests : IClassFixture<SelvaTiaDatabase>
    {
        private readonly SelvaTiaDatabase _db;

        public FileBasedProjectTests(SelvaTiaDatabase db)
        {
            _db = db;
        }

        // A file-based project (of Revit 2024 models) and its working folder, its files last saved an
        // hour ago.
        private int addFileProject(params string[] files)
        {
            var folder = Path.Combine(Path.GetTempPath(), "filebased-" + Guid.NewGuid().ToString("N"));
            foreach (var file in files)
            {
                var path = Path.Combine(folder, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "model " + file);
                File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddHours(-1));
            }
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var project = new Project { Name = "Files " + Guid.NewGuid().ToString("N"), ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "File", ExternalProjectRevitVersion = "2024", WorkingFolder = folder, Active = true, DateCreated = DateTime.Now, LastScanDate = DateTime.Now };
                context.Projects.InsertOnSubmit(project);
                context.SubmitChanges();
                return project.Id;
            }
        }

        // The project monitors as the scan manager's start-up actions set them up: the MEF scan,
        // the monitors initialised, then a rescan of the file-based projects.
        private ProjectMonitorManager startMonitors()
        {
            var settings = new Settings(_db.ConnectionString);
            var monitors = new ProjectMonitorManager(_db.ConnectionString, settings, new ImmediateTasks(_db.ConnectionString, settings), new ExceptionCounts(), null, false, false, false, true, false);
            monitors.InitPlugins();
            Assert.True(monitors.DoRescan("FileBased"));
            return monitors;
        }

        // The crawl records the folder's models, a subfolder's included, and skips Revit's
        // numbered backups and other files.
        [Fact]
        public void FolderModelsAreRecordedAsTheProjectsModels()
        {
            int projectId = addFileProject("Tower.rvt", Path.Combine("Arch", "Core.rvt"), "Site.rvt", "Tower.0001.rvt", "notes.txt");
            startMonitors();

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var models = context.RevitServerModels.Where(m => m.ProjectId == projectId).ToList().OrderBy(m => m.Path, StringComparer.Ordinal).ToList();
                Assert.Equal(new[] { Path.Combine("Arch", "Core.rvt"), "Site.rvt", "Tower.rvt" }, models.Select(m => m.Path));
                Assert.Equal("model Site.rvt".Length, models[1].ModelSize);
            }
        }

        // After the crawl, the folder's watcher sees a model saved again: its row takes the new
        // size and version, and the project's immediate schedule on that model becomes a task.
        [Fact]
        public void ChangedModelIsRecordedAndLaunchesTheImmediateTask()
        {
            int projectId = addFileProject("Tower.rvt");
            string folder;
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                folder = context.Projects.Single(p => p.Id == projectId).WorkingFolder;
                context.TaskSchedules.InsertOnSubmit(new TaskSchedule
                {
                    Name = "Export on save", Enabled = true, TaskType = "ExportData", Scope = "File", Target = "Tower.rvt", ProjectId = projectId,
                    ScheduleOption = TaskSchedule.ScheduleOptionEnum.Immediate.ToString(), LastRunTime = DateTime.Now.AddMinutes(-1), Priority = 5, LastModified = DateTime.Now
                });
                context.SubmitChanges();
            }
            var monitors = startMonitors();
            Assert.True(monitors.CheckProjectFileWatches());
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                Assert.Empty(context.Tasks.Where(t => t.ProjectId == projectId));

            File.AppendAllText(Path.Combine(folder, "Tower.rvt"), " saved again");

            Task task = null;
            for (var until = DateTime.UtcNow.AddSeconds(30); task == null && DateTime.UtcNow < until; Thread.Sleep(500))
                using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                    task = context.Tasks.SingleOrDefault(t => t.ProjectId == projectId);
            Assert.NotNull(task);
            Assert.Equal("ExportData", task.TypeName);
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var model = context.RevitServerModels.Single(m => m.ProjectId == projectId);
                Assert.Equal("model Tower.rvt saved again".Length, model.ModelSize);
                Assert.Equal(2, model.VersionNumber);
            }
        }

        // An immediate schedule whose target lists two of the project's models, '|'-separated:
        // the immediate pass after the crawl gives each of the two its task, and the third model
        // none.
        [Fact]
        public void ImmediateScheduleOnSeveralModelsLaunchesATaskForEach()
        {
            Assert.Equal(new[] { "Site.rvt", "Tower.rvt" }, launchImmediate("Tower.rvt|Site.rvt", "Tower.rvt", "Site.rvt", "Annex.rvt"));
        }

        // A wildcard target must match the whole model path: "Tower*" launches Tower.rvt and
        // Tower2.rvt, not OldTower.rvt.
        [Fact]
        public void ImmediateScheduleWithAWildcardLaunchesOnlyTheModelsItNames()
        {
            Assert.Equal(new[] { "Tower.rvt", "Tower2.rvt" }, launchImmediate("Tower*", "Tower.rvt", "Tower2.rvt", "OldTower.rvt"));
        }

        // Stores an immediate file schedule on the target in a file-based project of the given
        // models, runs the immediate pass after the crawl and gives the targets of the tasks made.
        private IEnumerable<string> launchImmediate(string target, params string[] models)
        {
            int projectId = addFileProject(models);
            startMonitors();
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                context.TaskSchedules.InsertOnSubmit(new TaskSchedule
                {
                    Name = "Export on save", Enabled = true, TaskType = "ExportData", Scope = "File", Target = target, ProjectId = projectId,
                    ScheduleOption = TaskSchedule.ScheduleOptionEnum.Immediate.ToString(), LastRunTime = DateTime.Now.AddHours(-2), Priority = 5, LastModified = DateTime.Now
                });
                context.SubmitChanges();
            }

            new ImmediateTasks(_db.ConnectionString, new Settings(_db.ConnectionString)).GenerateImmediateTasks();

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                return context.Tasks.Where(t => t.ProjectId == projectId).Select(t => t.Target).ToList().OrderBy(t => t, StringComparer.Ordinal).ToList();
        }
    }
}
