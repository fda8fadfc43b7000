using System;
using System.Collections;
using System.Diagnostics;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Tests;
using SpacePlanning.Tests;
using Xunit;

namespace AdministratorConsole.Core.DataAccess.Tests
{
    /// <summary>
    /// One SQL Server stand-in for all tests; each test gets its own SelvaTia database made by
    /// CreateDatabase from the LINQ to SQL mapping, named in the global connection strings too.
    /// </summary>
    public sealed class SelvaTiaServer : IDisposable
    {
        private readonly Process _server;
        private readonly string _dataFolder;
        private readonly int _port;
        private int _databases;

        public SelvaTiaServer()
        {
            _dataFolder = Path.Combine(Path.GetTempPath(), "dataaccess-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = SqlServerStandIn.Start(_port, _dataFolder);
        }

        public string ConnectionString(string database)
        {
            return $"Data Source=127.0.0.1,{_port};Initial Catalog={database};User ID=sa;Password=sa;Connect Timeout=30;";
        }

        /// <summary>
        /// A fresh SelvaTia database; the project connection string points at "[DatabaseName]" on the same server.
        /// </summary>
        public string NewDatabase()
        {
            string connectionString = ConnectionString("SelvaTia" + (++_databases));
            SelvaTiaSchema.Create(connectionString);
            DatabaseConnectionStrings.DatabaseConnectionString = connectionString;
            DatabaseConnectionStrings.ProjectConnectionString = ConnectionString("[DatabaseName]");
            return connectionString;
        }

        public void Dispose()
        {
            SqlServerStandIn.Stop(_server);
            Directory.Delete(_dataFolder, true);
        }
    }

    /// <summary>
    /// Base of the tests on the stand-in: they run one after another, since the raw-SQL paths read
    /// the global connection strings.
    /// </summary>
    [Collection("SelvaTia")]
    public abstract class SelvaTiaTest
    {
        protected readonly SelvaTiaServer _server;

        protected SelvaTiaTest(SelvaTiaServer server)
        {
            _server = server;
        }

        protected static Project NewProject(string name, bool active = true, bool secure = false)
        {
            return new Project { ExternalId = Guid.NewGuid().ToString(), Name = name, RevitServerVersion = "2024", Active = active, IsSecure = secure, DateCreated = DateTime.Now, WorkingFolder = @"C:\Work" };
        }

        protected static RevitUser NewUser(string name, bool receivesEmails = true)
        {
            return new RevitUser { InternalId = Guid.NewGuid().ToString(), ExternalId = Guid.NewGuid().ToString(), Email = name + "@example.com", Firstname = name, Lastname = name, RevitUsername = name, AutodeskId = "", DateCreated = DateTime.Now, ReceivesEmails = receivesEmails };
        }

        /// <summary>Puts rows in through the data context.</summary>
        protected static void Submit(string connectionString, Action<RevitDataContext> insert)
        {
            using (var context = new RevitDataContext(connectionString))
            {
                insert(context);
                ((IRevitDataContext)context).SubmitChanges();
            }
        }
    }

    [CollectionDefinition("SelvaTia")]
    public class SelvaTiaCollection : ICollectionFixture<SelvaTiaServer>
    {
    }
}
