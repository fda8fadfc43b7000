using System;
using System.IO;
using System.Linq;
using System.Threading;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Tests;
using CentralServerWebServices.Helpers;
using CentralServerWebServices.Models.SOAP;
using Xunit;

namespace CentralServerWebServices.Tests
{
    /// <summary>
    /// The ASMX services (jobs A1-A12). The licence manager's stand-in refuses, so every call that
    /// checks the licence ends in the InvalidLicense fault; what lies behind the check is tried
    /// where the service hands it on, and the calls that check no licence run in full.
    /// </summary>
    public class SoapServiceTests : WebServicesTest
    {
        public SoapServiceTests(CoreDatabase database) : base(database)
        {
        }

        // A1: an administrator's client creates a user with its ids; the manifest carries no
        // authorisation code while no licence is available, and the licensed calls refuse.
        [Fact]
        public void AdminServiceCreatesAUserForAnAdministratorAndRefusesLicensedCalls()
        {
            var admin = Database.AddUser("grace@example.com", "pw", administrator: true);
            var service = new AdminService { DalrafenServiceHeader = Header(admin) };
            var externalId = Guid.NewGuid().ToString();

            Assert.Equal(externalId, service.CreateUserWithId(Guid.NewGuid().ToString(), externalId, "Alan", "Turing", "alan@example.com", "aturing", false, null, "enigma"));
            Assert.Equal("alan@example.com", Read(c => c.RevitUsers.Single(u => u.ExternalId == externalId).Email));
            var manifest = service.GetCentralServerManifest();
            Assert.Equal("Central", manifest.LicenseType);
            Assert.Null(manifest.AuthorizationCode);

            AssertLicenceRefused(() => service.GetAllUsers());
        }

        // A2: sign-in and the REST token stop at the licence check.
        [Fact]
        public void SecurityRefusesSignInWithoutLicence()
        {
            var user = Database.AddUser("ada2@example.com", "s3cret");
            var security = new Security { DalrafenServiceHeader = Header(user) };

            AssertLicenceRefused(() => security.DalrafenSignIn("ada2@example.com", "s3cret", Machine));
            AssertLicenceRefused(() => security.GetRESTToken(user.ExternalId));
        }

        // A3: CreateProjectFileTask (behind its check) creates one task per model matching the
        // name pattern, with the schedule's parameters; the processor's calls refuse.
        [Fact]
        public void TaskServiceCreatesFileTasksForMatchingModels()
        {
            var user = Database.AddUser("tasks@example.com", "pw");
            var project = AddProject("Harbour");
            AddModel(project, "/Harbour/Core-A.rvt");
            AddModel(project, "/Harbour/Core-B.rvt");
            AddModel(project, "/Harbour/Site.rvt");
            var schedule = AddTaskSchedule(project, "Export", "File", ("Format", "IFC"));

            int created = WebTaskHelper.CreateTasks(Db, DatabaseConnectionStrings.ProjectConnectionString, user.Email, schedule.Id, false, "127.0.0.1,14330",
                new[] { new WebTaskParameter { Name = "Format", Value = "DWG" } }, "core-*.rvt");

            Assert.Equal(2, created);
            var tasks = Read(c => c.Tasks.Where(t => t.DefinitionId == schedule.Id).ToList());
            Assert.Equal(new[] { "/Harbour/Core-A.rvt", "/Harbour/Core-B.rvt" }, tasks.Select(t => t.Target).OrderBy(t => t));
            Assert.All(tasks, t => Assert.Equal("New", t.Status));
            var format = Read(c => c.TaskParameters.First(p => p.TaskId == tasks[0].Id && p.Name == "Format").Value);
            Assert.Equal("IFC", format);

            AssertLicenceRefused(() => new TaskService().CheckIn(SecurityHelper.GenerateServiceToken(), "TS1", "Default", "3.2", "", "", new System.Collections.Generic.List<Plugin>(), 1, 1024, false));
        }

