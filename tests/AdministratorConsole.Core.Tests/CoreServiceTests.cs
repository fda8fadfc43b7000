/*
 * Tests the service layer, factories and helpers against one database shared by the CoreDatabase
 * collection fixture and reached through the static DatabaseConnectionStrings. Because that
 * database outlives each test, tests keep their rows apart with distinct emails, Guid external ids
 * and unique targets, and none of them assumes empty tables. SetSetting writes a system setting
 * through its own context before the code under test reads it. Some tests go further: they add
 * tables to the fixture's project database, create another database, write template files into a
 * fixture folder, or point services at a closed port. The licensing test restores the environment
 * variable it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Services.Models;
using Xunit;

namespace AdministratorConsole.Core.Tests
{
    /// <summary>
    /// Test classes in the "Core database" collection share one CoreDatabase instance, and xUnit
    /// does not run them in parallel with each other.
    /// </summary>
    [Collection("Core database")]
    public class CoreServiceTests
    {
        /// <summary>
        /// The fixture supplies AddUser, NewFolder and the project database connection string used
        /// below.
        /// </summary>
        private readonly CoreDatabase _db;

        public CoreServiceTests(CoreDatabase db)
        {
            _db = db;
        }

        private static string Db => DatabaseConnectionStrings.DatabaseConnectionString;

        /// <summary>
        /// Inserts the setting with DataType "string" when no row has that name, or overwrites the
        /// value of the first match and leaves its DataType unchanged. It commits before returning.
        /// </summary>
        private void SetSetting(string name, string value)
        {
            using (var context = new RevitDataContext(Db))
            {
                var setting = context.SystemSettings.FirstOrDefault(s => s.Name == name);
                if (setting == null)
                {
                    context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = name, Value = value, DataType = "string" });
                }
                else
                {
                    setting.Value = value;
                }
                context.SubmitChanges();
            }
        }

        // Sign-in: a user with the right password comes back (and is stamped as logged in); a
        // wrong password, an unknown user and a disabled account are refused with their own errors.
        [Fact]
        public void SignInChecksThePasswordAndTheAccount()
        {
            // AddUser returns the stored user, whose Id and ExternalId the assertions compare
            // with.
            var user = _db.AddUser("ada@example.com", "s3cret");

            var signedIn = AuthenticatedUserFactory.GetAuthenticatedUser("ada@example.com", "s3cret", true);
            Assert.Equal(user.ExternalId, signedIn.ExternalId);
            // The last-login time is read back through UserService, which shows that sign-in with
            // true wrote it.
            Assert.NotNull(new UserService(Db).GetUserByEmail("ada@example.com").DateLastLoggedIn);
            // The part of the email before the @ is passed with false, and the test expects it to
            // resolve to the same user.
            Assert.Equal(user.Id, AuthenticatedUserFactory.GetAuthenticatedUser("ada", "s3cret", false).Id);

            // A wrong password and an unknown user both raise DalrafenUserException, so the caller
            // is not told which one failed.
            Assert.Throws<DalrafenUserException>(() => AuthenticatedUserFactory.GetAuthenticatedUser("ada@example.com", "wrong", true));
            Assert.Throws<DalrafenUserException>(() => AuthenticatedUserFactory.GetAuthenticatedUser("nobody@example.com", "s3cret", true));

            using (var context = new RevitDataContext(Db))
            {
                // The account is disabled directly in the database. A correct password then raises
                // AccountDisabledException, a different type from the wrong-password case.
                context.RevitUsers.Single(u => u.Id == user.Id).Disabled = true;
                context.SubmitChanges();
            }
            Assert.Throws<AccountDisabledException>(() => AuthenticatedUserFactory.GetAuthenticatedUser("ada@example.com", "s3cret", true));
        }

        // Roles: administrators may create projects; a plain user may not.
        [Fact]
        public void UserServiceTellsAdministratorsFromUsers()
        {
            _db.AddUser("root@example.com", "pw", administrator: true);
            _db.AddUser("plain@example.com", "pw");
            var users = new UserService(Db);

            Assert.True(users.IsUserAdministrator("root@example.com"));
            Assert.True(users.CanCreateProjects("root@example.com"));
            Assert.False(users.IsUserAdministrator("plain@example.com"));
            Assert.False(users.CanCreateProjects("plain@example.com"));
        }

        // Projects: a new project gets its columns from the settings, the rest as project settings,
        // and its creator as administrator with access.
        [Fact]
        public void NewProjectIsFoundWithItsSettingsAndItsCreatorHasAccess()
        {
            var creator = _db.AddUser("creator@example.com", "pw");
            var projects = new ProjectService(Db, DatabaseConnectionStrings.ProjectConnectionString);

            // The settings dictionary feeds both the project columns and the project settings. The
            // database name pattern contains a [ProjectNumber] token, and the creator's id comes
            // first.
            var externalId = projects.InsertNewProject(creator.Id, "Harbour Tower", "HT-01", null, "1 Quay St", false, "2024",
                new Dictionary<string, string> { { "WorkingFolder", @"\\server\projects\ht" }, { "Recursive", "true" } },
                "", false, "Dalrafen_[ProjectNumber]", false, null);

            var project = projects.GetProjectByExternalId(externalId);
            Assert.Equal("Harbour Tower", project.Name);
            Assert.Equal(@"\\server\projects\ht", project.WorkingFolder);
            // The token in the pattern is replaced by the project number: Dalrafen_[ProjectNumber]
            // with HT-01 gives Dalrafen_HT-01.
            Assert.Equal("Dalrafen_HT-01", project.ProjectDatabase);
            Assert.Equal(project.Id, projects.GetProjectByNumber("HT-01").Id);
            // Recursive has no matching project column, so it is expected to be stored as a
            // project setting in the "Project Settings" group.
            Assert.Equal("true", new ProjectSettingsService(Db).GetProjectSetting(project.Id, "Project Settings", "Recursive").Value);

            // The creator is read again from the database after the insert before access and the
            // administrator role are checked.
            var user = new UserService(Db).GetUserByEmail("creator@example.com");
            Assert.True(projects.CheckProjectAccess(user, project));
            Assert.True(user.IsProjectAdministrator(project.Id));
            // A user added after the project was made has neither an assignment nor a role, so
            // access is refused.
            Assert.False(projects.CheckProjectAccess(_db.AddUser("stranger@example.com", "pw"), project));
        }

        // Settings: values by name, booleans with their default, updates seen on the next read.
        [Fact]
        public void SystemSettingsAreReadAndUpdatedByName()
        {
            SetSetting("Coordinator Can Create Projects", "true");

            // The stored "true" is parsed, and the default false is not used.
            Assert.True(SystemSettingsHelper.GetBool(Db, "Coordinator Can Create Projects", false));
            // A missing setting yields the default that was passed in, here true.
            Assert.True(SystemSettingsHelper.GetBool(Db, "No Such Setting", true));
            Assert.Null(SystemSettingsHelper.GetSystemSetting(Db, "No Such Setting"));

            SystemSettingsHelper.Update(Db, "Coordinator Can Create Projects", "false");
            // The name-only overload is expected to see the value just written through Update.
            Assert.Equal("false", SystemSettingsHelper.GetSystemSetting("Coordinator Can Create Projects"));
            // Validation returns an empty string for a valid value and a non-empty message
            // otherwise, for example "many" as an int.
            Assert.Equal("", SystemSettingsHelper.ValidateSetting("bool", "false"));
            Assert.NotEqual("", SystemSettingsHelper.ValidateSetting("int", "many"));
        }

        // Audit log: LogAction writes a Log row in the background.
        [Fact]
        public void LogActionWritesALogRow()
        {
            // A unique target lets the polling query below find only this call's row in the shared
            // database.
            var target = "target-" + Guid.NewGuid();
            LogHelper.LogAction(Db, 0, "ada@example.com", LogType.UserLogin, target, "127.0.0.1");

            Log log = null;
            // The row is written in the background, so the test polls up to 100 times at 100 ms,
            // about ten seconds, before giving up.
            for (var i = 0; i < 100 && log == null; i++)
            {
                Thread.Sleep(100);
                // Each attempt opens a new context so that an earlier query cannot answer it.
                using (var context = new RevitDataContext(Db))
                {
                    log = context.Logs.FirstOrDefault(l => l.Target == target);
                }
            }
            Assert.NotNull(log);
            // The row's Action is the enum member's name, and the last argument ends up in
            // Additional.
            Assert.Equal("UserLogin", log.Action);
            Assert.Equal("127.0.0.1", log.Additional);
        }

        // A write the database refuses reaches the caller instead of passing for stored: a task
        // definition of a type that names no scope, a common task target without a value, and a
        // Revit warning, a project administrator and a server health package while the database
        // is down.
        [Fact]
        public void FailedWritesReachTheCaller()
        {
            var project = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "Quay", RevitServerVersion = "2024", Active = true, DateCreated = DateTime.Now, WorkingFolder = @"C:\Work" };
            using (var context = new RevitDataContext(Db))
            {
                context.Projects.InsertOnSubmit(project);
                // The project is committed first so its Id and ExternalId exist for the schedule
                // and target calls.
                context.SubmitChanges();
            }
            var schedules = new TaskScheduleService(Db, DatabaseConnectionStrings.ProjectConnectionString);
            Assert.Throws<System.Data.SqlClient.SqlException>(() => schedules.CreateTaskSchedule(project.ExternalId, "Model Audit", "AuditTask.Audit", null, "*", 5, null, "NONE", null, "",
                false, false, false, false, true, "", new List<Dictionary<string, string>>()));
            // The target is first inserted with a value, so the failing step is the update to
            // null.
            var target = new CommonTaskTargetsRepository(Db).Insert(new CommonTaskTargets { ProjectId = project.Id, Name = "Models", TargetType = "File", Value = @"C:\Work\A.rvt" });
            Assert.Throws<System.Data.SqlClient.SqlException>(() => new CommonTaskTargetsRepository(Db).Update(target.Id, "Models", "File", null));

            // Binding to port 0 makes the OS pick a free port; stopping the listener leaves that
            // port with nothing listening, so connections to it fail.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var closedPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Connect Timeout=2 caps each failed connection attempt at about two seconds, which
            // keeps the three calls below short.
            var down = $"Data Source=127.0.0.1,{closedPort};Initial Catalog=SelvaTia;User ID=sa;Password=sa;Connect Timeout=2;";
            var warnings = new RevitWarningService(down);
            Assert.Throws<System.Data.SqlClient.SqlException>(() => warnings.UpdateWarningEncountered(new RevitWarning { Guid = Guid.NewGuid().ToString(), Name = "Room is not enclosed" }, 1));
            Assert.Throws<System.Data.SqlClient.SqlException>(() => new ProjectAdministratorDataRepository(down).Insert(new ProjectAdministrator { ProjectId = project.Id, RevitUserId = 1 }));
            Assert.Throws<System.Data.SqlClient.SqlException>(() => new ServerHealthDataAccess(down).Insert(new ServerHealthPackage { LocalServerId = 1, DateCreated = DateTime.Now }));
        }

        // Data viewer: a user sees only the active projects assigned to them, filtered by tag.
        [Fact]
        public void DataViewerListsTheUsersProjectsByTag()
        {
            var user = _db.AddUser("viewer@example.com", "pw");
            int tagged, untagged, tagId;
            using (var context = new RevitDataContext(Db))
            {
                // The category is committed on its own first because the tag stores TagCategoryId
                // as a plain id.
                var category = new TagCategory { Name = "Sector", Color = "#00aa00" };
                context.TagCategories.InsertOnSubmit(category);
                context.SubmitChanges();
                var tag = new Tag { Value = "Health", TagCategoryId = category.Id };
                var a = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "Clinic", RevitServerVersion = "2024", Active = true };
                var b = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "Depot", RevitServerVersion = "2024", Active = true };
                // The third project carries the tag but is not assigned to the user, so the tag
                // filter alone must not expose it.
                var c = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "Hidden Clinic", RevitServerVersion = "2024", Active = true };
                context.ProjectTags.InsertOnSubmit(new ProjectTag { Project = a, Tag = tag });
                context.ProjectTags.InsertOnSubmit(new ProjectTag { Project = c, Tag = tag });
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { Project = a, RevitUserId = user.Id });
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { Project = b, RevitUserId = user.Id });
                context.SubmitChanges();
                // The ids are copied out after SubmitChanges has set them and before the context
                // is disposed.
                tagged = a.Id; untagged = b.Id; tagId = tag.Id;
            }
            var service = new DataViewerService(Db, DatabaseConnectionStrings.ProjectConnectionString);

            // The first argument is the tag id list, the two nulls leave the other filters unset,
            // and the user id limits the result to assigned projects.
            var byTag = service.Projects(new List<int> { tagId }, null, null, user.Id);
            Assert.Equal(new[] { tagged }, byTag.Select(p => p.Id).ToArray());

            // With no tag list, both assigned projects come back, and the unassigned tagged one is
            // still left out.
            var all = service.Projects(null, null, null, user.Id);
            Assert.Equal(new[] { tagged, untagged }.OrderBy(i => i), all.Select(p => p.Id).OrderBy(i => i));
        }

        // Datasheets: the room template of a project is filled from the room's row of the project
        // database; a room that does not exist shows its markers as errors.
        [Fact]
        public void RoomDatasheetIsFilledFromTheProjectDatabase()
        {
            // The Rooms table is added to the fixture's project database, which the project below
            // names through ProjectDatabase.
            CoreDatabase.Execute(_db.ProjectConnectionString, "CREATE TABLE Rooms (UniqueId NVARCHAR(50) NOT NULL PRIMARY KEY, Name NVARCHAR(100), Number NVARCHAR(20), Area FLOAT)");
            CoreDatabase.Execute(_db.ProjectConnectionString, "INSERT INTO Rooms (UniqueId, Name, Number, Area) VALUES ('r-1', 'Operating Theatre', 'B.101', 42.5)");
            var project = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "Hospital", ProjectDatabase = CoreDatabase.ProjectDatabaseName };

            // Templates are looked up under the configured location, then the project's
            // ExternalId, then a file named after the template with a .htm extension.
            var templates = _db.NewFolder();
            Directory.CreateDirectory(Path.Combine(templates, project.ExternalId));
            // Room markers take values from the room's row, and [room:Area(0.0)] applies the
            // format 0.0, so 42.5 prints as 42.5. The dalrafenproject marker reads from the
            // Project object.
            File.WriteAllText(Path.Combine(templates, project.ExternalId, "room.htm"),
                "<h1>[room:Number] [room:Name]</h1><p>[room:Area(0.0)] m2 - [dalrafenproject:Name]</p>");
            SetSetting("Datasheet Template Location", templates);

            var datasheet = DataSheetFactory.GetDataSheet("room", "room", project, "r-1", Db, _db.ProjectConnectionString);
            Assert.IsType<RoomDataSheet>(datasheet);
            // The template list is built from file names without their extension.
            Assert.Equal(new[] { "room" }, DatasheetHelper.GetDatasheetTemplates(Db, project.ExternalId, "room"));

            var html = DataSheetHTMLHelper.RetrieveDatasheetTemplateHtml(datasheet);
            Assert.Equal("<h1>B.101 Operating Theatre</h1><p>42.5 m2 - Hospital</p>", html);

            // No row has this UniqueId, so each room marker is expected to render as an error
            // marker.
            var missing = DataSheetFactory.GetDataSheet("room", "room", project, "r-404", Db, _db.ProjectConnectionString);
            Assert.Contains("[ERROR]", DataSheetHTMLHelper.RetrieveDatasheetTemplateHtml(missing));
        }

        // Datasheets: a room value is shown as text in the page, and two expressions on one line
        // are each worked out on their own.
        [Fact]
        public void RoomDatasheetShowsValuesAsTextAndWorksOutEachExpression()
        {
            const string database = "SchoolProject";
            CoreDatabase.Execute(DatabaseConnectionStrings.MasterConnectionString, "CREATE DATABASE " + database);
            var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", database);
            CoreDatabase.Execute(projectConnectionString, "CREATE TABLE Rooms (UniqueId NVARCHAR(50) NOT NULL PRIMARY KEY, Name NVARCHAR(100), Number NVARCHAR(20), Area FLOAT)");
            // The room name contains '&', which must appear HTML-encoded in the output.
            CoreDatabase.Execute(projectConnectionString, "INSERT INTO Rooms (UniqueId, Name, Number, Area) VALUES ('r-1', 'Store & Plant', 'G.02', 12)");
            var project = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "School", ProjectDatabase = database };

            var templates = _db.NewFolder();
            Directory.CreateDirectory(Path.Combine(templates, project.ExternalId));
            File.WriteAllText(Path.Combine(templates, project.ExternalId, "room.htm"),
                "<h1>[room:Name]</h1><p>Evaluate{1+1} of Evaluate{2*3}</p>");
            SetSetting("Datasheet Template Location", templates);

            var datasheet = DataSheetFactory.GetDataSheet("room", "room", project, "r-1", Db, projectConnectionString);
            var html = DataSheetHTMLHelper.RetrieveDatasheetTemplateHtml(datasheet);

            // The '&' becomes &amp;, and the two expressions on one line give 1+1 = 2 and 2*3 = 6
            // separately.
            Assert.Equal("<h1>Store &amp; Plant</h1><p>2 of 6</p>", html);
        }

        // Security rules: a criterion without '*' must match the whole machine name, so TS10 is
        // not given TS1's credentials but those of the catch-all rule after it.
        [Fact]
        public void SecurityManifestMatchesTheWholeName()
        {
            using (var context = new RevitDataContext(Db))
            {
                // Rule 1 has priority 1 and the exact criterion TS1; rule 2 has priority 2 and the
                // criterion "*", which is meant to catch every other machine.
                foreach (var r in new[] { Tuple.Create(1, "TS1", "svc-ts1"), Tuple.Create(2, "*", "svc-all") })
                {
                    var rule = new SecurityRule { Name = r.Item3, Priority = r.Item1, Username = r.Item3, Password = "pw" };
                    context.SecurityRules.InsertOnSubmit(rule);
                    // Each rule is committed before its criterion so rule.Id is set when
                    // SecurityRuleId is assigned.
                    context.SubmitChanges();
                    context.SecurityRuleCriterias.InsertOnSubmit(new SecurityRuleCriteria { SecurityRuleId = rule.Id, Name = "machinename", Value = r.Item2 });
                    context.SubmitChanges();
                }
            }

            using (var manifests = new SecurityManifestService(Db))
            {
                Assert.Equal("svc-ts1", manifests.GetSecurityManifest("Task", "TS1").Username);
                // TS10 begins with TS1 and would match it as a prefix, but the test expects the
                // catch-all rule.
                Assert.Equal("svc-all", manifests.GetSecurityManifest("Task", "TS10").Username);
            }
        }

        // Licensing: the licence manager stand-in refuses every product, even with a licence
        // server named, so nothing passes the check and no authorisation code is given.
        [Fact]
        public void LicensingHelperRefuses()
        {
            // The variable is set for this process only, and the finally block removes it again by
            // setting it to null.
            Environment.SetEnvironmentVariable("DALRAFENLICENSE", "5053@127.0.0.1");
            try
            {
                LicensingHelper.LicenseTypeSetting = "DalrafenHost";
                Assert.False(LicensingHelper.LicenseAvailable);
                Assert.False(LicensingHelper.UserLicenseAvailable("DalrafenSpaceProgramming"));
                Assert.Null(LicensingHelper.AuthCode);
                // The product name still maps to its LicenseType even though no licence is
                // available.
                Assert.Equal(LicenseType.SpaceProgramming, LicensingHelper.GetLicenseType("DalrafenSpaceProgramming"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALRAFENLICENSE", null);
            }
        }
    }
}
