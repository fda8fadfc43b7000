/*
 * Tests the project utility's Business layer, referenced through the ProjectUtility extern alias,
 * against a SQL Server shared by the SqlServer collection. Each test gets its own catalog with the
 * SelvaTia schema, points the tool's setting at it and seeds rows with RevitDataContext. The
 * Dalrafen business class is then built with the fixture's server and reads back projects, tags
 * and folder trees. The folder tests build .rvt files under a temp root that Dispose removes.
 */
extern alias ProjectUtility;
using System;
using System.IO;
using System.Linq;
using ProjectUtility::Dalrafen.ProjectUtility.Business;
using ProjectUtility::Dalrafen.ProjectUtility.Data;
using ProjectUtility::Dalrafen.ProjectUtility.Objects;
using AdministratorConsole.Core.Models.DB.Tests;
using Db = AdministratorConsole.Core.Models.DB;
using Xunit;

namespace WinFormsTools.Tests
{
    /// <summary>
    /// 021 Dalrafen.ProjectUtility: listing the server's projects and finding file-based projects in
    /// a folder of .rvt files, tags, on a SelvaTia database made from the shared mapping in the
    /// stand-in; rows are seeded through that mapping.
    /// </summary>
    [Collection("SqlServer")]
    public class ProjectUtilityTests : IDisposable
    {
        private readonly SqlServerFixture _sql;
        private readonly string _connStr;
        private readonly string _root;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test runs on a fresh catalog named
        /// with a random suffix.
        /// </summary>
        public ProjectUtilityTests(SqlServerFixture sql)
        {
            _sql = sql;
            var db = "ProjectUtility" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Settings.Default is static, so this value stays until the next test sets its own;
            // tests in one collection do not run in parallel.
            ProjectUtility::Dalrafen.ProjectUtility.Properties.Settings.Default["SelvaTiaConnectionString"] =
                "Data Source=[Server];Initial Catalog=" + db + ";User ID=sa;Password=sa;";
            _connStr = _sql.ConnectionString(db);
            SelvaTiaSchema.Create(_connStr);
            // Only the path is chosen here; touch creates folders under it as they are needed.
            _root = Path.Combine(Path.GetTempPath(), "rvt-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            // Errors are ignored because tests that never write a file leave no root to delete.
            try { Directory.Delete(_root, true); } catch { }
        }

        /// <summary>
        /// Seeds an active project through its own context, so the row is committed before the
        /// Business layer reads it.
        /// </summary>
        private void addProject(string name, string version, string workingFolder, int? officeId = null)
        {
            using (var dc = new Db.RevitDataContext(_connStr))
            {
                dc.Projects.InsertOnSubmit(new Db.Project { Name = name, ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = version, WorkingFolder = workingFolder, OfficeId = officeId, Active = true });
                dc.SubmitChanges();
            }
        }

        private static void touch(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, "rvt");
        }

        [Fact]
        public void GetAllProjects_ListsTheProjectsWithTypeAndOffice()
        {
            int officeId;
            using (var dc = new Db.RevitDataContext(_connStr))
            {
                var office = new Db.Office { Name = "Boston" };
                dc.Offices.InsertOnSubmit(office);
                dc.SubmitChanges();
                officeId = office.Id;
            }
            addProject("Files", "File", "/data/Files", officeId);
            addProject("Server", "2019", null);
            addProject("Cloud", "BIM360Docs", null);
            addProject("Odd", "Something", null);

            var projects = new ProjectUtility::Dalrafen.ProjectUtility.Business.Dalrafen(_sql.Server).GetAllProjects().OrderBy(p => p.Name).ToList();

            // RevitServerVersion maps to a type: File stays File, 2019 gives RS2019, BIM360Docs
            // gives BIM360, and an unknown value gives Other.
            Assert.Equal(new[] { "Cloud:BIM360", "Files:File", "Odd:Other", "Server:RS2019" }, projects.Select(p => p.Name + ":" + p.ProjectType));
            var files = projects.Single(p => p.Name == "Files");
            Assert.Equal("Boston", files.Office);
            Assert.Equal("/data/Files", files.WorkingFolder);
            // Projects read from the database are marked Existing, and the office comes from
            // OfficeId.
            Assert.Equal(DalrafenProject.StatusEnum.Existing, files.Status);
        }

