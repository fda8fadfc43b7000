/*
 * Serves the CentralServerWebServices Web API pipeline in-process. A background thread takes each
 * request from an HttpListener on a free loopback port and copies it into an HttpRequestMessage.
 * It passes that message through an HttpServer built by WebApiConfig.Register and writes the
 * status, content type and body back. Tests give Address to the tool's -s option and dispose the
 * host to end the loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Web.Http;
using CentralServerWebServices;
using CentralServerWebServices.Filters;

namespace DalrafenAdmin.Tests
{
    /// <summary>
    /// 009's Web API as its WebApiConfig sets it up (routes, controllers, filters), served on
    /// 127.0.0.1 under /CentralServerWebServices/ through an HttpListener. The licence filter is
    /// left out: the tests start from behind the licence check.
    /// </summary>
    internal sealed class WebApiHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Runs requests through the Web API pipeline in memory; the listener is the only network
        /// side.
        /// </summary>
        private readonly HttpMessageInvoker _server;

        /// <summary>host:port, as the tool's -s option takes it.</summary>
        public string Address { get; }

        public WebApiHost()
        {
            // The route collection's virtual path root makes routes match only under
            // /CentralServerWebServices.
            var config = new HttpConfiguration(new HttpRouteCollection("/CentralServerWebServices"));
            WebApiConfig.Register(config);
            // Single throws unless WebApiConfig registered exactly one LicenseFilterAttribute, so
            // construction fails if that changes.
            config.Filters.Remove(config.Filters.Select(f => f.Instance).OfType<LicenseFilterAttribute>().Single());
            _server = new HttpMessageInvoker(new HttpServer(config));

            // Port 0 gives a free loopback port, released at once so the listener can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            // Host and port only, with no scheme or path.
            Address = "127.0.0.1:" + port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            // Requests are handled one at a time; each is answered before the next GetContext.
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Once Dispose closes the listener, GetContext throws one of the caught
                    // exceptions and the thread returns.
                    context = _listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }

                // The full listener URL keeps the /CentralServerWebServices prefix, so the routes
                // match.
                var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                // A body is always attached, empty when the request has none, so content headers
                // have a place to go.
                request.Content = new ByteArrayContent(body.ToArray());
                // Content-Length is skipped because ByteArrayContent works out its own length from
                // the copied bytes.
                foreach (string name in context.Request.Headers.AllKeys.Where(h => !h.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)))
                {
                    // Headers that request headers refuse, such as Content-Type, are content
                    // headers and are added to the content instead.
                    if (!request.Headers.TryAddWithoutValidation(name, context.Request.Headers.GetValues(name)))
                    {
                        request.Content.Headers.TryAddWithoutValidation(name, context.Request.Headers.GetValues(name));
                    }
                }

                // Waiting on Result blocks this thread until the pipeline answers.
                using (var response = _server.SendAsync(request, CancellationToken.None).Result)
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    // A response without content is written with an empty body.
                    byte[] content = response.Content == null ? new byte[0] : response.Content.ReadAsByteArrayAsync().Result;
                    if (response.Content?.Headers.ContentType != null)
                    {
                        context.Response.ContentType = response.Content.Headers.ContentType.ToString();
                    }
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                }
            }
        }

        public void Dispose()
        {
            // Closing the listener first makes the blocked GetContext throw, which ends Serve; the
            // pipeline is disposed after.
            _listener.Close();
            _server.Dispose();
        }
    }
}
