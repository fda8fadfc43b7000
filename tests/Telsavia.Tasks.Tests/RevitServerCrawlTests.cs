/*
 * Builds a throwaway Revit Server 2024 install on disk and in the registry, with one model folder
 * holding a SQLite model history and a BasicFileInfo stream file, then crawls it with
 * RSProjectMonitor and checks the rows written to the shared test database. Each test calls
 * DetermineRevitServerInfo only after the registry key and folders exist, and only then Crawl with
 * RS2024. The project row is given the same name as the folder under Projects and is looked up
 * afterwards by its id. Each test removes its registry key and temporary root in a finally block,
 * so a failed assertion still cleans up.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.ProjectMonitors;
using Xunit;

namespace Telsavia.Tasks.Tests
{
    public class RevitServerCrawlTests : IClassFixture<SelvaTiaDatabase>
    {
        private readonly SelvaTiaDatabase _db;

        public RevitServerCrawlTests(SelvaTiaDatabase db)
        {
            _db = db;
        }

        // A Revit Server 2024 install (registry entry and its storage config) whose projects folder
        // holds one model, <project>\Core.rvt, with its model history; returns the registry key.
        private static string addRevitServer(string root, string project)
        {
            var install = Path.Combine(root, "install");
            var storage = Path.Combine(root, "storage");
            var model = Path.Combine(storage, "Projects", project, "Core.rvt");
            Directory.CreateDirectory(install);
            // The model path ends in Core.rvt, so this makes Core.rvt a folder, and the history
            // database and stream file are written inside it.
            Directory.CreateDirectory(model);
            File.WriteAllText(Path.Combine(install, @"Services\ModelService\Config\DataStorageService.config"),
                "<DataStorageServiceConfiguration DefaultStoragePath=\"" + storage + "\" />");
            using (var history = new SqliteConnection("Data Source=" + Path.Combine(model, @"Data\Model.db3")))
            {
                history.Open();
                var create = history.CreateCommand();
                // The single history row is what the first test reads back: version 3, user ada,
                // size 2048.
                create.CommandText = "CREATE TABLE modelhistory (VersionNumber INTEGER, UserName TEXT, Time TEXT, Comment TEXT, ListOfFiles TEXT, ModelSize INTEGER);" +
                                     "INSERT INTO modelhistory VALUES (3, 'ada', '2024-05-02 10:15:00', 'walls', '', 2048);";
                create.ExecuteNonQuery();
            }

            // The model's latest BasicFileInfo stream file (written by Revit 2024, build 20230308_1635).
            Directory.CreateDirectory(Path.Combine(model, "Data"));
            // With UTF-16 encoding each string goes out as an int count of characters followed by
            // two bytes per character, so "2024" is written as the int 4 and then eight bytes.
            using (var writer = new BinaryWriter(File.Create(Path.Combine(model, "Data", "BasicFileInfo.3")), System.Text.Encoding.Unicode))
            {
                writer.Write((int)Dalrafen.ModelStorage.BasicFileInfoStreamVersion.BFISV_CentralModelIdentity);
                writer.Write(true);
                writer.Write((int)Dalrafen.ModelStorage.WorksharingState.WS_Central);
                // The five strings are written in this order, and the third and fourth come back
                // as the model's RevitVersion and RevitBuild in the first test.
                foreach (var text in new[] { "ada", "RSN://rs/" + project + "/Core.rvt", "2024", "20230308_1635(x64)", "RSN://rs/" + project + "/Core.rvt" })
                {
                    writer.Write(text.Length);
                    writer.Write(text.ToCharArray());
                }
                writer.Write(1);
                writer.Write(false);
                writer.Write(Guid.NewGuid().ToByteArray());
            }

            // A random suffix keeps each run's key apart from any other under the same parent, and
            // creating it under HKEY_LOCAL_MACHINE needs rights to write there.
            string productKey = @"SOFTWARE\Autodesk\Revit\2024\RS" + Guid.NewGuid().ToString("N");
            using (var key = Registry.LocalMachine.CreateSubKey(productKey))
            {
                key.SetValue("ProductName", "Autodesk Revit Server 2024");
                key.SetValue("InstallationLocation", install);
            }
            // The key is returned so the calling test can delete its whole subtree when done.
            return productKey;
        }

        // The Revit Server 2024 project that the server's models belong to.
        private int addProject(string name)
        {
            using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
            {
                // RevitServerVersion "2024" matches the RS2024 version the tests pass to Crawl.
                var project = new Project { Name = name, ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "2024", Active = true, DateCreated = DateTime.Now, LastScanDate = DateTime.Now };
                context.Projects.InsertOnSubmit(project);
                context.SubmitChanges();
                return project.Id;
            }
        }

        // The crawl records the server's model in its project with the history's latest version
        // and user, and an activity for it.
        [Fact]
        public void RevitServerFolderIsCrawledIntoTheProjectsModels()
        {
            // A fresh root under the temp folder for each test, so the two tests' installs never
            // overlap.
            var root = Path.Combine(Path.GetTempPath(), "revitserver-" + Guid.NewGuid().ToString("N"));
            string productKey = addRevitServer(root, "Tower");
            try
            {
                int projectId = addProject("Tower");

                var monitor = new RSProjectMonitor(_db.ConnectionString, new Settings(_db.ConnectionString));
                monitor.DetermineRevitServerInfo();
                // Crawl reports success as a bool, and a first crawl over the intact folder must
                // succeed.
                Assert.True(monitor.Crawl(RevitServerInfo.RSVersionEnum.RS2024));

                using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                {
                    var found = context.RevitServerModels.Single(m => m.ProjectId == projectId);
                    // Stored as on a Windows host, below the "Projects" folder: the form the other readers of the path split.
                    Assert.Equal(@"Tower\Core.rvt", found.Path);
                    Assert.Equal(3, found.VersionNumber);
                    Assert.Equal("ada", found.LastModifiedBy);
                    Assert.Equal(2048, found.ModelSize);
                    Assert.Equal("2024", found.RevitVersion);
                    Assert.Equal("20230308_1635(x64)", found.RevitBuild);
                    // The first sighting of the model also logs a Checkin activity for the
                    // project.
                    Assert.Contains(context.ActivityItems.Where(a => a.ProjectId == projectId), a => a.Type == "Checkin" && a.Message.Contains("has added a new model"));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no key or folder outlives the test.
                Registry.LocalMachine.DeleteSubKeyTree(productKey);
                Directory.Delete(root, true);
            }
        }

        // The server's projects folder is gone for a while (its storage offline) after a crawl
        // has recorded its model: the next crawl skips the version and the model stays recorded.
        [Fact]
        public void MissingProjectsFolderLeavesTheRecordedModels()
        {
            var root = Path.Combine(Path.GetTempPath(), "revitserver-" + Guid.NewGuid().ToString("N"));
            string productKey = addRevitServer(root, "Annex");
            try
            {
                int projectId = addProject("Annex");
                var monitor = new RSProjectMonitor(_db.ConnectionString, new Settings(_db.ConnectionString));
                monitor.DetermineRevitServerInfo();
                Assert.True(monitor.Crawl(RevitServerInfo.RSVersionEnum.RS2024));

                var projects = Path.Combine(root, "storage", "Projects");
                // Renaming rather than deleting takes the Projects folder away while keeping its
                // files, so the second crawl finds it missing.
                Directory.Move(projects, projects + ".offline");
                // Its result is not checked; only what stays in the database counts.
                monitor.Crawl(RevitServerInfo.RSVersionEnum.RS2024);

                using (var context = new TaskDataClassesDataContext(_db.ConnectionString))
                {
                    Assert.Equal(@"Annex\Core.rvt", context.RevitServerModels.Single(m => m.ProjectId == projectId).Path);
                    // No Deletion activity either: the missing folder was not taken as the model
                    // being removed.
                    Assert.DoesNotContain(context.ActivityItems.Where(a => a.ProjectId == projectId), a => a.Type == "Deletion");
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(productKey);
                Directory.Delete(root, true);
            }
        }
    }
}
