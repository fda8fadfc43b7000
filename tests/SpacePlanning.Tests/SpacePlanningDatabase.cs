/*
 * Builds the fixture shared by the "SpacePlanning" test collection. It picks a free local port,
 * starts the SQL Server process there with a temporary data folder, and points the static
 * connection strings at it. It then creates the main schema and a project database, inserts two
 * projects, and runs the plug-in's main upgrade followed by project setup. Tests read the static
 * strings and ProjectId afterwards, and Dispose stops the server and deletes the folder.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Tests;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using Dapper;
using Xunit;

namespace SpacePlanning.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in, makes SelvaTia as the sites make it (the shared SelvaTiaSchema) with
    /// two projects, then runs the plug-in's own DbUp scripts: the main database's (DBUpgrade) and one
    /// project's (SetupService).
    /// </summary>
    public class SpacePlanningDatabase : IDisposable
    {
        /// <summary>
        /// ProjectId matches the first project inserted in the constructor and OtherProjectId the
        /// second, as long as the new Projects table numbers its rows from 1.
        /// </summary>
        public const int ProjectId = 1;
        public const int OtherProjectId = 2;
        public const string ProjectDatabaseName = "SpacePlanningProject";

        private readonly Process _server;
        private readonly string _dataFolder;

        public SpacePlanningDatabase()
        {
            // A GUID in the folder name keeps separate runs from sharing data files.
            _dataFolder = Path.Combine(Path.GetTempPath(), "spaceplanning-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            var port = FreePort();
            _server = SqlServerStandIn.Start(port, _dataFolder);

            try
            {
                var server = $"Data Source=127.0.0.1,{port};User ID=sa;Password=sa;Connect Timeout=30;";
                DatabaseConnectionStrings.DatabaseConnectionString = server + "Initial Catalog=SelvaTia;";
                // The project string keeps the [DatabaseName] placeholder, which ProjectDatabase
                // below replaces with ProjectDatabaseName.
                DatabaseConnectionStrings.ProjectConnectionString = server + "Initial Catalog=[DatabaseName];";

                SelvaTiaSchema.Create(DatabaseConnectionStrings.DatabaseConnectionString);
                using (var master = new SqlConnection(server + "Initial Catalog=master;"))
                {
                    master.Open();
                    // The database is created over a connection to master, because a database that
                    // does not exist yet cannot be the Initial Catalog of the connection that
                    // creates it.
                    master.Execute("CREATE DATABASE " + ProjectDatabaseName);
                }

                using (var context = new RevitDataContext(DatabaseConnectionStrings.DatabaseConnectionString))
                {
                    // ProjectId and OtherProjectId, in that order
                    foreach (var project in new[] { ("Space Planning Project", ProjectDatabaseName), ("Other Project", "OtherProject") })
                        context.Projects.InsertOnSubmit(new Project { ExternalId = NewId(), Name = project.Item1, ProjectDatabase = project.Item2, RevitServerVersion = "2024", Active = true, DateCreated = DateTime.Now });
                    context.SubmitChanges();
                }

                // The main-database upgrade runs first, then project 1's database is set up by
                // name and id; both read the connection strings set above.
                DBUpgrade.Upgrade();
                new SetupService().InitializeProjectSpacePlanning(ProjectDatabaseName, ProjectId);
            }
            catch
            {
                // Without this, a failure after the server started would leave the process running
                // and the folder behind, since no fixture object exists to be disposed once the
                // constructor throws.
                Dispose();
                throw;
            }
        }

        public static string NewId() => Guid.NewGuid().ToString();

        /// <summary>Runs a statement on the main database.</summary>
        public void Execute(string sql, object param)
        {
            using (var c = new SqlConnection(DatabaseConnectionStrings.DatabaseConnectionString))
            {
                c.Open();
                c.Execute(sql, param);
            }
        }

        public string ProjectDatabase => DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", ProjectDatabaseName);

        private static int FreePort()
        {
            // Port 0 makes the OS assign a free port; the listener is stopped straight away so the
            // server process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            SqlServerStandIn.Stop(_server);
            // Only an IOException is swallowed, so a folder that cannot be removed is left behind
            // instead of failing disposal.
            try { Directory.Delete(_dataFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("SpacePlanning")]
    public class SpacePlanningCollection : ICollectionFixture<SpacePlanningDatabase> { }
}