        // A4: a Revit metric on a model the server does not track is kept as untracked.
        [Fact]
        public void HealthServicesRecordsARevitMetric()
        {
            Assert.True(InRequest(() => new HealthServices().TrackRevitMetric("jdoe", "/unknown/Model.rvt", "2020", "Open", "PC1", "", 1000, 2.5f, DateTime.Now)));

            var row = Read(c => c.UntrackedRevitPerformances.Single(p => p.ModelPath == "/unknown/Model.rvt"));
            Assert.Equal("Open", row.Operation);
            Assert.Equal(2.5, row.Metric.Value, 3);
        }

        // A5: behind the check, Groups hands its work to UserGroupService: a group is created and a
        // user joins and leaves it by external id; the service's own call refuses.
        [Fact]
        public void GroupsManageUserGroupsAndTheirMembers()
        {
            var admin = Database.AddUser("admin5@example.com", "pw", administrator: true);
            var member = Database.AddUser("member5@example.com", "pw");
            var groups = new UserGroupService(Db, DatabaseConnectionStrings.ProjectConnectionString);
            string groupId = Guid.NewGuid().ToString();

            groups.CreateUserGroup(groupId, "Designers");
            groups.AddUserByExternalIdToUserGroup(groupId, member.ExternalId);
            Assert.Equal("member5@example.com", Assert.Single(groups.GetAssignedRevitUsers(groupId)).Email);
            Assert.Contains(groups.GetUserGroups(), g => g.ExternalId == groupId && g.Name == "Designers");
            groups.RemoveUserFromUserGroup(groupId, member.ExternalId);
            Assert.Empty(groups.GetAssignedRevitUsers(groupId));

            AssertLicenceRefused(() => new Groups { DalrafenServiceHeader = Header(admin) }.GetAllGroups());
        }

        // A6: LookupProjectFromModel finds the model by its Dalrafen model id, else by its path.
        [Fact]
        public void ProjectServicesFindsTheProjectOfAModel()
        {
            var project = AddProject("Wharf");
            var model = AddModel(project, "RSN://central/Wharf/Core.rvt");
            var models = new RevitServerModelDataRepository(Db, DatabaseConnectionStrings.ProjectConnectionString);

            Assert.Equal(project.ExternalId, models.LookupRevitServerModelByGuid(model.DalrafenModelId.ToString()).Project.ExternalId);
            Assert.Null(models.LookupRevitServerModelByGuid("RSN://central/Wharf/Core.rvt"));
            Assert.Equal(model.Id, models.LookupRevitServerModelByPath(" rsn://central/wharf/core.rvt ").Id);
        }

        // A7: a model's active change requests are the created, accepted and committed ones; a
        // status update (as UpdateChangeRequest writes it) takes one out.
        [Fact]
        public void ChangeRequestsListsAModelsActiveRequests()
        {
            var editor = Database.AddUser("editor7@example.com", "pw");
            var project = AddProject("Basin");
            var model = AddModel(project, "/Basin/Core.rvt");
            string Request(string status)
            {
                var request = new ModelChangeRequest
                {
                    ExternalId = Guid.NewGuid().ToString(), ProjectId = project.Id, ModelRefId = model.Path.GetHashCode(), UniqueId = "wall-1",
                    ChangeType = "Parameter", Status = status, RequestingUserId = editor.Id, LastUpdateUserId = editor.Id, RequestDate = DateTime.Now, LastUpdateDate = DateTime.Now
                };
                Submit(c => c.ModelChangeRequests.InsertOnSubmit(request));
                return request.ExternalId;
            }
            var created = Request("Created");
            Request("Rejected");
            var committed = Request("Committed");

            var requests = new ModelChangeRequestDataRepository(Db);
            Assert.Equal(new[] { created, committed }.OrderBy(i => i), requests.GetAllActiveModelChangeRequests(model.ExternalId).Select(r => r.ExternalId).OrderBy(i => i));
            Assert.True(requests.UpdateStatus(created, editor.Id, "Rejected", "Not needed"));
            Assert.Equal(committed, Assert.Single(new ModelChangeRequestDataRepository(Db).GetAllActiveModelChangeRequests(model.ExternalId)).ExternalId);
        }

