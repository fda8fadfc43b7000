/*
 * Builds the reporting web app's request pipeline in memory, along with the databases, settings
 * and query folder its routes read, so tests can send feed requests without a web host. The
 * constructor does four things in order: it registers the routes on one HttpConfiguration, creates
 * the index database, writes users, projects, access keys and settings through a LINQ data
 * context, and then creates the project tables and runs the SpacePlanning setup. Get installs a
 * fresh HttpContext and sends one request through the in-memory client. xUnit creates one instance
 * for all classes in the "Reporting site" collection, so rows one test inserts stay visible to
 * later tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Tests;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using DalrafenReporting;
using Xunit;

namespace DalrafenReporting.Tests
{
    /// <summary>
    /// The reporting app's routes (ODataConfig, then WebApiConfig, as Global.asax joins them) in an
    /// in-memory HttpServer over the SQL Server stand-in: one user with one project, whose project
    /// database holds Doors and Walls, and an access key for the project and one for the admin feeds.
    /// </summary>
    public class ReportingSite : IDisposable
    {
        /// <summary>
        /// Access-key strings stored as ExternalAccessKeys rows in the constructor, each with its
        /// resource name and JSON query parameters. ProjectExternalId is the main project's
        /// external id, and it is what the feeds report as ProjectId.
        /// </summary>
        public const string ProjectKey = "project-key";
        public const string AdminKey = "admin-key";
        public const string ProjectExternalId = "P-100";

        public CoreDatabase Database { get; }
        public HttpServer Server { get; }
        public HttpClient Client { get; }
        /// <summary>
        /// The form-report key names fire-doors.xml for the main project. The project-query key
        /// lists both project ids and names models.xml. Tests write those files themselves before
        /// reading through the keys.
        /// </summary>
        public const string FormReportKey = "form-report-key";
        public const string ProjectQueryKey = "project-query-key";

        /// <summary>
        /// These are database-assigned identities, copied out only after the first SubmitChanges
        /// has run.
        /// </summary>
        public int ProjectId { get; }
        public int OtherProjectId { get; }
        public int GuidanceSummaryId { get; }

        /// <summary>The "Report Query Location" (a folder per project) and "Project Query Location".</summary>
        public string QueryFolder { get; }

        public ReportingSite()
        {
            Database = new CoreDatabase();
            // The cache reads its settings once; a bare HttpContext (set per request below) would
            // send that read to the web configuration, which has no host here.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(AdministratorConsole.Core.DataAccess.DalrafenMemoryCache).TypeHandle);
            var config = new HttpConfiguration();
            ODataConfig.Register(config);
            WebApiConfig.Register(config);
            // Error responses carry the exception details, so a failing request's body shows the
            // server-side error in the assert message.
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            // Finalizes the configuration before HttpServer uses it. Route or service changes made
            // after this point would not take effect.
            config.EnsureInitialized();
            Server = new HttpServer(config);
            // The server is the client's handler, so no socket is opened. The base address only
            // resolves the relative paths Get passes.
            Client = new HttpClient(Server) { BaseAddress = new Uri("http://127.0.0.1/") };

            // Derived by replacing the [DatabaseName] placeholder in the project connection-string
            // template. This is a process-wide static, so it must be set before any project-query
            // route runs against it.
            DatabaseConnectionStrings.DalrafenIndexingConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", "DalrafenIndex");
            CoreDatabase.Execute(DatabaseConnectionStrings.MasterConnectionString, "CREATE DATABASE DalrafenIndex");
            // Both query-location settings below point at this folder. Form reports are looked up
            // in a subfolder named by the project's external id, and project queries directly in
            // the folder.
            QueryFolder = Database.NewFolder();

            // Only the first user is linked to the project and owns the keys. The second has
            // neither.
            var user = Database.AddUser("ada@example.com", "s3cret");
            var outsider = Database.AddUser("bob@example.com", "pw");
            // The Project is never inserted directly. It is written because the ProjectRevitUser,
            // guidance summary and schedule attached to this context reference it.
            using (var context = new RevitDataContext(DatabaseConnectionStrings.DatabaseConnectionString))
            {
                var project = new Project { ExternalId = ProjectExternalId, Name = "Tower", Number = "100", ProjectDatabase = CoreDatabase.ProjectDatabaseName, RevitServerVersion = "2024", Active = true };
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { Project = project, RevitUserId = user.Id });
                context.ExternalAccessKeys.InsertOnSubmit(new ExternalAccessKey { AccessKey = ProjectKey, RevitUserId = user.Id, ResourceName = "ProjectDatabase", QueryParams = "{\"Project\":\"" + ProjectExternalId + "\"}" });
                context.ExternalAccessKeys.InsertOnSubmit(new ExternalAccessKey { AccessKey = AdminKey, RevitUserId = user.Id, ResourceName = "DalrafenDatabase", QueryParams = "{}" });
                var guidance = new FirmMetricGuidance { Metric = "Warnings", Type = "Count", SourceApplication = "Revit" };
                var guidanceSummary = new FirmMetricGuidanceSummary { Project = project, FirmMetricGuidance = guidance, ModelPath = "Tower/Arch.rvt", Status = "OK", Value = 12, Created = new DateTime(2026, 1, 5) };
                context.FirmMetricGuidanceSummaries.InsertOnSubmit(guidanceSummary);
                var schedule = new TaskSchedule { Project = project, Name = "Export", TaskType = "Export", Scope = "Project", Target = "Tower", ScheduleOption = "Daily", Enabled = true, LastModified = new DateTime(2026, 1, 5) };
                context.TaskSchedules.InsertOnSubmit(schedule);
                var other = new Project { ExternalId = "P-200", Name = "Depot", ProjectDatabase = "Depot", RevitServerVersion = "2024", Active = true };
                context.ExternalAccessKeys.InsertOnSubmit(new ExternalAccessKey { AccessKey = FormReportKey, RevitUserId = user.Id, ResourceName = "FormReport", QueryParams = "{\"Project\":\"" + ProjectExternalId + "\",\"Report\":\"fire-doors.xml\"}" });
                context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "Report Query Location", Value = QueryFolder, DataType = "string" });
                context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "Project Query Location", Value = QueryFolder, DataType = "string" });
                // The first submit assigns the project, summary and schedule ids. The Task row
                // needs schedule.Id, and the project-query key's QueryParams embed ProjectId, so
                // both are added afterwards and written by a second submit.
                context.SubmitChanges();
                ProjectId = project.Id;
                OtherProjectId = other.Id;
                GuidanceSummaryId = guidanceSummary.Id;
                context.Tasks.InsertOnSubmit(new Task { RevitUserId = user.Id, TypeName = "Export", Scope = "Project", Target = "Tower", Status = "Complete", DateCreated = new DateTime(2026, 1, 5), DefinitionId = schedule.Id });
                context.ExternalAccessKeys.InsertOnSubmit(new ExternalAccessKey { AccessKey = ProjectQueryKey, RevitUserId = user.Id, ResourceName = "ProjectQuery", QueryParams = "{\"Projects\":\"" + ProjectId + "," + OtherProjectId + "\",\"Report\":\"models.xml\"}" });
                context.SubmitChanges();
            }
            // The Doors rows give the fire-doors filter two matches with FireRating '60' (D1 and
            // D3) out of three. RevitModels row 1 is the model that every ModelRefId 1 row points
            // to, which the actuals feed reports as ModelName.
            CoreDatabase.Execute(Database.ProjectConnectionString,
                "CREATE TABLE Doors (UniqueId nvarchar(100) NOT NULL PRIMARY KEY, ModelRefId int, Id bigint, Mark nvarchar(50), Level nvarchar(50), FireRating nvarchar(50), Width float);" +
                "INSERT INTO Doors VALUES ('d-1', 1, 101, 'D1', 'L1', '60', 0.9);" +
                "INSERT INTO Doors VALUES ('d-2', 1, 102, 'D2', 'L1', '30', 1.2);" +
                "INSERT INTO Doors VALUES ('d-3', 1, 103, 'D3', 'L2', '60', 0.8);" +
                "CREATE TABLE Walls (UniqueId nvarchar(100) NOT NULL PRIMARY KEY, ModelRefId int, Id bigint, Mark nvarchar(50), Length float, FinishCode nvarchar(20));" +
                "INSERT INTO Walls VALUES ('w-1', 1, 201, 'W1', 12.5, 'PT1');" +
                "INSERT INTO Walls VALUES ('w-2', 1, 202, 'W2', 4.0, 'PT2');" +
                "CREATE TABLE RevitModels (Id int NOT NULL PRIMARY KEY, Name nvarchar(250), Path nvarchar(400));" +
                "INSERT INTO RevitModels VALUES (1, 'Arch.rvt', 'Tower/Arch.rvt');" +
                "CREATE TABLE PipeMaterialTypes (UniqueId nvarchar(100) NOT NULL PRIMARY KEY, ModelRefId int, Id bigint, Name nvarchar(100), Material nvarchar(100));" +
                "INSERT INTO PipeMaterialTypes VALUES ('pm-1', 1, 301, 'Copper L', 'Copper');");
            // The SpacePlanning plug-in's own scripts: its tables of the central database and the project's.
            DBUpgrade.Upgrade();
            // Needs ProjectId, so it runs after the inserts. It also runs after DBUpgrade, because
            // it works on the SpacePlanning tables the upgrade creates. Later tests update the
            // project's ProjectSetting rows.
            new SetupService().InitializeProjectSpacePlanning(CoreDatabase.ProjectDatabaseName, ProjectId);
        }

        /// <summary>A GET with Basic credentials, as a feed client sends it; the filter reads the caller's address from HttpContext.</summary>
        public HttpResponseMessage Get(string path, string user = "ada@example.com", string password = "s3cret")
        {
            // The authentication filter reads the caller's address from HttpContext.Current rather
            // than from the message. This static context is therefore replaced on every call, with
            // the request's own URL.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/" + path, ""), new HttpResponse(new StringWriter()));
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (user != null)
            {
                // Basic scheme: the base64 of the UTF-8 text "user:password". Passing a null user
                // sends no Authorization header at all.
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
            }
            // Blocks until the pipeline finishes and returns the response whatever its status
            // code.
            return Client.SendAsync(request).Result;
        }

        public void Dispose()
        {
            // Disposes in reverse order of construction: the client, then the server it sends
            // through, then the database.
            Client.Dispose();
            Server.Dispose();
            Database.Dispose();
        }
    }

    /// <summary>
    /// Binds the collection name to the fixture. Test classes that carry this name share one
    /// ReportingSite and run one after another, never in parallel.
    /// </summary>
    [CollectionDefinition("Reporting site")]
    public class ReportingSiteCollection : ICollectionFixture<ReportingSite>
    {
    }
}
