// Stand-in for Microsoft SQL Server: listens on 127.0.0.1:<port> for TDS clients and keeps each
// database as a SQLite file "<name>.db" in the data folder.
// Usage: SqlServer --port 14330 --data <folder>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Each connection gets its own TdsSession on a background thread over the shared data folder;
    /// only loopback is bound, whereas SQL Server by default listens on all addresses.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 14330;
            string data = "data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
                else { Console.Error.WriteLine("Usage: SqlServer --port <port> --data <folder>"); return 2; }
            }
            data = Path.GetFullPath(data);
            Directory.CreateDirectory(data);
            SQLitePCL.Batteries_V2.Init();
            var master = Path.Combine(data, "master.db");
            if (!File.Exists(master))
                File.WriteAllBytes(master, new byte[0]);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + data);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var thread = new Thread(() =>
                {
                    using (client)
                        new TdsSession(client, data).Run();
                }) { IsBackground = true };
                thread.Start();
            }
        }
    }
}
