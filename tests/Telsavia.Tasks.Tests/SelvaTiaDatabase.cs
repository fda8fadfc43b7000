/*
 * Starts a database server process on a free loopback port with its own temporary data folder,
 * builds the SelvaTia schema there and exposes the connection string; Dispose stops the process
 * and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Models.DB.Tests;
using SpacePlanning.Tests;

namespace Telsavia.Tasks.Tests
{
    /// <summary>
    /// The task engine's database on the SQL Server stand-in, its schema made as the sites make
    /// SelvaTia (the shared SelvaTiaSchema).
    /// </summary>
    public sealed class SelvaTiaDatabase : IDisposable
    {
        private readonly Process _server;
        private readonly string _dataFolder;

        public string ConnectionString { get; }

        public SelvaTiaDatabase()
        {
            _dataFolder = Path.Combine(Path.GetTempPath(), "selvatia-tasks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // so SqlServerStandIn.Start can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = SqlServerStandIn.Start(port, _dataFolder);
            ConnectionString = $"Data Source=127.0.0.1,{port};Initial Catalog=SelvaTia;User ID=sa;Password=sa;Connect Timeout=30;";
            SelvaTiaSchema.Create(ConnectionString);
        }

        public void Dispose()
        {
            SqlServerStandIn.Stop(_server);
            // An IOException while deleting the folder is swallowed so disposal still completes.
            try { Directory.Delete(_dataFolder, true); } catch (IOException) { }
        }
    }
}
