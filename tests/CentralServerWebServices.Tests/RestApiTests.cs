/*
 * Tests that drive the REST controllers in-process against the shared test database, and some
 * through the app's own Web API pipeline built by WebApiConfig.Register. Most tests seed rows with
 * the base class helpers (AddProject, Submit, Database.AddUser, SetSetting) and call an action on
 * a controller prepared by Controller, optionally with a token type and user. They then unwrap the
 * result with Content or read the database back with Read. The pipeline tests send real HTTP
 * requests through an HttpServer. One keeps the licence filter and expects refusals. The other
 * removes it and signs in through REST/Auth, so later calls carry the issued token.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Controllers;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Core.Tests;
using CentralServerWebServices.Controllers;
using CentralServerWebServices.Filters;
using CentralServerWebServices.Models.REST;
using CentralServerWebServices.Models.SOAP;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using Dapper;
using Xunit;

namespace CentralServerWebServices.Tests
{
    /// <summary>
    /// The REST API (jobs A13-A17). Its global licence filter refuses every request while the
    /// licence manager refuses; the actions behind it are called in-process as Web API calls them.
    /// </summary>
    public class RestApiTests : WebServicesTest
    {
        /// <summary>
        /// The shared CoreDatabase fixture goes to the base class, which supplies the Database,
        /// Submit, Read, AddProject and Controller helpers these tests use.
        /// </summary>
        public RestApiTests(CoreDatabase database) : base(database)
        {
        }

        /// <summary>
        /// Works only for responses whose content is ObjectContent, that is, the action returned a
        /// typed value; any other content type makes the cast throw an InvalidCastException rather
        /// than returning null.
        /// </summary>
        private static T Content<T>(HttpResponseMessage response)
        {
            return (T)((ObjectContent)response.Content).Value;
        }

        /// <summary>
        /// Builds just enough of a Web API action context to run the authentication filter by hand,
        /// outside a server.
        /// </summary>
        private static HttpActionContext ActionContext(HttpRequestMessage request)
        {
            // The request needs a configuration attached before Web API request extensions can be
            // used on it, so a fresh empty one is set.
            request.SetConfiguration(new HttpConfiguration());
            return new HttpActionContext(new HttpControllerContext { Request = request, RequestContext = new HttpRequestContext() }, new ReflectedHttpActionDescriptor());
        }

        // The app's own pipeline (WebApiConfig): the routes exist and the licence filter answers.
        [Fact]
        public void TheApiRefusesEveryRouteWithoutLicence()
        {
            // Unlike the later pipeline test, the licence filter is left registered here, so every
            // routed request must be refused.
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            using (var client = new HttpClient(new HttpServer(config)))
            {
                // Each path matches a route, so the request reaches the global filter, which
                // answers 403 with the licence message instead of running the action.
                foreach (var path in new[] { "REST/Project", "REST/Projects/name=Harbour", "REST/TaskServer", "REST/Auth/Refresh/abc" })
                {
                    var response = client.GetAsync("http://127.0.0.1/" + path).Result;
                    Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
                    Assert.Contains("license is unavailable", response.Content.ReadAsStringAsync().Result);
                }
                // A path no route matches is rejected by routing with 404 before any filter runs,
                // which shows the 403s above come from the filter and not from missing routes.
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("http://127.0.0.1/REST/Nothing/Here/At/All").Result.StatusCode);
            }
        }

        // A13: a two-legged caller sees every project, filtered by name; a user only their own.
        [Fact]
        public void ProjectControllerListsProjects()
        {
            // Only this project is linked to the user below; Quarry exists to be filtered out in
            // both calls.
            var mine = AddProject("Riverside");
            AddProject("Quarry");
            var user = Database.AddUser("river@example.com", "pw");
            Submit(c => c.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { ProjectId = mine.Id, RevitUserId = user.Id }));

            // The lower-case name "riverside" still finds "Riverside", so the name filter ignores
            // case. The project's Number is expected upper-cased.
            var byName = Content<List<DalrafenProject>>(Controller(new ProjectController(), DalrafenOAuthTokenType.TwoLegged).GetAll(name: "riverside"));
            var project = Assert.Single(byName);
            Assert.Equal(mine.ExternalId, project.Id);
            Assert.Equal("RIVERSIDE", project.Number);

            // A three-legged token bound to the user lists only projects linked through
            // ProjectRevitUsers, so Quarry is absent although no name filter is given.
            var users = Content<List<DalrafenProject>>(Controller(new ProjectController(), DalrafenOAuthTokenType.ThreeLegged, user.ExternalId).GetAll());
            Assert.Equal(new[] { mine.ExternalId }, users.Select(p => p.Id));
        }

        // A14: a task definition comes back with its parameters.
        [Fact]
        public void TaskDefinitionControllerReturnsADefinition()
        {
            var project = AddProject("Pier");
            // Each trailing (name, value) tuple becomes one parameter of the schedule; here there
            // is a single one, Format = IFC.
            var schedule = AddTaskSchedule(project, "Nightly export", "Project", ("Format", "IFC"));

            var definition = Content<WebTaskDefinition>(Controller(new TaskDefinitionController(), DalrafenOAuthTokenType.TwoLegged).Get(schedule.Id));

            Assert.Equal("Nightly export", definition.Name);
            Assert.Equal(project.ExternalId, definition.ProjectId);
            Assert.Equal("IFC", Assert.Single(definition.Parameters).Value);
        }

        // A14 through the app's own Web API (WebApiConfig, all but the licence filter): a task
        // server reports its plug-in; with a user's REST/Auth token the types are listed, a
        // definition of one is created, and it is copied to another project the user may reach.
        [Fact]
        public void TaskDefinitionsAreCreatedListedAndCopiedWithAUserToken()
        {
            // The client id must match the ClientId sent to Auth/Authenticate below, or sign-in is
            // refused.
            SetSetting("Client ID", "dalrafen-admin");
            var admin = Database.AddUser("defs@example.com", "pw", administrator: true);
            var source = AddProject("Wharf");
            var target = AddProject("Basin");
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // Removes the registered licence filter instance so requests reach the controllers.
            // Single throws if the filter is not registered exactly once.
            config.Filters.Remove(config.Filters.Select(f => f.Instance).OfType<LicenseFilterAttribute>().Single());
            using (var client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://127.0.0.1/REST/") })
            {
                var signIn = client.PostAsJsonAsync("Auth/Authenticate", new { ClientId = "dalrafen-admin", Username = admin.Email, Password = "pw" }).Result;
                // Every later request from this client carries the issued access token in the
                // "Token" header.
                client.DefaultRequestHeaders.Add("Token", signIn.Content.ReadAsAsync<AccessTokenResponse>().Result.access_token);
                // Registering a task server with a plug-in is what makes its display name "Model
                // Audit" available as a task definition type.
                var server = new TaskServer { ServerName = "TASKHOST8", ProcessorType = "ExtractionProcess", DalrafenVersion = "3.2.130", MaxNumberOfProcesses = 1, MaxMemoryConsumption = 1024,
                    Environment = new TaskServerEnvironment { TimeZone = "UTC" },
                    Plugins = new List<TaskPluginDefinition> { new TaskPluginDefinition { Type = "AuditTask.Audit", Version = "2.0", DisplayName = "Model Audit", Scopes = "Project,File" } } };
                Assert.Equal(HttpStatusCode.Created, client.PostAsJsonAsync("TaskServer", server).Result.StatusCode);

                var types = client.GetAsync("TaskDefinition/types").Result;
                Assert.Contains("Model Audit", types.Content.ReadAsStringAsync().Result);
                // The type is asked for by lower-case display name, and the created definition
                // carries the plug-in's Type, so the lookup ignores case and maps display name to
                // type.
                var created = client.PostAsync("TaskDefinition?typeName=model%20audit&projectId=" + source.ExternalId, null).Result;
                Assert.Equal(HttpStatusCode.Created, created.StatusCode);
                var definition = created.Content.ReadAsAsync<WebTaskDefinition>().Result;
                Assert.Equal("AuditTask.Audit", definition.TypeName);
                // The copy route takes the definition id and the target project's external id; the
                // admin user may reach both projects.
                var copy = client.PostAsync("TaskDefinition/CopyFrom/" + definition.Id + "/" + target.ExternalId, null).Result;

                Assert.Equal(HttpStatusCode.OK, copy.StatusCode);
                Assert.Equal(target.ExternalId, copy.Content.ReadAsAsync<WebTaskDefinition>().Result.ProjectId);
                // The copy is checked in the database too: the target project now has exactly one
                // schedule, named after the plug-in.
                Assert.Equal("Model Audit", Read(c => c.TaskSchedules.Single(t => t.ProjectId == target.Id)).Name);
            }
        }

        // A15: a task server registers with its plug-ins and is listed.
        [Fact]
        public void TaskServerControllerRegistersAndListsTaskServers()
        {
            var server = new TaskServer
            {
                ServerName = "TASKHOST7",
                ProcessorType = "ExtractionProcess",
                DalrafenVersion = "3.2.130",
                MaxNumberOfProcesses = 2,
                MaxMemoryConsumption = 1024,
                Environment = new TaskServerEnvironment { TimeZone = "UTC" },
                Plugins = new List<TaskPluginDefinition> { new TaskPluginDefinition { Type = "ExportTask.Export", Version = "1.0", DisplayName = "Export" } }
            };

            // Registration answers 201 Created.
            Assert.Equal(HttpStatusCode.Created, Controller(new TaskServerController()).Post(server).StatusCode);

            // GetAll filters by server name, and exactly one entry is expected, carrying its
            // environment and plug-ins back.
            var listed = Assert.Single(Content<List<TaskServer>>(Controller(new TaskServerController()).GetAll("TASKHOST7")));
            Assert.Equal("ExtractionProcess", listed.ProcessorType);
            Assert.Equal("UTC", listed.Environment.TimeZone);
            Assert.Equal("ExportTask.Export", Assert.Single(listed.Plugins).Type);
        }

        // A16: the BIM360 projects the server knows are listed with their link state.
        [Fact]
        public void BIM360ProjectControllerListsBim360Projects()
        {
            // The type is fully qualified because SkyscraperProject exists in both imported
            // namespaces Models.DB and Services.Models; this one is the database row.
            Submit(c => c.SkyscraperProjects.InsertOnSubmit(new AdministratorConsole.Core.Models.DB.SkyscraperProject { SkyscraperId = "b.hub-project-1", Name = "Hub Tower", InitialScanDate = DateTime.Now }));

            var projects = Content<List<AdministratorConsole.Core.Services.Models.SkyscraperProject>>(Controller(new BIM360ProjectController(), DalrafenOAuthTokenType.TwoLegged).GetAll());

            var tower = projects.Single(p => p.BIM360Id == "b.hub-project-1");
            Assert.Equal("Hub Tower", tower.Name);
            // No project has been linked to the hub project, so it is reported as unassigned.
            Assert.False(tower.IsAssignedToProject);
        }

        // A17 REST/Auth: an application signs in with the client id and secret, a user with their
        // password; the token is accepted as a bearer token, and a refresh replaces the pair.
        [Fact]
        public void AuthIssuesTokensThatTheApiAccepts()
        {
            // The client id and secret settings are what Authenticate checks an application
            // sign-in against.
            SetSetting("Client ID", "dalrafen-admin");
            SetSetting("Client Secret", "s3cret-app");
            Database.AddUser("auth@example.com", "pw");
            var auth = Controller(new AuthController());

            // A wrong client id is refused even with the right secret.
            Assert.Equal(HttpStatusCode.Unauthorized, auth.Authenticate(new AuthenticationRequest { ClientId = "other", ClientSecret = "s3cret-app" }).StatusCode);
            // A user sign-in with a wrong password is refused with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, auth.Authenticate(new AuthenticationRequest { ClientId = "dalrafen-admin", Username = "auth@example.com", Password = "wrong" }).StatusCode);
            var app = Content<AccessTokenResponse>(auth.Authenticate(new AuthenticationRequest { ClientId = "dalrafen-admin", ClientSecret = "s3cret-app" }));
            // The client id is given in upper case and still accepted, so the client id comparison
            // ignores case. Without a secret but with user credentials, this is a user sign-in.
            var user = Content<AccessTokenResponse>(auth.Authenticate(new AuthenticationRequest { ClientId = "DALRAFEN-ADMIN", Username = "auth@example.com", Password = "pw" }));
            Assert.True(user.expires > DateTime.UtcNow);

            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/REST/Project");
            // The user's token is sent as a standard bearer Authorization header.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", user.access_token);
            var context = ActionContext(request);
            new AuthenticationFilterAttribute().OnAuthorization(context);
            // A null Response means the filter let the request through instead of short-circuiting
            // it.
            Assert.Null(context.Response);
            // The principal the filter sets carries a "Type" claim naming the token type; a user's
            // password sign-in yields ThreeLegged.
            Assert.Equal(DalrafenOAuthTokenType.ThreeLegged.ToString(), ((System.Security.Claims.ClaimsPrincipal)context.RequestContext.Principal).FindFirst("Type").Value);

            // Refreshing with the application's refresh token issues a new access token, and the
            // old access token can no longer be found.
            var renewed = Content<AccessTokenResponse>(auth.Refresh(app.refresh_token));
            Assert.NotEqual(app.access_token, renewed.access_token);
            Assert.Null(DalrafenOAuthToken.Find(app.access_token));
            // The same refresh token used a second time is refused, so each refresh token works
            // only once.
            Assert.Equal(HttpStatusCode.Unauthorized, auth.Refresh(app.refresh_token).StatusCode);

            var stale = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/REST/Project");
            // The replaced access token is sent in the "Token" header and the filter answers 401
            // itself.
            stale.Headers.Add("Token", app.access_token);
            var staleContext = ActionContext(stale);
            new AuthenticationFilterAttribute().OnAuthorization(staleContext);
            Assert.Equal(HttpStatusCode.Unauthorized, staleContext.Response.StatusCode);
        }

        // A17 REST/Task/{id}: the task definition's tasks are created now.
        [Fact]
        public void TaskControllerStartsATaskDefinition()
        {
            var project = AddProject("Dock");
            var schedule = AddTaskSchedule(project, "Audit", "Project");

            // Starting a definition creates its tasks at once and answers 201.
            var response = Controller(new TaskController(), DalrafenOAuthTokenType.TwoLegged).Start(schedule.Id);

            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            var task = Read(c => c.Tasks.Single(t => t.DefinitionId == schedule.Id));
            // A project-scoped definition gets one task whose Target is the project's name.
            Assert.Equal("Dock", task.Target);
            // An id with no definition gives 404.
            Assert.Equal(HttpStatusCode.NotFound, Controller(new TaskController(), DalrafenOAuthTokenType.TwoLegged).Start(999999).StatusCode);
        }

        // A17 REST/ArchiveProject/{id}: the archive is requested as a new server process.
        [Fact]
        public void ArchiveProjectControllerRequestsTheArchive()
        {
            var project = AddProject("Old Mill");

            // The request names where to archive to, whether to include artifacts, and how many
            // backups to keep.
            var response = Controller(new ArchiveProjectController(), DalrafenOAuthTokenType.TwoLegged)
                .Archive(project.ExternalId, new ArchiveProjectRequest { ArchiveLocation = "/archive/old-mill", ArchiveArtifacts = true, ArchiveBackupCount = 2 });

            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            var process = Read(c => c.ServerProcesses.Single(p => p.ProjectId == project.Id));
            // The archive is queued as a server process of type ProjectArchive in state New, for
            // another component to pick up.
            Assert.Equal("ProjectArchive", process.ActionType);
            Assert.Equal("New", process.Status);
            // The archive location is stored as a project setting named ArchiveLocation.
            Assert.Equal("/archive/old-mill", Read(c => c.ProjectSettings.Single(s => s.ProjectId == project.Id && s.Name == "ArchiveLocation").Value));
            // An unknown project id gives 404.
            Assert.Equal(HttpStatusCode.NotFound, Controller(new ArchiveProjectController()).Archive(Guid.NewGuid().ToString(), new ArchiveProjectRequest { ArchiveLocation = "/x" }).StatusCode);
        }

        // A17 REST/SystemAlerts/Send and Clear: an alert is raised once while it stays active.
        [Fact]
        public void SystemAlertsControllerRaisesAnAlertOnceUntilItIsCleared()
        {
            var category = new SystemAlertCategory { Name = "TaskServer" };
            var type = new SystemAlertType();
            // The ids of the new category and type are read only after this submit, when the
            // database has assigned them.
            Submit(c => { c.SystemAlertCategories.InsertOnSubmit(category); c.SystemAlertTypes.InsertOnSubmit(type); });
            var alert = new SystemAlertRequest { CategoryId = category.Id, TypeId = type.Id, Context = "TASKHOST9", CreatedBy = "monitor", Message = "Task server missing" };

            // The first send creates the alert and answers 201.
            Assert.Equal(HttpStatusCode.Created, Controller(new SystemAlertsController()).Send(alert).StatusCode);
            // The identical send while the alert is active answers 200 and adds no row, which the
            // Single query below confirms.
            Assert.Equal(HttpStatusCode.OK, Controller(new SystemAlertsController()).Send(alert).StatusCode);

            Assert.Equal("Task server missing", Read(c => c.SystemAlerts.Single(a => a.Context == "TASKHOST9").Message));

            // Clearing matches by category, type and context and marks the alert inactive with who
            // cleared it.
            Assert.Equal(HttpStatusCode.OK, Controller(new SystemAlertsController()).Clear(new SystemAlertRequest { CategoryId = category.Id, TypeId = type.Id, Context = "TASKHOST9", ClearedBy = "Monitoring" }).StatusCode);
            Assert.Equal("Monitoring", Read(c => c.SystemAlerts.Single(a => a.Context == "TASKHOST9" && !a.Active).ClearedBy));
            // Once the alert is cleared, the same send creates a new alert again.
            Assert.Equal(HttpStatusCode.Created, Controller(new SystemAlertsController()).Send(alert).StatusCode);
        }

        // A17 REST/SpaceProgramming/{id}/snapshot: the program's requirements and actual spaces are
        // recorded, with the names of their room types, in the project's history tables.
        [Fact]
        public void SpaceProgrammingSnapshotRecordsTheProgram()
        {
            var project = AddProject("Atrium");
            // The database is upgraded before the project's space-planning tables are set up in
            // the project database.
            DBUpgrade.Upgrade();
            new SetupService().InitializeProjectSpacePlanning(CoreDatabase.ProjectDatabaseName, project.Id);
            int roomTypeId;
            using (var main = new SqlConnection(Db))
            {
                // Room types live in the main database; SCOPE_IDENTITY returns the new row's id
                // for the requirement to reference.
                roomTypeId = main.QuerySingle<int>("INSERT INTO SpaceProgramRoomType (ExternalId, Name, ProjectId, Area) VALUES (@ExternalId, @Name, @ProjectId, @Area); SELECT CAST(SCOPE_IDENTITY() AS INT)",
                    new { ExternalId = Guid.NewGuid().ToString(), Name = "Office", ProjectId = project.Id, Area = 250m });
            }
            using (var projectDb = new SqlConnection(Database.ProjectConnectionString))
            {
                // The requirement sits in the project database and refers to the room type by the
                // id from the main database.
                int requirementId = projectDb.QuerySingle<int>("INSERT INTO SpaceProgramRequirement (ExternalId, RoomTypeId, NoRooms, Area, CreatedDate) VALUES (@ExternalId, @RoomTypeId, @NoRooms, @Area, @CreatedDate); SELECT CAST(SCOPE_IDENTITY() AS INT)",
                    new { ExternalId = Guid.NewGuid().ToString(), RoomTypeId = roomTypeId, NoRooms = 4, Area = 250m, CreatedDate = DateTime.Now });
                projectDb.Execute("INSERT INTO SpaceProgramActualSpace (ExternalId, CADIdentifier, ActualArea, RequirementId) VALUES (@ExternalId, @CADIdentifier, @ActualArea, @RequirementId)",
                    new { ExternalId = Guid.NewGuid().ToString(), CADIdentifier = "Room 101", ActualArea = 240m, RequirementId = requirementId });
            }

            // A snapshot of a known project answers 200; an unknown id answers 404.
            Assert.Equal(HttpStatusCode.OK, Controller(new SpaceProgrammingController()).Snapshot(project.ExternalId).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Controller(new SpaceProgrammingController()).Snapshot(Guid.NewGuid().ToString()).StatusCode);

            using (var projectDb = new SqlConnection(Database.ProjectConnectionString))
            {
                // QuerySingle fails unless the history table holds exactly one row, so the
                // snapshot wrote one requirement.
                var requirement = projectDb.QuerySingle("SELECT RoomType, NumRooms, TotalArea FROM SpaceProgramRequirementHistory");
                Assert.Equal("Office", (string)requirement.RoomType);
                // The expected 1000 equals the requirement's 4 rooms times its area of 250.
                Assert.Equal(1000m, (decimal)requirement.TotalArea);
                var space = projectDb.QuerySingle("SELECT CADIdentifier, RoomType, ActualArea FROM SpaceProgramActualSpaceHistory");
                Assert.Equal("Room 101", (string)space.CADIdentifier);
                // The actual space's history row also names its room type, reached through its
                // requirement.
                Assert.Equal("Office", (string)space.RoomType);
            }
        }

        // A17 REST/{server}/RemoteProjects: the projects stored for a central server are listed;
        // replacing them goes through ProjectServices.SyncProjects, which checks the licence.
        [Fact]
        public void RemoteProjectsControllerListsAServersProjects()
        {
            Submit(c => c.RemoteProjects.InsertOnSubmit(new RemoteProject { ExternalId = Guid.NewGuid().ToString(), Name = "Remote Yard", CentralServerName = "CENTRAL3", ProjectType = "2020", DateCreated = DateTime.Now }));

            var listed = Controller(new RemoteProjectsController()).Get("CENTRAL3");
            Assert.Equal(HttpStatusCode.OK, listed.StatusCode);
            Assert.Contains("Remote Yard", listed.Content.ReadAsStringAsync().Result);

            // In this test setup the replace answers 500.
            Assert.Equal(HttpStatusCode.InternalServerError, Controller(new RemoteProjectsController()).Post("CENTRAL3", new List<RemoteProject>()).StatusCode);
            // The failed replace left the one stored row for CENTRAL3 in place.
            Assert.Equal(1, Read(c => c.RemoteProjects.Count(p => p.CentralServerName == "CENTRAL3")));
        }
    }
}
