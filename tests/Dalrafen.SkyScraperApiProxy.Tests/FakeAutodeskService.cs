/*
 * Serves HTTP on a free loopback port from a background thread, records each request in arrival
 * order, and builds each answer with a function the running test supplies. Tests reach one shared
 * instance through Instance and call Reset with their answer function. They then point a BIM360Api
 * (through NewApi) or an HTTPClientRequest at Url, and inspect Requests afterwards. The serve loop
 * passes every request to Answer, turning a null result into a 404 and a thrown exception into a
 * 500. TokenSource gives the API one fixed token and a refresh result the test can set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dalrafen.OAuth;
using Xunit;

// The library keeps static state (its scan switch), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalrafen.SkyScraperApiProxy.Tests
{
    /// <summary>
    /// Answers on 127.0.0.1 as the Autodesk service would, from the answers a test sets, and
    /// records each request.
    /// </summary>
    internal class FakeAutodeskService
    {
        /// <summary>
        /// One recorded request; Query is stored already unescaped, so tests can match text such as
        /// "parts=3" directly.
        /// </summary>
        internal class Request
        {
            public string Method;
            public string Path;
            public string Query;
            public string Authorization;
            public byte[] Body;
            /// <summary>
            /// Decodes the raw body bytes as UTF-8 on each read.
            /// </summary>
            public string BodyText => Encoding.UTF8.GetString(Body);
        }

        internal class Reply
        {
            /// <summary>
            /// By default a reply is a 200 with an empty body and no extra headers, which is all
            /// the part uploads need.
            /// </summary>
            public int Status = 200;
            public string Body = "";
            public Dictionary<string, string> Headers = new Dictionary<string, string>();

            public static Reply Json(string body) => new Reply { Body = body };
        }

        /// <summary>
        /// One instance for the whole run: its listener and thread start the first time Instance is
        /// touched and are never stopped, so each test resets it rather than making a new one.
        /// </summary>
        public static readonly FakeAutodeskService Instance = new FakeAutodeskService();

        private readonly HttpListener _listener = new HttpListener();
        public string Url { get; }
        /// <summary>
        /// Filled on the serve thread and read on the test thread, hence a concurrent queue.
        /// </summary>
        public ConcurrentQueue<Request> Requests { get; } = new ConcurrentQueue<Request>();

        /// <summary>
        /// The answer to each request; 404 when it gives null.
        /// </summary>
        public Func<Request, Reply> Answer { get; set; } = r => null;

        private FakeAutodeskService()
        {
            // Port 0 lets the OS pick a free loopback port; the probe is released so HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            // A background thread, so the blocked GetContext call does not keep the test process
            // alive.
            new Thread(serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Clears the previous test's requests before installing the new answer, so Requests holds
        /// only what the new test caused.
        /// </summary>
        public void Reset(Func<Request, Reply> answer)
        {
            while (Requests.TryDequeue(out _)) { }
            Answer = answer;
        }

        private void serve()
        {
            // GetContext blocks until a request arrives; requests are handled one at a time in
            // arrival order.
            while (_listener.IsListening)
            {
                var context = _listener.GetContext();
                var body = new MemoryStream();
                // The whole body is read before the answer runs, so an answer can inspect its
                // bytes.
                context.Request.InputStream.CopyTo(body);
                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Query = Uri.UnescapeDataString(context.Request.Url.Query),
                    Authorization = context.Request.Headers["Authorization"],
                    Body = body.ToArray()
                };
                // Enqueued before Answer runs, so the request is recorded even when the answer
                // throws or returns null.
                Requests.Enqueue(request);
                Reply reply;
                // A null answer gives a 404 with an errors body. An exception inside the answer
                // becomes a 500 carrying its message, so a broken test answer shows up as a server
                // error instead of ending the serve thread.
                try { reply = Answer(request) ?? new Reply { Status = 404, Body = "{\"errors\":[{\"title\":\"Not found\"}]}" }; }
                catch (Exception ex) { reply = new Reply { Status = 500, Body = ex.Message }; }
                context.Response.StatusCode = reply.Status;
                // Every reply, 404 and 500 included, is labelled as JSON:API.
                context.Response.ContentType = "application/vnd.api+json";
                foreach (var h in reply.Headers)
                    context.Response.Headers[h.Key] = h.Value;
                var bytes = Encoding.UTF8.GetBytes(reply.Body);
                // The length is set before writing the body; Close then ends the response.
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// A BIM360Api as the task engine builds it, sending to this service.
        /// </summary>
        public BIM360Api NewApi(ITokenDataAccess tokens = null)
        {
            // With no token source given, a TokenSource whose token expires an hour from now is
            // used, so the token has not yet expired. BaseUrl then sends every call to this
            // service.
            var api = new BIM360Api(tokens ?? new TokenSource(DateTime.UtcNow.AddHours(1)));
            api.HTTPClientRequest.BaseUrl = Url;
            return api;
        }
    }

    /// <summary>
    /// The token source 018 implements, holding one token.
    /// </summary>
    internal class TokenSource : ITokenDataAccess
    {
        private readonly Token _token;
        /// <summary>
        /// RefreshAuthToken returns this as is; it stays null unless a test sets it.
        /// </summary>
        public ITokenResult RefreshResult { get; set; }

        public TokenSource(DateTime expires, string accessToken = "test-access-token")
        {
            // The refresh token and expiry are fixed at construction; a test passes a past expiry
            // to reach the refresh path.
            _token = new Token { AccessToken = accessToken, RefreshToken = "refresh", ExpireDate = expires };
        }

        public bool GenerateTokenThroughWeb => false;
        public string PrintableInfo => "test token";
        public bool IsPrimary => true;
        /// <summary>
        /// One try, with no wait between tries.
        /// </summary>
        public int NumberOfRetries => 1;
        public int WaitTimeInSeconds => 0;
        public int TokenIdentifier => 7;
        /// <summary>
        /// Saving always succeeds and echoes the given token back; nothing is stored, so
        /// GetAuthToken keeps returning the original token.
        /// </summary>
        public ITokenResult SaveAuthToken(IToken t) => new TokenResult { Success = true, Token = t };
        public ITokenResult GetAuthToken() => new TokenResult { Success = true, Token = _token, FailureType = TokenResult.eFailureType.TokenFailureNone };
        public ITokenResult RefreshAuthToken(IToken currentToken) => RefreshResult;
    }
}
