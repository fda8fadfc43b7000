/*
 * Launches SqlServer.dll under dotnet as a child process on a given port and data folder. It waits
 * until the port accepts a TCP connection, and Stop later kills the process and releases it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SpacePlanning.Tests
{
    /// <summary>
    /// Runs stubs/SqlServer (built beside this project, on the SDK's own runtime) on a port of 127.0.0.1.
    /// </summary>
    internal static class SqlServerStandIn
    {
        internal static Process Start(int port, string dataFolder)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds stubs/SqlServer. Trimming the
            // trailing separator makes GetDirectoryName return the parent rather than the same
            // path. Reaching the root gives null, which ends the loop.
            while (root != null && !Directory.Exists(Path.Combine(root, "stubs", "SqlServer")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            if (root == null) throw new InvalidOperationException("stubs/SqlServer not found above " + AppDomain.CurrentDomain.BaseDirectory);
            var server = Path.Combine(root, "stubs", "SqlServer", "bin", "Debug", "SqlServer.dll");

            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --port {port} --data \"{dataFolder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Standard output is read and discarded so the redirected pipe keeps draining; error
            // lines are copied to the test's stderr.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Polls every 200 ms for up to 30 seconds, and gives up early once the process has
            // exited.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return process;
                }
                catch (SocketException)
                {
                    if (process.HasExited || DateTime.UtcNow > until)
                        throw new InvalidOperationException("The SQL Server stand-in did not start on port " + port);
                    Thread.Sleep(200);
                }
            }
        }

        internal static void Stop(Process process)
        {
            if (!process.HasExited) process.Kill();
            // Waits up to five seconds for the kill to take effect before disposing the handle.
            process.WaitForExit(5000);
            process.Dispose();
        }
    }
}
