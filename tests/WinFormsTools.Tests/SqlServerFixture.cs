using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace WinFormsTools.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer, built on first use) on a free port of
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
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "SqlServer")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var project = Path.Combine(root, "stubs", "SqlServer");
            var dll = Path.Combine(project, "bin", "Debug", "SqlServer.dll");
            if (!File.Exists(dll))
                run("dotnet", "build \"" + project + "\"");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            DataFolder = Path.Combine(Path.GetTempPath(), "winformstools-sql-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            _process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --data \"" + DataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            Server = "127.0.0.1," + port;

            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return; }
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new InvalidOperationException("The SQL Server stand-in did not start on port " + port);
        }

        public string ConnectionString(string database)
        {
            return "Data Source=" + Server + ";Initial Catalog=" + database + ";User ID=sa;Password=sa;";
        }

        public void Dispose()
        {
            try { if (!_process.HasExited) _process.Kill(); } catch { }
            try { Directory.Delete(DataFolder, true); } catch { }
        }

        private static void run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
                p.WaitForExit();
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
