using System;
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
            int projectId = addFileProject("Tower.rvt", "Site.rvt", "Annex.rvt");
            startMonitors();
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                context.TaskSchedules.InsertOnSubmit(new TaskSchedule
                {
                    Name = "Export on save", Enabled = true, TaskType = "ExportData", Scope = "File", Target = "Tower.rvt|Site.rvt", ProjectId = projectId,
                    ScheduleOption = TaskSchedule.ScheduleOptionEnum.Immediate.ToString(), LastRunTime = DateTime.Now.AddHours(-2), Priority = 5, LastModified = DateTime.Now
                });
                context.SubmitChanges();
            }

            new ImmediateTasks(_db.ConnectionString, new Settings(_db.ConnectionString)).GenerateImmediateTasks();

            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                var targets = context.Tasks.Where(t => t.ProjectId == projectId).Select(t => t.Target).ToList().OrderBy(t => t, StringComparer.Ordinal);
                Assert.Equal(new[] { "Site.rvt", "Tower.rvt" }, targets);
            }
        }
    }
}
