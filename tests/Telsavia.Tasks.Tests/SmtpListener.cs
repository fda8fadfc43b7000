/*
 * Runs a minimal SMTP exchange on a background task that the constructor starts, answering each
 * command and collecting every line the client sends; Received waits for that exchange to finish
 * and returns the text.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Telsavia.Tasks.Tests
{
    /// <summary>
    /// An SMTP listener on 127.0.0.1 that takes one connection and keeps what the client sent:
    /// its commands and the message text.
    /// </summary>
    public sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system assign a free port, which Port reads once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly System.Threading.Tasks.Task<string> _received;

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public SmtpListener()
        {
            _listener.Start();
            _received = System.Threading.Tasks.Task.Run(() => receive());
        }

        public string Received(TimeSpan wait)
        {
            // Gives null when the exchange has not ended within the wait, for instance because the
            // client never sent QUIT or closed the connection.
            return _received.Wait(wait) ? _received.Result : null;
        }

        private string receive()
        {
            using (var client = _listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                var text = new StringBuilder();
                writer.WriteLine("220 localhost");
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    text.AppendLine(line);
                    // Commands are matched case-insensitively, so quit or data also count.
                    var command = line.ToUpperInvariant();
                    if (command == "DATA")
                    {
                        writer.WriteLine("354 end with .");
                        // Message lines are kept until a line holding only a dot, which is not
                        // recorded; the 250 after this block then acknowledges the message.
                        for (line = reader.ReadLine(); line != null && line != "."; line = reader.ReadLine())
                            text.AppendLine(line);
                    }
                    if (command == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    // Every other command, unknown ones included, gets 250.
                    writer.WriteLine("250 ok");
                }
                return text.ToString();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
