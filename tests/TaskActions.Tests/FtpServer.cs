/*
 * Runs python3's pyftpdlib as a child process on a free loopback port, serving a fresh temporary
 * folder with one writable account. The constructor returns only once the port accepts a TCP
 * connection, and Dispose kills the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TaskActions.Tests
{
    /// <summary>
    /// A local FTP server for the FTP action: Debian's python3-pyftpdlib, serving a temporary folder
    /// on 127.0.0.1 with one user who may write.
    /// </summary>
    public class FtpServer : IDisposable
    {
        private readonly Process _process;

        public FtpServer()
        {
            // Files uploaded by tests appear under this folder.
            Root = Plugins.TempFolder();
            // Port 0 asks the OS for a free port, which is released again for the FTP server to
            // take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // -w grants the user write access and -d sets the served root.
            _process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p {Port} -w -d \"{Root}\" -u {User} -P {Password}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Output is read asynchronously and dropped so the redirected pipes never fill and
            // block the server.
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            // Up to 100 attempts, 100 ms apart, so roughly ten seconds before giving up.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    // If the process has already exited, waiting longer cannot help, so the
                    // failure is reported at once.
                    if (_process.HasExited)
                        throw new InvalidOperationException("The FTP server did not start (is python3-pyftpdlib installed?)");
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The FTP server did not answer on port " + Port);
        }

        public string Root { get; }
        public int Port { get; }
        public string User => "dalrafen";
        public string Password => "ftp-secret";

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }
}
