/*
 * Wraps RestSharp to send GET, PUT, POST and PATCH requests and turn each response into either a
 * result or a typed exception. Every request builder copies the caller's headers and any query
 * filters, parameters, files or body onto a RestRequest, sets timeouts, and hands it to one of the
 * two ExecuteRequest methods. Those methods sort responses by status: success yields the body, a
 * chosen header value or deserialized data; rate limiting raises RateLimitException; gateway and
 * connection failures raise RetryableRESTException; other failures either return false with a
 * message or throw. The two Egnyte checks read 403 responses to tell a per-second limit, treated
 * as retryable, from a daily quota, which is thrown as RESTTooManyDailyCallsException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using RestSharp;

namespace TaskActionAPI
{
    /// <summary>
    /// Holds no instance state: every member is static, and the only shared value is
    /// RequestTimeout.
    /// </summary>
    class RestHelper
    {
        /// <summary>
        /// Milliseconds, the unit RestSharp timeouts use, so 1,800,000 ms is 30 minutes. Applied to
        /// both Timeout and ReadWriteTimeout unless a caller passes its own timeout to the PUT or
        /// POST methods, which replaces Timeout only.
        /// </summary>
        public static readonly int RequestTimeout = 1800000; //30 minutes
        /// <summary>
        /// Looks for Mashery Daily Quota exceeded 403 error.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool CheckMaxDailyUsageForEgnyte(IRestResponse response)
        {
            // Only a 403 can carry the quota error, so any other status returns false before any
            // header is read.
            if (response.StatusCode != HttpStatusCode.Forbidden)
            {
                return false;
            }

            try
            {
                // Header names are lowered before comparing, so the name match ignores case, while
                // the error code value must match exactly.
                var test = response.Headers.FirstOrDefault(x => (x.Name.ToLower() == "x-mashery-error-code"));
                if (test != null && test.Value.ToString() == "ERR_403_DEVELOPER_OVER_RATE")
                {
                    try
                    {
                        // If either quota header is absent, FirstOrDefault yields null and reading
                        // Value throws; the bare catch below then raises the same exception type
                        // with a shorter message, so a missing header never hides the quota error.
                        var quota = response.Headers.FirstOrDefault(x => (x.Name.ToLower() == "x-accesstoken-quota-allotted")).Value.ToString();
                        var quotaResetTime = response.Headers.FirstOrDefault(x => (x.Name.ToLower() == "x-quota-reset")).Value.ToString();
                        throw new RESTTooManyDailyCallsException("Daily quota of " + quota + " was exceeded for Egnyte token! Reset occurs on : " + quotaResetTime);

                    }
                    catch (RESTTooManyDailyCallsException)
                    {
                        // Rethrown so the detailed message built just above is not replaced by the
                        // generic one in the next catch.
                        throw;
                    }
                    catch
                    {
                        throw new RESTTooManyDailyCallsException("Daily quota was exceeded for Egnyte token!");
                    }

                }
            }
            catch (RESTTooManyDailyCallsException)
            {
                // The outer catch-all must not swallow the quota exception, so this catch comes
                // first and lets it through.
                throw;
            }
            catch { } //in case none of this applies we don't care - we'll just let the orginal exception go through.

            // Reached when the 403 is not the daily-rate code: true only when a Mashery error
            // header is present and the body mentions qps in any case.
            return response.Headers.Any(x => (x.Name.ToLower() == "x-mashery-error-code" && response.Content.ToLower().Contains("qps")));
        }

        /// <summary>
        /// Considered temporary and will attempt retry if you exceed too many calls per second for Egnyte.  Other Egnyte calls per day are not to be retried.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool RetryEgnyte(IRestResponse response)
        {
            // A per-second limit is recognized only on 403; a 429 is handled by the callers before
            // this method is consulted.
            if (response.StatusCode != HttpStatusCode.Forbidden)
            {
                return false;
            }

            try
            {
                var header = response.Headers.FirstOrDefault(x => (x.Name.ToLower() == "x-mashery-error-code"));
                // Exact match on the per-second code; the daily-rate code checked in
                // CheckMaxDailyUsageForEgnyte does not match here, so it is not retried.
                if (header != null && header.Value.ToString() == "ERR_403_DEVELOPER_OVER_QPS")
                {
                    return true; //this is about too many calls per second - go ahead and retry.
                }
            }
            catch { } //in case none of this applies we don't care - we'll just let the orginal exception go through.

            // Fallback when the error header is missing or carries another code: any header whose
            // name contains egnyte, together with a body mentioning qps, still counts as a
            // per-second limit.
            return response.Headers.Any(x => (x.Name.ToLower().Contains("egnyte") && response.Content.ToLower().Contains("qps")));
        }

        /// <summary>
        /// Returns response content
        /// </summary>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="responseContent"></param>
        /// <param name="returnHeaderValue"></param>
        /// <returns></returns>
        public static bool GetWebRequest(string url, IDictionary<string, string> headers, out string responseContent, string returnHeaderValue = null)
        {
            var uri = new Uri(url);
            var restClient = new RestClient(uri.Scheme + "://" + uri.Host);
            var restRequest = new RestRequest(uri.AbsolutePath, Method.GET);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            // Headers are copied as given; an empty dictionary adds none, and a null one throws
            // when Keys is read.
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            // The out value is the body, the requested header's value, or an error message,
            // depending on which branch of ExecuteRequest runs.
            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Same as the overload above, with each filter added as a query parameter on top of the
        /// headers.
        /// </summary>
        public static bool GetWebRequest(string url, IDictionary<string, string> headers, IDictionary<string, string> filters, out string responseContent, string returnHeaderValue = null)
        {
            var uri = new Uri(url);
            var restClient = new RestClient(uri.Scheme + "://" + uri.Host);
            var restRequest = new RestRequest(uri.AbsolutePath, Method.GET);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            // Filters are the way to send a query string here, since any query in url is left out
            // when the resource is taken from AbsolutePath.
            foreach (var filter in filters)
            {
                restRequest.AddQueryParameter(filter.Key, filter.Value);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Returns response content
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="returnHeaderValue">No difference for unsuccessful requests, you will get exception for unsuccessful requests.</param>
        /// <param name="responseContent"></param>
        /// <returns></returns>
        public static bool GetWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, string returnHeaderValue = null)
        {
            // The url is passed as the request resource and resolved against the caller's client,
            // so one client can serve many calls.
            var restRequest = new RestRequest(url, Method.GET);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Returns the object requested, must be typed
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static T GetWebRequest<T>(RestClient restClient, string url, IDictionary<string, string> headers)
        {
            var restRequest = new RestRequest(url, Method.GET);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }
            // Unlike the bool overloads, failures never come back as a flag: the generic
            // ExecuteRequest either returns deserialized data or throws.
            return ExecuteRequest<T>(restClient, restRequest);
        }

        /// <summary>
        /// Returns response content
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="parameters"></param>
        /// <param name="returnHeaderValue">Header value you need to return if success call.  Default is Response.Content.</param>
        /// <param name="responseContent"></param>
        /// <param name="timeout">timeout if you need something different than the default request timeout</param>
        /// <returns></returns>
        public static bool PutWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, List<Parameter> parameters = null, string returnHeaderValue = null, int? timeout = null)
        {
            var restRequest = new RestRequest(url, Method.PUT);
            restRequest.ReadWriteTimeout = RequestTimeout;
            // A caller's timeout replaces only Timeout; ReadWriteTimeout stays at RequestTimeout.
            if (timeout != null)
                restRequest.Timeout = timeout.Value;
            else
                restRequest.Timeout = RequestTimeout;
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    // Each Parameter is added as the caller built it, so its own type decides
                    // where RestSharp places it in the request.
                    restRequest.AddParameter(parameter);
                }
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }        

        /// <summary>
        /// Returns response content
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="bodyContent"></param>
        /// <param name="parameters"></param>
        /// <param name="responseContent"></param>
        /// <param name="returnHeaderValue">Header value you need to return if success call.  Default is Response.Content.</param>
        /// <param name="timeout">timeout if you need something different than the default request timeout</param>
        /// <returns></returns>
        public static bool PostWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, string bodyContent, List<Parameter> parameters = null, string returnHeaderValue = null, int? timeout = null)
        {
            var restRequest = new RestRequest(url, Method.POST);
            restRequest.ReadWriteTimeout = RequestTimeout;
            if (timeout != null)
                restRequest.Timeout = timeout.Value;
            else
                restRequest.Timeout = RequestTimeout;
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    restRequest.AddParameter(parameter);
                }
            }

            // A null body adds nothing, leaving a request made only of headers and parameters.
            if (bodyContent != null)
            {
                restRequest.AddJsonBody(bodyContent);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Returns response content
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="responseContent"></param>
        /// <param name="parameters"></param>
        /// <param name="files"></param>
        /// <param name="returnHeaderValue">Header value you need to return if success call.  Default is Response.Content.</param>
        /// <param name="timeout">timeout if you need something different than the default request timeout</param>
        /// <returns></returns>
        public static bool PostWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, List<Parameter> parameters = null, List<FileInfo> files = null, string returnHeaderValue = null, int? timeout = null)
        {
            var restRequest = new RestRequest(url, Method.POST);
            restRequest.ReadWriteTimeout = RequestTimeout;
            if (timeout != null)
                restRequest.Timeout = timeout.Value;
            else
                restRequest.Timeout = RequestTimeout;
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            if (files != null)
            {
                foreach (var file in files)
                {
                    // Each file is attached under its file name as the parameter name and read
                    // from its full path.
                    restRequest.AddFile(file.Name, file.FullName);
                }
            }

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    restRequest.AddParameter(parameter);
                }
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Returns response content
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="parameters"></param>
        /// <param name="files"></param>
        /// <param name="bodyContent"></param>
        /// <param name="responseContent"></param>
        /// <param name="returnHeaderValue">Header value you need to return if success call.  Default is Response.Content.</param>
        /// <returns></returns>
        public static bool PatchWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, List<Parameter> parameters = null, string bodyContent = null, List<FileInfo> files = null, string returnHeaderValue = null)
        {
            // This method takes no timeout argument, so both timeouts stay at RequestTimeout.
            var restRequest = new RestRequest(url, Method.PATCH);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            if (files != null)
            {
                foreach (var file in files)
                {
                    restRequest.AddFile(file.Name, file.FullName);
                }
            }

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    restRequest.AddParameter(parameter);
                }
            }

            if (bodyContent != null)
            {
                // The body is added with AddBody, not the AddJsonBody used by the POST overload
                // that takes bodyContent.
                restRequest.AddBody(bodyContent);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Returns response content
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="filters"></param>
        /// <param name="responseContent"></param>
        /// <param name="returnHeaderValue"></param>
        /// <returns></returns>
        public static bool GetWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, Dictionary<string, string> filters, out string responseContent, string returnHeaderValue = null)
        {
            // No timeout is assigned on this request, so the client's and request's own RestSharp
            // settings apply rather than RequestTimeout.
            var restRequest = new RestRequest(url, Method.GET);
            foreach (var headerKey in headers.Keys)
            {
                restRequest.AddHeader(headerKey, headers[headerKey]);
            }

            foreach (var filter in filters)
            {
                restRequest.AddQueryParameter(filter.Key, filter.Value);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Shared status handling for every bool-returning method: true with the body or a header
        /// value on success, false with a message for failures it does not throw on, and an
        /// exception for rate limits, gateway errors, connection errors and the Egnyte daily quota.
        /// The branches are tested in order, so a 429 or gateway status is reported even when
        /// RestSharp also recorded an error.
        /// </summary>
        public static bool ExecuteRequest(RestClient restClient, RestRequest restRequest, string returnHeaderValue, out string responseContent)
        {
            var response = restClient.Execute(restRequest);
            // Only 200, 201 and 202 count as success; any other status, such as 204, falls through
            // to the final else and returns false.
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.Accepted)
            {
                if (string.IsNullOrEmpty(returnHeaderValue))
                {
                    responseContent = response.Content;
                    return true;
                }
                else
                {
                    foreach (var header in response.Headers)
                    {
                        // Header names compare case-insensitively and the first match wins.
                        if (header.Name.Equals(returnHeaderValue, StringComparison.OrdinalIgnoreCase))
                        {
                            responseContent = header.Value.ToString();
                            return true;
                        }
                    }
                }
                
                // A success status without the requested header still returns false, so a 201
                // lacking that header comes back as a failure message naming the status.
                responseContent = "Unable to execute the request: " + restRequest.Resource + " (" + response.StatusCode + "): " + response.ErrorMessage + " " + response.Content;
                return false;
            }
            else if (response.StatusCode == (HttpStatusCode)429 || RetryEgnyte(response)) //429 is TOO MANY REQUESTS
            {
                // Retry-After is read only in whole seconds: a value of 120 sets DelaySeconds to
                // 120, while a date value fails TryParse and leaves DelaySeconds unset.
                // RetryEgnyte adds Egnyte's 403 per-second limit to this branch.
                var exception = new RateLimitException(response.ErrorMessage + " " + response.Content);
                var retryAfter = response.Headers.FirstOrDefault(h => h.Name.ToUpper() == "RETRY-AFTER");
                int seconds;
                if (retryAfter != null && int.TryParse(retryAfter.Value.ToString(), out seconds))
                {
                    exception.DelaySeconds = seconds;
                }
                throw exception;
            }
            else if (response.StatusCode == HttpStatusCode.BadGateway || response.StatusCode == HttpStatusCode.GatewayTimeout || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                // 502, 503 and 504 are thrown with their status in Code so callers can decide on a
                // retry.
                throw new RetryableRESTException($"Unexpected Response: {response.StatusCode}: {response.StatusDescription}: {response.ErrorMessage}: {response.Content}") { Code = response.StatusCode };
            }
            else if (response.ErrorException != null)
            {
                // Reached when no status branch matched but RestSharp recorded an exception; its
                // type name goes into the message and the exception itself is kept as the inner
                // exception.
                throw new RetryableRESTException("Unexpected connection issue: " + response.ErrorException.GetType().Name + ": " + response.ErrorException.Message, response.ErrorException);
            }
            else
            {
                // Throws RESTTooManyDailyCallsException for a 403 daily-quota response; for
                // anything else execution continues to the false return below.
                CheckMaxDailyUsageForEgnyte(response);
                responseContent = "Unable to execute the request: " + restRequest.Resource + " (" + response.StatusCode + "): " + response.ErrorMessage + " " + response.Content;
                return false;
            }
        }

        /// <summary>
        /// Returns the data associated with new T class type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="restClient"></param>
        /// <param name="restRequest"></param>
        /// <returns></returns>
        public static T ExecuteRequest<T>(RestClient restClient, RestRequest restRequest)
        {
            // Execute<T> deserializes the body into T, and on a success status Data is returned as
            // is.
            var response = restClient.Execute<T>(restRequest);
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.Accepted)
            {
                return response.Data;
            }
            else if (response.StatusCode == (HttpStatusCode)429 || RetryEgnyte(response)) //429 is TOO MANY REQUESTS
            {
                // Same rate-limit handling as the bool version, including the whole-seconds
                // Retry-After parse.
                var exception = new RateLimitException(response.ErrorMessage + " " + response.Content);
                var retryAfter = response.Headers.FirstOrDefault(h => h.Name.ToUpper() == "RETRY-AFTER");
                int seconds;
                if (retryAfter != null && int.TryParse(retryAfter.Value.ToString(), out seconds))
                {
                    exception.DelaySeconds = seconds;
                }

                throw exception;
            }
            else if (response.StatusCode == HttpStatusCode.BadGateway || response.StatusCode == HttpStatusCode.GatewayTimeout || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                // Same retryable gateway handling as the bool version, with the status kept in
                // Code.
                throw new RetryableRESTException($"Unexpected Response: {response.StatusCode}: {response.StatusDescription}: {response.ErrorMessage}: {response.Content}") { Code = response.StatusCode };
            }
            else if (response.ErrorException != null)
            {
                throw new RetryableRESTException("Unexpected connection issue: " + response.ErrorException.GetType().Name + ": " + response.ErrorException.Message, response.ErrorException);
            }
            else
            {
                // A daily-quota 403 throws here before the generic error below is built.
                CheckMaxDailyUsageForEgnyte(response);
                var error = response.Content;
                // The body is capped at 1000 characters for the message, so a 5000-character error
                // page keeps only its first 1000.
                if (error.Length > 1000)
                {
                    error = error.Substring(0, 1000);
                }
                // Any remaining failure throws, since this method has no flag to report it
                // through.
                throw new ApplicationException("Unexpected error calling REST API: " + response.StatusCode + ": " + error);
            }
        }
    }


}
