/*
 * Wraps RestSharp so that every call of the library is built, sent, counted, logged and retried
 * the same way. Each Send method builds a request in createRequest, adds its parameters or body,
 * and passes a send delegate to execute. execute owns the retry loop and returns the last response
 * it got. The bool-returning methods hand that response back through a ref parameter, so callers
 * can format its error. Settings such as the cache header, pagination limit, verbose logging and
 * RetryAllRequests are per-instance state read on every request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using log4net;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Sends the REST calls of the library with the bearer token of the caller. Relative resources
    /// go to BaseUrl, absolute ones (next links, signed urls) as they are. A 429 answer is retried
    /// after its Retry-After (or the back-off delay); with RetryAllRequests set, server and
    /// transport failures are retried too.
    /// </summary>
    public class HTTPClientRequest
    {
        private readonly ILog _log;
        private bool _noCache = true;
        private bool _addPaginationLimit = true;

        static HTTPClientRequest()
        {
            // Runs once per process before the first instance is used, and raises the connection
            // limit for all ServicePoint connections, not just this class's.
            ServicePointManager.DefaultConnectionLimit = HTTPClientRequestConsts.DEFAULT_CONNECTION_LIMIT;
        }

        public HTTPClientRequest(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Where relative resources are sent; the Autodesk service unless a setting points it elsewhere.
        /// </summary>
        public string BaseUrl { get; set; } = HTTPClientRequestConsts.AutodeskClientURL;

        /// <summary>
        /// Defaults to Tasks when no caller sets it.
        /// </summary>
        internal BIM360Api.ConnectionType ConnectionType { get; set; } = BIM360Api.ConnectionType.Tasks;

        /// <summary>
        /// Optional; when null, requests are not counted.
        /// </summary>
        public RequestCounter Requests { get; set; }

        /// <summary>
        /// When true, each attempt is logged at Info before sending and again with its status.
        /// </summary>
        public bool EnableVerboseLoggingOfRequestApis { get; set; }

        public bool RetryAllRequests { get; set; }

        /// <summary>
        /// One back-off per instance; its MaxRetries caps the sends per call and its delays space
        /// out non-429 retries.
        /// </summary>
        private readonly ExponentialBackoff _backoff = ExponentialBackoff.GetDefaultExponentalBackoff();

        /// <summary>
        /// Only affects requests that carry an access token, as createRequest adds no service
        /// headers otherwise.
        /// </summary>
        public void SetNoCacheOption(bool noCache) => _noCache = noCache;

        public bool GetNoCacheOption() => _noCache;

        public void AddPaginationLimitQueryToRequests(bool add) => _addPaginationLimit = add;

        public bool SendGETRequest(string resource, string accessToken, Dictionary<string, string> parameters, ref IRestResponse response)
        {
            var request = createRequest(resource, Method.GET, accessToken, out var client);
            if (parameters != null)
                foreach (var p in parameters)
                    request.AddQueryParameter(p.Key, p.Value);
            // The page limit applies to the data management (data/project) listings only.
            if (_addPaginationLimit && (resource.Contains("/data/v1/") || resource.Contains("/project/v1/")) && !resource.Contains("page[limit]") &&
                (parameters == null || !parameters.ContainsKey("page[limit]")))
                request.AddQueryParameter("page[limit]", HTTPClientRequestConsts.PageLimitForPagination.ToString());
            // The response is stored even when unsuccessful, so a false return still leaves the
            // caller a status and content to report.
            response = execute(client, request, (c, r) => c.Execute(r));
            return response.IsSuccessful;
        }

        /// <summary>
        /// The typed variants return the whole response instead of a bool and add no query
        /// parameters or page limit.
        /// </summary>
        public RestResponse<T> SendGETRequest<T>(string resource, string accessToken) where T : new()
        {
            var request = createRequest(resource, Method.GET, accessToken, out var client);
            return (RestResponse<T>)execute(client, request, (c, r) => c.Execute<T>(r));
        }

        public bool SendPostRequest(string resource, string accessToken, string body, string contentType, ref IRestResponse response)
        {
            // A null region means no x-ads-region header is added.
            return SendPostRequestWithRegion(resource, accessToken, body, contentType, null, ref response);
        }

        public RestResponse<T> SendPostRequest<T>(string resource, string accessToken, string body, string contentType) where T : new()
        {
            var request = createRequest(resource, Method.POST, accessToken, out var client);
            request.AddParameter(contentType, body, ParameterType.RequestBody);
            return (RestResponse<T>)execute(client, request, (c, r) => c.Execute<T>(r));
        }

        /// <summary>
        /// A post sent to the data centre of the region (x-ads-region header), e.g. for webhooks.
        /// </summary>
        public bool SendPostRequestWithRegion(string resource, string accessToken, string body, string contentType, string region, ref IRestResponse response)
        {
            var request = createRequest(resource, Method.POST, accessToken, out var client);
            if (!string.IsNullOrEmpty(region))
                request.AddHeader("x-ads-region", region);
            request.AddParameter(contentType, body, ParameterType.RequestBody);
            response = execute(client, request, (c, r) => c.Execute(r));
            return response.IsSuccessful;
        }

        public bool SendPatchRequest(string resource, string accessToken, string body, string contentType, ref IRestResponse response)
        {
            var request = createRequest(resource, Method.PATCH, accessToken, out var client);
            request.AddParameter(contentType, body, ParameterType.RequestBody);
            response = execute(client, request, (c, r) => c.Execute(r));
            return response.IsSuccessful;
        }

        public bool SendDELETERequest(string resource, string accessToken, ref IRestResponse response)
        {
            var request = createRequest(resource, Method.DELETE, accessToken, out var client);
            response = execute(client, request, (c, r) => c.Execute(r));
            return response.IsSuccessful;
        }

        /// <summary>
        /// PUTs the bytes to a signed storage url (no bearer token: the url carries its own
        /// signature) and hands back the ETag of the stored part.
        /// </summary>
        public bool SendPUTRequestUploadSignedUrl(string url, byte[] data, ref string eTag, ref IRestResponse response)
        {
            // A null token makes createRequest skip the Authorization and Cache-Control headers.
            var request = createRequest(url, Method.PUT, null, out var client);
            request.AddParameter("application/octet-stream", data, ParameterType.RequestBody);
            response = execute(client, request, (c, r) => c.Execute(r));
            // The surrounding quotes are trimmed, so a header value of "\"abc\"" gives abc, the
            // form completeUpload sends. A missing header gives "".
            eTag = response.Headers.FirstOrDefault(h => string.Equals(h.Name, "ETag", StringComparison.OrdinalIgnoreCase))?.Value?.ToString().Trim('"') ?? "";
            return response.IsSuccessful;
        }

        public bool SendPUTRequestUploadSignedUrl(string url, Stream data, ref string eTag, ref IRestResponse response)
        {
            using (var ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end into memory; the caller's
                // stream is not disposed here.
                data.CopyTo(ms);
                return SendPUTRequestUploadSignedUrl(url, ms.ToArray(), ref eTag, ref response);
            }
        }

        private RestRequest createRequest(string resource, Method method, string accessToken, out RestClient client)
        {
            // Absolute urls (next links, signed urls) keep their host; relative ones go to BaseUrl.
            if (Uri.TryCreate(resource, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                client = new RestClient(uri.GetLeftPart(UriPartial.Authority));
                resource = uri.PathAndQuery;
            }
            else
            {
                client = new RestClient(BaseUrl);
                // "oss/v2/x" becomes "/oss/v2/x" so it joins BaseUrl with exactly one slash.
                if (!resource.StartsWith("/"))
                    resource = "/" + resource;
            }
            var request = new RestRequest(resource, method);
            // Signed urls carry their own signature and get no headers of the service.
            if (string.IsNullOrEmpty(accessToken))
                return request;
            request.AddHeader("Authorization", "Bearer " + accessToken);
            if (_noCache)
                request.AddHeader("Cache-Control", "no-cache");
            return request;
        }

        /// <summary>
        /// Runs the request, waiting and retrying on 429 (and, with RetryAllRequests, on a
        /// transport error or a 5xx) until the back-off allows no more attempts.
        /// </summary>
        private IRestResponse execute(RestClient client, RestRequest request, Func<RestClient, RestRequest, IRestResponse> send)
        {
            IRestResponse response = null;
            for (int attempt = 0; ; attempt++)
            {
                // Only the first attempt uses defaultTimeout; every retry uses secondTryTimeout.
                request.Timeout = attempt == 0 ? HTTPClientRequestConsts.defaultTimeout : HTTPClientRequestConsts.secondTryTimeout;
                if (EnableVerboseLoggingOfRequestApis)
                    _log?.Info($"{request.Method} {client.BaseUrl}{request.Resource}");
                response = send(client, request);
                // Every attempt is counted, retries included, so one call can add several entries.
                Requests?.Add(request.Method.ToString(), request.Resource, (int)response.StatusCode);
                if (EnableVerboseLoggingOfRequestApis)
                    _log?.Info($"{request.Method} {request.Resource} returned {(int)response.StatusCode} {response.StatusDescription}");

                int status = (int)response.StatusCode;
                bool retry = status == HTTPClientRequestConsts.HTTPStatusCode429 ||
                             (RetryAllRequests && (response.ResponseStatus != ResponseStatus.Completed || status >= 500));
                // attempt + 1 counts the sends made so far: with MaxRetries 3, attempts 0, 1 and 2
                // send, and the third response is returned whatever it is.
                if (!retry || attempt + 1 >= _backoff.MaxRetries)
                    return response;

                // A 429 uses the server's Retry-After; other retryable failures use the back-off
                // delay for this attempt.
                TimeSpan wait = status == HTTPClientRequestConsts.HTTPStatusCode429 ? getRetryAfter(response, attempt) : _backoff.GetDelay(attempt);
                _log?.Warn($"{request.Method} {request.Resource} returned {status}; retry {attempt + 1} in {wait.TotalSeconds} seconds.");
                // Blocks the calling thread for the whole wait.
                Thread.Sleep(wait);
            }
        }

        private TimeSpan getRetryAfter(IRestResponse response, int attempt)
        {
            var header = response.Headers.FirstOrDefault(h => string.Equals(h.Name, "Retry-After", StringComparison.OrdinalIgnoreCase));
            if (header != null && int.TryParse(header.Value?.ToString(), out int seconds) && seconds >= 0)
                return TimeSpan.FromSeconds(seconds);
            // Used when the header is missing, negative or not a whole number of seconds, such as
            // an HTTP-date. Attempt 2 waits 4 times defaultRetryInSeconds.
            return TimeSpan.FromSeconds(HTTPClientRequestConsts.defaultRetryInSeconds * Math.Pow(2, attempt));
        }
    }
}