        [Fact]
        public void Tags_AreAddedListedAndSetOnAProject()
        {
            addProject("Tower", "File", null);
            var dalrafen = new ProjectUtility::Dalrafen.ProjectUtility.Business.Dalrafen(_sql.Server);
            var project = dalrafen.GetAllProjects().Single();

            var tag = dalrafen.AddTag("Phase 2");
            // The first list holds links to add and the second links to remove; the result counts
            // the links written, here one.
            var set = dalrafen.UpdateProjectTags(tag, new[] { new DalrafenProjectTag { ProjectId = project.DbId, TagId = tag.Id } }, new DalrafenProjectTag[0]);

            Assert.Equal(1, set);
            Assert.Equal("Phase 2", dalrafen.GetAllTags().Single().Name);
            Assert.Equal(project.DbId + ":" + tag.Id, dalrafen.GetProjectTags().Select(pt => pt.ProjectId + ":" + pt.TagId).Single());
        }

        [Fact]
        public void FileBasedProjects_FindsTheFoldersWithModelsAndTheExistingProjects()
        {
            // Tower holds a model, a numbered copy of it and a model in Old_BACKUP, plus one in
            // Links; School has one model and a matching project, and Empty has no files.
            touch(Path.Combine(_root, "Tower", "Arch.rvt"));
            touch(Path.Combine(_root, "Tower", "Arch.0001.rvt"));
            touch(Path.Combine(_root, "Tower", "Old_BACKUP", "Arch.rvt"));
            touch(Path.Combine(_root, "Tower", "Links", "Struct.rvt"));
            touch(Path.Combine(_root, "School", "School.rvt"));
            Directory.CreateDirectory(Path.Combine(_root, "Empty"));
            addProject("School", "File", Path.Combine(_root, "School"));

            var folders = new FileBasedProjects(new ProjectUtility::Dalrafen.ProjectUtility.Business.Dalrafen(_sql.Server));
            Assert.True(folders.ValidateRoot(_root));
            var root = folders.GetFolders(_root);
            // GetFolders builds the tree, and PopulateFiles then fills in the models and links
            // folders to existing projects.
            folders.PopulateFiles(root, true);

            // Empty holds no models and is left out of the children.
            Assert.Equal(new[] { "School", "Tower" }, root.Children.Select(c => c.Name).OrderBy(n => n));
            var tower = root.Children.Single(c => c.Name == "Tower");
            Assert.Equal(Folder.ContentsEnum.ContainsModels, tower.Contents);
            Assert.Null(tower.Project);
            // Only Arch.rvt and Struct.rvt count: the numbered copy and the file under Old_BACKUP
            // are dropped, and files in subfolders such as Links join the parent's list.
            Assert.Equal(new[] { "Arch.rvt", "Struct.rvt" }, tower.GetAllFiles().Select(f => f.Name).OrderBy(n => n));
            Assert.Equal("Tower", tower.GetProjectName());
            // The root has no models of its own, only children that do.
            Assert.Equal(Folder.ContentsEnum.ChildContainsModels, root.Contents);
            Assert.Equal("School", root.Children.Single(c => c.Name == "School").Project.Name);
            // A new folder inside an existing project's working folder is refused.
            Assert.Throws<ApplicationException>(() => folders.ValidateNewFolder(Path.Combine(_root, "School", "Phase2")));
        }

        // Revit Server 2024 projects, one kept at the server's Projects/<name> and one with its
        // folder set: a new project inside either is refused, another folder is taken. The
        // server (nothing listens) lists no folders.
        [Fact]
        public void RevitServerProjects_ANewFolderInsideAProjectOfTheSameVersionIsRefused()
        {
            addProject("Tower", "2024", null);
            addProject("School", "2024", "RSN://127.0.0.1:1/Projects/Schools/School");

            var folders = new RevitServerProjects(new ProjectUtility::Dalrafen.ProjectUtility.Business.Dalrafen(_sql.Server), DalrafenProject.ProjectTypeEnum.RS2024);
            folders.GetFolders("RSN://127.0.0.1:1/Projects");

            Assert.Throws<ApplicationException>(() => folders.ValidateNewFolder("Projects/Tower/Phase2"));
            Assert.Throws<ApplicationException>(() => folders.ValidateNewFolder("Projects/Schools/School/Gym"));
            // A folder outside both projects passes without throwing.
            folders.ValidateNewFolder("Projects/Library");
        }
    }
}
