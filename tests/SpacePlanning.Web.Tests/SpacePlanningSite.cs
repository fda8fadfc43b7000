/*
 * Builds, once per xUnit collection, a SQL Server process started by SqlServerStandIn on a free
 * loopback port, with a central SelvaTia database and one project database, and points the global
 * DatabaseConnectionStrings at them. The connection strings are assigned first, because the later
 * steps (DBUpgrade.Upgrade and SetupService) are given no server address of their own. Tests then
 * call Controller to get a SpacePlanningController wired to a fresh HttpContext that shares one
 * session container and carries the ViewData of a system-admin host-licence user. PageContext,
 * PageRequest and PostedFile let such a request carry a referrer and uploaded files. Everything
 * lives under one temporary data folder, which Dispose removes after stopping the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Tests;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web;
using SpacePlanning.Tests;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    /// <summary>
    /// The SQL Server stand-in with the central SelvaTia database (schema from RevitDataContext plus the
    /// plug-in's DbUp scripts) and one project with its own database.
    /// </summary>
    public class SpacePlanningSite : IDisposable
    {
        /// <summary>
        /// Substituted for the [DatabaseName] placeholder in the project connection string.
        /// </summary>
        public const string ProjectDatabaseName = "PlanningProject";

        private readonly Process _server;
        private readonly string _dataFolder;

        public Project Project { get; }
        /// <summary>
        /// For example "...Initial Catalog=[DatabaseName];" becomes "...Initial
        /// Catalog=PlanningProject;".
        /// </summary>
        public string ProjectConnectionString => DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", ProjectDatabaseName);
        public RevitUser User { get; }

        public SpacePlanningSite()
        {
            // A unique folder per fixture; the "N" format gives 32 hex digits with no hyphens, so
            // the name holds no separators.
            _dataFolder = Path.Combine(Path.GetTempPath(), "spaceplanning-web-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = SqlServerStandIn.Start(port, _dataFolder);
            try
            {
                // Shared server prefix; each of the three strings below adds only its own Initial
                // Catalog.
                var server = $"Data Source=127.0.0.1,{port};User ID=sa;Password=sa;Connect Timeout=30;";
                DatabaseConnectionStrings.DatabaseConnectionString = server + "Initial Catalog=SelvaTia;";
                DatabaseConnectionStrings.ProjectConnectionString = server + "Initial Catalog=[DatabaseName];";
                DatabaseConnectionStrings.MasterConnectionString = server + "Initial Catalog=master;";

                // The central schema must exist before the project database, the upgrade and the
                // inserts below.
                SelvaTiaSchema.Create(DatabaseConnectionStrings.DatabaseConnectionString);
                // Issued against master because the project database does not exist yet.
                Execute(DatabaseConnectionStrings.MasterConnectionString, "CREATE DATABASE " + ProjectDatabaseName);
                DBUpgrade.Upgrade();

                using (var context = new RevitDataContext(DatabaseConnectionStrings.DatabaseConnectionString))
                {
                    // A system administrator; Controller puts this same object into every
                    // request's ViewData.
                    User = new RevitUser
                    {
                        InternalId = Guid.NewGuid().ToString(), ExternalId = Guid.NewGuid().ToString(), Email = "planner@example.com",
                        Firstname = "Plan", Lastname = "Ner", RevitUsername = "planner", AutodeskId = "", IsSystemAdmin = true, DateCreated = DateTime.Now
                    };
                    context.RevitUsers.InsertOnSubmit(User);
                    // ProjectDatabase ties the project row to the database created above, and
                    // WorkingFolder points into the temporary data folder.
                    Project = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "Planning Project", ProjectDatabase = ProjectDatabaseName, RevitServerVersion = "2024", Active = true, DateCreated = DateTime.Now, WorkingFolder = _dataFolder };
                    context.Projects.InsertOnSubmit(Project);
                    // After SubmitChanges, Project.Id holds the database-assigned key that the
                    // project setup call below needs.
                    context.SubmitChanges();
                }
                new SetupService().InitializeProjectSpacePlanning(ProjectDatabaseName, Project.Id);
                // where uploaded spreadsheets are kept until they are imported
                Execute(DatabaseConnectionStrings.DatabaseConnectionString,
                    "INSERT INTO SystemSettings (Name, Value, DataType) VALUES ('Certificate Temp Path', '" + Path.Combine(_dataFolder, "uploads").Replace("'", "''") + "', 'String')");
            }
            catch
            {
                // A constructor that throws leaves no object for anyone to dispose, so the server
                // and folder are cleaned up here before rethrowing.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Created on first use of Pages and disposed with the fixture.
        /// </summary>
        private ConsolePages _pages;

        /// <summary>The console's pages, hosted once for the test run.</summary>
        public ConsolePages Pages => _pages ?? (_pages = new ConsolePages(this));

        /// <summary>
        /// Each call returns a new empty subfolder of the data folder, which is deleted along with
        /// it on Dispose.
        /// </summary>
        public string NewFolder()
        {
            var folder = Path.Combine(_dataFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Runs one statement on its own connection, which is closed when the using block ends.
        /// </summary>
        public static void Execute(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The plug-in's controller as MVC gets it for one request (query string = the posted values), with
        /// what RequiresAuthentication leaves for the action once the user and the licence pass.
        /// </summary>
        public SpacePlanningController Controller(string query = "", string referrer = null)
        {
            // The query becomes the request's query string; response output goes to
            // TextWriter.Null and is discarded.
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/SpacePlanning", query), new HttpResponse(TextWriter.Null));
            // The same Session container is attached to every request, so values set in one
            // request are seen by the next.
            SessionStateUtility.AddHttpSessionStateToContext(context, Session);
            // HttpContext.Current points at the request built last, which is why a test can write
            // to the session right after calling Controller.
            HttpContext.Current = context;
            var controller = new SpacePlanningController();
            // The PageContext wrapper makes Request return the PageRequest, which supplies the
            // referrer and the posted files.
            controller.ControllerContext = new ControllerContext(new PageContext(context, referrer), new RouteData(), controller);
            controller.ViewData["DalrafenUser"] = User;
            controller.ViewData["LicenseType"] = LicenseType.Host;
            controller.ViewData["ProjectPlugins"] = new List<ProjectPlugin> { new ProjectPlugin { Name = "Space Planning" } };
            return controller;
        }

        /// <summary>Posts a file to the upload control of that name, through the action's upload binder.</summary>
        public void Upload(IModelBinder binder, string name, string path)
        {
            var controller = Controller();
            ((PageContext)controller.ControllerContext.HttpContext).Files[name] = new PostedFile(path);
            // The model type is given as an IEnumerable of DevExpress UploadedFile; the bound
            // value is not returned, so callers see only what the binder itself does.
            binder.BindModel(controller.ControllerContext, new ModelBindingContext
            {
                ModelName = name,
                ModelMetadata = new ModelMetadata(new EmptyModelMetadataProvider(), null, null, typeof(IEnumerable<DevExpress.Web.UploadedFile>), null)
            });
        }

        /// <summary>One session across the requests of a test run, as the browser keeps it.</summary>
        public HttpSessionStateContainer Session { get; } = new HttpSessionStateContainer("spaceplanning", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

        public void Dispose()
        {
            // Pages is disposed before the database server it uses is stopped.
            _pages?.Dispose();
            if (_server != null) SqlServerStandIn.Stop(_server);
            // An IOException while deleting is ignored so that a leftover file cannot fail
            // teardown.
            try { Directory.Delete(_dataFolder, true); } catch (IOException) { }
        }
    }

    /// <summary>A request sent from a page of the site (the referrer the department tree's callbacks read).</summary>
    internal class PageContext : HttpContextWrapper
    {
        private readonly PageRequest _request;

        public PageContext(HttpContext context, string referrer) : base(context)
        {
            // The request wrapper keeps the real request for everything it does not override.
            _request = new PageRequest(context.Request, referrer);
        }

        public override HttpRequestBase Request => _request;

        /// <summary>
        /// Exposes the dictionary so that Upload can add files by control name.
        /// </summary>
        public Dictionary<string, HttpPostedFileBase> Files => _request.PostedFiles.Files;

        private class PageRequest : HttpRequestWrapper
        {
            private readonly string _referrer;

            public PageRequest(HttpRequest request, string referrer) : base(request) { _referrer = referrer; }

            /// <summary>
            /// A null referrer falls back to the wrapped request's own value.
            /// </summary>
            public override Uri UrlReferrer => _referrer == null ? base.UrlReferrer : new Uri(_referrer);

            public PostedFileCollection PostedFiles { get; } = new PostedFileCollection();

            /// <summary>
            /// MVC and the binder read files through this override, so they see only files added
            /// through PostedFiles.
            /// </summary>
            public override HttpFileCollectionBase Files => PostedFiles;
        }

        private class PostedFileCollection : HttpFileCollectionBase
        {
            public Dictionary<string, HttpPostedFileBase> Files { get; } = new Dictionary<string, HttpPostedFileBase>();

            public override int Count => Files.Count;
            public override string[] AllKeys => Files.Keys.ToArray();
            /// <summary>
            /// Indexing by position follows the dictionary's enumeration order.
            /// </summary>
            public override HttpPostedFileBase this[int index] => Files.Values.ElementAt(index);
            /// <summary>
            /// An unknown name yields null rather than throwing.
            /// </summary>
            public override HttpPostedFileBase this[string name] => Files.TryGetValue(name, out var file) ? file : null;
        }
    }

    /// <summary>The upload control's file, as the browser posts it.</summary>
    internal class PostedFile : HttpPostedFileBase
    {
        private readonly Stream _content;
        private readonly string _name;

        /// <summary>
        /// The whole file is read into memory at construction, and FileName keeps only the name
        /// without its folder.
        /// </summary>
        public PostedFile(string path) { _content = new MemoryStream(File.ReadAllBytes(path)); _name = Path.GetFileName(path); }

        /// <summary>
        /// The stream length is cast to int, as the base property requires.
        /// </summary>
        public override int ContentLength => (int)_content.Length;
        public override string FileName => _name;
        /// <summary>
        /// The xlsx content type is reported whatever file is given.
        /// </summary>
        public override string ContentType => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        public override Stream InputStream => _content;
    }

    /// <summary>
    /// Links the collection name to the fixture, so every class marked [Collection("SpacePlanning
    /// site")] shares one SpacePlanningSite, created before its first test and disposed after its
    /// last.
    /// </summary>
    [CollectionDefinition("SpacePlanning site")]
    public class SpacePlanningSiteCollection : ICollectionFixture<SpacePlanningSite> { }
}
