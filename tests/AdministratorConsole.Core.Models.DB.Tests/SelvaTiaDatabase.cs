using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using SpacePlanning.Tests;

namespace AdministratorConsole.Core.Models.DB.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in and makes the SelvaTia database from the model itself
    /// (RevitDataContext.CreateDatabase); the connection string is also the application's.
    /// </summary>
    public class SelvaTiaDatabase : IDisposable
    {
        private readonly Process _server;
        private readonly string _dataFolder;

        public SelvaTiaDatabase()
        {
            _dataFolder = Path.Combine(Path.GetTempPath(), "selvatia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = SqlServerStandIn.Start(port, _dataFolder);

            ConnectionString = $"Data Source=127.0.0.1,{port};Initial Catalog=SelvaTia;User ID=sa;Password=sa;Connect Timeout=30;";
            // Services that read DatabaseConnectionStrings reach this instance instead of a
            // configured server.
            DatabaseConnectionStrings.DatabaseConnectionString = ConnectionString;
            SelvaTiaSchema.Create(ConnectionString);
        }

        public string ConnectionString { get; }

        public void Dispose()
        {
            // The server is stopped before its folder is deleted, because its files are kept
            // there.
            SqlServerStandIn.Stop(_server);
            Directory.Delete(_dataFolder, true);
        }
    }
}