        // A9: a project's datasheet templates are the category's .htm files in its folder under the
        // "Datasheet Template Location"; a project without a folder has none.
        [Fact]
        public void DataSheetServicesListsAProjectsTemplates()
        {
            var root = Database.NewFolder();
            SetSetting("Datasheet Template Location", root);
            var folder = Directory.CreateDirectory(Path.Combine(root, "P9")).FullName;
            foreach (var name in new[] { "room-basic.htm", "room-detail.htm", "door-basic.htm" })
            {
                File.WriteAllText(Path.Combine(folder, name), "<html/>");
            }

            Assert.Equal(new[] { "room-basic", "room-detail" }, DatasheetHelper.GetDatasheetTemplates(Db, "P9", "Room").OrderBy(n => n));
            Assert.Null(DatasheetHelper.GetDatasheetTemplates(Db, "P10", "Room"));
        }

        // A10: a project's own token comes before the service's primary token; other projects get
        // the primary one (A360 standing for BIM360).
        [Fact]
        public void OAuthPrefersTheProjectsOwnToken()
        {
            var project = AddProject("Quay");
            var other = AddProject("Lock");
            var identifier = new OauthIdentifier { ExternalId = Guid.NewGuid().ToString(), Name = "BIM360", Route = "bim360", OauthType = "ThreeLegged", DisplayName = "BIM 360" };
            var own = new OauthToken { OauthIdentifier = identifier, AuthToken = "own" };
            Submit(c =>
            {
                c.OauthTokens.InsertOnSubmit(new OauthToken { OauthIdentifier = identifier, AuthToken = "primary", IsPrimary = true });
                c.ProjectOAuthTokens.InsertOnSubmit(new ProjectOAuthToken { ProjectId = project.Id, OauthToken = own });
            });
            var oauth = new OAuthService(Db, DatabaseConnectionStrings.ProjectConnectionString);

            Assert.Equal("own", oauth.GetProjectOAuthToken(project.ExternalId, "BIM360").AuthToken);
            Assert.Null(oauth.GetProjectOAuthToken(other.ExternalId, "BIM360"));
            Assert.Equal("primary", oauth.GetPrimaryOAuthToken("A360").AuthToken);
        }

        // A8: the corporate content (content of no project) is listed for a signed-in client.
        [Fact]
        public void ContentServiceListsCorporateContent()
        {
            var user = Database.AddUser("content@example.com", "pw");
            Submit(c =>
            {
                c.RevitContents.InsertOnSubmit(new RevitContent { Filename = "Door.rfa", CategoryId = 7, CategoryName = "Doors", CategoryType = "Family", FullPath = "/corp/Door.rfa", FileSize = 2048, FileHash = 99, NumberOfSaves = 3 });
                c.RevitContents.InsertOnSubmit(new RevitContent { ProjectId = "P1", Filename = "Local.rfa", CategoryId = 7, CategoryName = "Doors", CategoryType = "Family", FullPath = "/p1/Local.rfa", FileSize = 1, FileHash = 1, NumberOfSaves = 1 });
            });

            var content = new ContentService { DalrafenServiceHeader = Header(user) }.GetAllCorpContent();

            var door = Assert.Single(content);
            Assert.Equal("Door.rfa", door.Name);
            Assert.Equal("Doors", door.Category);
            Assert.Equal(2048, door.FileSize);
        }

        // A11: a server's log entry is written to the log table.
        [Fact]
        public void LoggingWritesTheServerLog()
        {
            new Logging().SendLog(new ServerLog { ServerLogType = LogType.Error, Project = "Harbour", Username = "monitor", Detail = "Disk full", DateCreated = DateTime.Now });

            Log log = null;
            for (int i = 0; i < 50 && log == null; i++)
            {
                Thread.Sleep(100);
                log = Read(c => c.Logs.FirstOrDefault(l => l.Target == "Disk full"));
            }
            Assert.NotNull(log);
            Assert.Equal("Error", log.Action);
            Assert.Equal("Harbour", log.ProjectName);
        }

        // A12: cached files are not taken.
        [Fact]
        public void FileServiceDeclinesCachedFiles()
        {
            Assert.False(new FileService().PostCachedFiles(default(FileService.RevitServerVersion), "", new[] { "a.rvt" }));
        }
    }
}
