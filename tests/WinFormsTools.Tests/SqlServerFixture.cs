using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SpacePlanning.Tests;
using Xunit;

namespace WinFormsTools.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) on a free port of
    /// 127.0.0.1 with a fresh data folder, and stops it after the tests.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        private readonly Process _process;

        public string DataFolder { get; }

        /// <summary>The server as a connection string names it: "127.0.0.1,port".</summary>
        public string Server { get; }

        public SqlServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            DataFolder = Path.Combine(Path.GetTempPath(), "winformstools-sql-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            _process = SqlServerStandIn.Start(port, DataFolder);
            Server = "127.0.0.1," + port;
        }

        public string ConnectionString(string database)
        {
            return "Data Source=" + Server + ";Initial Catalog=" + database + ";User ID=sa;Password=sa;";
        }

        public void Dispose()
        {
            SqlServerStandIn.Stop(_process);
            try { Directory.Delete(DataFolder, true); } catch { }
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
