/*
 * Checks how the UnifiedSync migration turns legacy sync tasks into UnifiedSync tasks, both end to
 * end and through TaskConverter alone. The end-to-end test seeds two legacy tasks with parameters,
 * action parameters and time summaries, runs the tool against a SqlServerStandIn database, and
 * checks with SQL that the old rows are gone and the new tasks carry converted parameters. The
 * Convert helper feeds TaskConverter directly with the tool's own models and turns its result into
 * a name-to-value map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.UnifiedSyncMigration.Helpers;
using Dalrafen.UnifiedSyncMigration.Models;
using Db = AdministratorConsole.Core.Models.DB;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// 025: a legacy sync task's parameters become the parameters of a UnifiedSync task.
    /// </summary>
    public class UnifiedSyncMigrationTests
    {
        /// <summary>
        /// Builds a task with Id 7 and its parameters from name/value pairs; ToDictionary throws if
        /// the converter emits a name twice, so each test also checks for duplicate names.
        /// </summary>
        private static Dictionary<string, string> Convert(string taskType, string target, params (string Name, string Value)[] parameters)
        {
            var task = new TaskSchedule { Id = 7, TaskType = taskType, Target = target };
            var old = parameters.Select(p => new TaskScheduleParameter { TaskScheduleId = 7, Name = p.Name, Value = p.Value }).ToList();
            return TaskConverter.Convert(task, old).ToDictionary(p => p.Name, p => p.Value);
        }

        [Fact]
        public void TheToolReplacesTheLegacySyncTasksWithUnifiedSyncTasks()
        {
            using (var db = new SqlServerStandIn())
            {
                using (var dc = new Db.RevitDataContext(db.ConnectionString))
                {
                    var project = new Db.Project { Name = "Tower", ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "File", Active = true };
                    dc.Projects.InsertOnSubmit(project);
                    dc.SubmitChanges();
                    // Two legacy tasks on one project: Drive of type GoogleDriveSync and Box of
                    // type BoxSync, each targeting a Shared folder.
                    var tasks = new[] { ("Drive", "GoogleDriveSync"), ("Box", "BoxSync") }.Select(t => new Db.TaskSchedule
                        { Name = t.Item1, TaskType = t.Item2, Scope = "Project", ScheduleOption = "Daily", Target = "Shared/" + t.Item1, ProjectId = project.Id, LastModified = DateTime.Now }).ToArray();
                    foreach (var task in tasks)
                    {
                        task.TaskScheduleParameters.Add(new Db.TaskScheduleParameter { Name = "DestinationPath", Value = "/srv/" + task.Name });
                        task.TaskScheduleParameters.Add(new Db.TaskScheduleParameter { Name = "SynchronizeOption", Value = "Download" });
                        task.TaskActionParameters.Add(new Db.TaskActionParameter { ActionType = "Email", ParameterName = "To", ParameterValue = "a@b.c" });
                    }
                    dc.GetTable<Db.TaskSchedule>().InsertAllOnSubmit(tasks);
                    dc.SubmitChanges();
                    // Time summaries are added after the second submit because they need the task
                    // ids it assigns.
                    dc.GetTable<Db.TaskScheduleTimeSummary>().InsertAllOnSubmit(tasks.Select(t => new Db.TaskScheduleTimeSummary { TaskScheduleId = t.Id, Target = t.Target, TotalTaskTime = 3 }));
                    dc.SubmitChanges();
                }

                db.Run("Dalrafen.UnifiedSyncMigration.exe");

                // A count of zero means ids 1 and 2 are deleted and every remaining task is
                // UnifiedSync, so the tool adds new rows rather than changing the old ones.
                Assert.Equal("0", db.Read("SELECT CAST(COUNT(*) AS nvarchar(10)) FROM TaskSchedules WHERE Id IN (1, 2) OR TaskType <> 'UnifiedSync'"));
                // Parameters of the old tasks, every action parameter and every time summary must
                // be gone; the three counts are summed and cast so that Read gets a string.
                Assert.Equal("0", db.Read("SELECT CAST((SELECT COUNT(*) FROM TaskScheduleParameter WHERE TaskScheduleId IN (1, 2)) + (SELECT COUNT(*) FROM TaskActionParameter) + (SELECT COUNT(*) FROM TaskScheduleTimeSummary) AS nvarchar(10))"));
                // The new Box task is found by name because its id has changed.
                var boxId = db.Read("SELECT CAST(Id AS nvarchar(10)) FROM TaskSchedules WHERE Name = 'Box'");
                Assert.Equal("Box", db.Read($"SELECT Value FROM TaskScheduleParameter WHERE TaskScheduleId = {boxId} AND Name = 'ProviderType1'"));
                // DestinationPath becomes the network provider's JSON in Provider2.
                Assert.Equal("{\"networkPath\":\"/srv/Box\"}", db.Read($"SELECT Value FROM TaskScheduleParameter WHERE TaskScheduleId = {boxId} AND Name = 'Provider2'"));
                Assert.Equal("Download", db.Read($"SELECT Value FROM TaskScheduleParameter WHERE TaskScheduleId = {boxId} AND Name = 'Direction'"));
                Assert.Equal("GoogleDrive", db.Read("SELECT Value FROM TaskScheduleParameter p JOIN TaskSchedules t ON t.Id = p.TaskScheduleId WHERE t.Name = 'Drive' AND p.Name = 'ProviderType1'"));
            }
        }

        [Fact]
        public void GoogleDriveSyncBecomesAGoogleDriveToNetworkUnifiedSync()
        {
            var converted = Convert("GoogleDriveSync", @"\\srv\share\Project",
                ("GoogleDriveFolder", "Shared/Project"), ("GoogleDriveFolderType", "shared"),
                ("DestinationPath", @"\\srv\share\Project\Incoming"), ("SynchronizeOption", "Download"),
                ("CreateSubfolders", "True"), ("DateFilter", "True"), ("NumberofDays", "5"), ("FileWildcards", "*.rvt"));

            Assert.Equal("GoogleDrive", converted["ProviderType1"]);
            // Folder and folder type go into Provider1 as JSON. In Provider2 each backslash of the
            // path is doubled by JSON and doubled again by this C# literal, so the two before srv
            // appear as eight here.
            Assert.Equal("{\"googleDriveFolder\":\"Shared/Project\",\"googleDriveFolderType\":\"shared\"}", converted["Provider1"]);
            Assert.Equal("Network", converted["ProviderType2"]);
            Assert.Equal("{\"networkPath\":\"\\\\\\\\srv\\\\share\\\\Project\\\\Incoming\"}", converted["Provider2"]);
            Assert.Equal("Download", converted["Direction"]);
            // Legacy names are renamed: CreateSubfolders to CreateFolders, DateFilter to
            // FilterByDate, NumberofDays to ModifiedinLastXDays, while FileWildcards keeps its
            // name.
            Assert.Equal("True", converted["CreateFolders"]);
            Assert.Equal("True", converted["FilterByDate"]);
            Assert.Equal("5", converted["ModifiedinLastXDays"]);
            Assert.Equal("*.rvt", converted["FileWildcards"]);
        }

        [Fact]
        public void ATaskTakesNothingFromTheTaskConvertedBeforeIt()
        {
            // The first conversion sets VersionedFile and PropagateDelete, and its result is
            // discarded.
            Convert("ProjectWiseDownload", @"pw:\\Dalrafen\Documents\A", ("VersionedFile", "True"), ("PropagateDelete", "True"));
            var converted = Convert("ProjectWiseDownload", @"pw:\\Dalrafen\Documents\B");

            Assert.Equal("ProjectWise", converted["ProviderType1"]);
            // The second task sets neither, so versionFile is null and PropagateDelete is absent:
            // TaskConverter carries nothing from one call to the next. Its target becomes
            // projectwisePath.
            Assert.Equal("{\"projectwisePath\":\"pw:\\\\\\\\Dalrafen\\\\Documents\\\\B\",\"versionFile\":null}", converted["Provider1"]);
            Assert.False(converted.ContainsKey("PropagateDelete"));
        }
    }
}
