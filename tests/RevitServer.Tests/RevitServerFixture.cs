/*
 * Starts one SQL Server process on a free loopback port and creates two databases there whose
 * settings name a single address as the local Revit Server. It then starts AdminServiceFake on
 * that address. The two databases differ only in their secure-requests setting, so a test picks
 * plain or secure behaviour by its connection string. Everything lives under one temporary folder
 * that Dispose deletes after stopping the fake and the database process. RevitServerCollection
 * makes xUnit build the fixture once for all tests in the RevitServer collection.
 */
using System;
using System.Data.Linq;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Tests;
using SpacePlanning.Tests;
using Xunit;

namespace RevitServer.Tests
{
    /// <summary>
    /// The admin service on 127.0.0.1 and the SQL Server stand-in with two SelvaTia databases whose
    /// system settings name it as the local Revit Server: one over plain HTTP, one with
    /// "Use Secure Requests" on.
    /// </summary>
    public sealed class RevitServerFixture : IDisposable
    {
        private readonly Process _sqlServer;
        private readonly string _dataFolder;

        public RevitServerFixture()
        {
            // A GUID in the folder name keeps separate runs from sharing data.
            _dataFolder = Path.Combine(Path.GetTempPath(), "revitserver-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            // The database and the fake each get a port from their own FreePort call.
            int port = FreePort();
            _sqlServer = SqlServerStandIn.Start(port, _dataFolder);
            string address = "127.0.0.1:" + FreePort();
            ConnectionString = NewDatabase(port, "SelvaTia", "false", address);
            SecureConnectionString = NewDatabase(port, "SelvaTiaSecure", "TRUE", address);
            // The fake is created last, on the same address that both databases' settings name.
            Server = new AdminServiceFake(address);
        }

        public AdminServiceFake Server { get; }
        public string ConnectionString { get; }
        public string SecureConnectionString { get; }

        public string NewArtifactFolder()
        {
            string folder = Path.Combine(_dataFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The trailing separator lets callers append relative paths directly.
            return folder + Path.DirectorySeparatorChar;
        }

        private string NewDatabase(int port, string database, string useSecureRequests, string localRevitServer)
        {
            string connectionString = $"Data Source=127.0.0.1,{port};Initial Catalog={database};User ID=sa;Password=sa;Connect Timeout=30;";
            // The schema is created before the context inserts the three system settings that
            // Initialize later reads.
            SelvaTiaSchema.Create(connectionString);
            using (var context = new RevitDataContext(connectionString))
            {
                context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "Use Secure Requests", Value = useSecureRequests, DataType = "bool" });
                context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "Local Revit Server", Value = localRevitServer, DataType = "string" });
                context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "revit server data access timeout", Value = "1", DataType = "int" });
                ((IRevitDataContext)context).SubmitChanges();
            }
            return connectionString;
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the operating system choose an unused loopback port; the
            // listener is stopped so that the caller can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The fake and the database process are stopped before the recursive delete removes
            // everything stored under the data folder.
            Server.Dispose();
            SqlServerStandIn.Stop(_sqlServer);
            Directory.Delete(_dataFolder, true);
        }
    }

    /// <summary>
    /// The name must match the Collection attribute on the test classes; xUnit creates one
    /// RevitServerFixture for the collection and disposes it after the collection's last test.
    /// </summary>
    [CollectionDefinition("RevitServer")]
    public class RevitServerCollection : ICollectionFixture<RevitServerFixture>
    {
    }
}
