using System;
using System.Collections;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Tests;
using SpacePlanning.Tests;
using Xunit;

namespace AdministratorConsole.Core.Tests
{
    /// <summary>
    /// The SQL Server stand-in with the central database (its schema from RevitDataContext) and one
    /// project database, named by the connection strings the services read.
    /// </summary>
    public class CoreDatabase : IDisposable
    {
        public const string ProjectDatabaseName = "TowerProject";

        private readonly Process _server;
        private readonly string _dataFolder;

        public string ProjectConnectionString { get; }

        public CoreDatabase()
        {
            _dataFolder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = SqlServerStandIn.Start(port, _dataFolder);
            // A constructor that throws leaves no object to dispose, so this catch stops the
            // server and removes the folder itself before rethrowing.
            try
            {
                var server = $"Data Source=127.0.0.1,{port};User ID=sa;Password=sa;Connect Timeout=30;";
                DatabaseConnectionStrings.DatabaseConnectionString = server + "Initial Catalog=SelvaTia;";
                // The [DatabaseName] placeholder stays in the shared value; for the fixture's own
                // database it becomes "Initial Catalog=TowerProject;".
                DatabaseConnectionStrings.ProjectConnectionString = server + "Initial Catalog=[DatabaseName];";
                DatabaseConnectionStrings.MasterConnectionString = server + "Initial Catalog=master;";
                ProjectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", ProjectDatabaseName);

                SelvaTiaSchema.Create(DatabaseConnectionStrings.DatabaseConnectionString);
                // Created through master because the catalog does not exist yet; it starts empty,
                // and tests add their own tables.
                Execute(DatabaseConnectionStrings.MasterConnectionString, "CREATE DATABASE " + ProjectDatabaseName);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Made under the data folder, so Dispose removes it together with everything else.
        /// </summary>
        public string NewFolder()
        {
            var folder = Path.Combine(_dataFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void Execute(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public RevitUser AddUser(string email, string password, bool administrator = false)
        {
            using (var context = new RevitDataContext(DatabaseConnectionStrings.DatabaseConnectionString))
            {
                var user = new RevitUser
                {
                    InternalId = Guid.NewGuid().ToString(),
                    ExternalId = Guid.NewGuid().ToString(),
                    Email = email,
                    Firstname = email.Split('@')[0],
                    Lastname = "Tester",
                    RevitUsername = email.Split('@')[0],
                    AutodeskId = "",
                    Password = password == null ? null : Helpers.SecurityHelper.GeneratePassword(password),
                    IsSystemAdmin = administrator,
                    DateCreated = DateTime.Now
                };
                context.RevitUsers.InsertOnSubmit(user);
                if (administrator)
                {
                    // An existing Administrator role is reused; otherwise a new one goes in with
                    // the link when changes are submitted.
                    var role = context.UserRoles.FirstOrDefault(r => r.Type == "Administrator") ?? new UserRole { Type = "Administrator" };
                    context.RevitUserRoles.InsertOnSubmit(new RevitUserRole { RevitUser = user, UserRole = role });
                }
                context.SubmitChanges();
                return user;
            }
        }

        public void Dispose()
        {
            if (_server != null)
            {
                SqlServerStandIn.Stop(_server);
            }
            // An IOException is ignored so a file still held open cannot fail the fixture's
            // teardown.
            try { Directory.Delete(_dataFolder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// xUnit makes one CoreDatabase for every class in this collection, runs those tests one at a
    /// time and disposes the fixture after the last one.
    /// </summary>
    [CollectionDefinition("Core database")]
    public class CoreDatabaseCollection : ICollectionFixture<CoreDatabase>
    {
    }
}
