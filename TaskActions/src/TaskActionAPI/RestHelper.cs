/*
 * Wraps RestSharp so callers can send GET, PUT, POST and PATCH requests built from a header
 * dictionary plus optional query filters, parameters, files or body. Every wrapper hands its
 * request to one of the two ExecuteRequest methods. These sort each response into success, a
 * thrown retryable or rate-limit exception, or a failure: a false result with a message for the
 * bool overload, an ApplicationException for the generic one. The two Egnyte checks inspect 403
 * responses so that per-second throttling is handled like a 429, while an exhausted daily quota
 * throws RESTTooManyDailyCallsException. The only shared value is the RequestTimeout constant.
 */
using log4net;
using log4net.Repository.Hierarchy;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace TaskActionAPI
{
    /// <summary>
    /// Holds only static members and no mutable state. The url-only GET overloads build a fresh
    /// client per call, while the other overloads resolve url against the caller's client.
    /// </summary>
    internal class RestHelper
    {
        //Note: Use this to set the request timeout for all Web Requests passed to the Rest Client
        public static readonly int RequestTimeout = 1800000;  // 30 minute RequestTimeout

        /// <summary>
        /// Returns false for any status other than 403. If the error-code header reports the
        /// developer rate limit, it throws. Otherwise it returns true only when that header exists
        /// and the body mentions qps in any letter case.
        /// </summary>
        public static bool CheckMaxDailyUsageForEgnyte(IRestResponse response)
        {
            if (response.StatusCode != HttpStatusCode.Forbidden)
            {
                return false;
            }                

            try
            {
                // Header names are lowercased before comparing, so the match does not depend on
                // how the server capitalises them.
                var xErrorHeader = response.Headers.FirstOrDefault(x => x.Name.ToLower() == "x-mashery-error-code");
                if (xErrorHeader != null && xErrorHeader.Value.ToString() == "ERR_403_DEVELOPER_OVER_RATE")
                {
                    string quota;
                    string resetTime;
                    // If either quota header is missing, FirstOrDefault yields null and reading
                    // Value throws; the catch then raises the same exception without the quota and
                    // reset details.
                    try
                    {
                        quota = response.Headers.FirstOrDefault(x => x.Name.ToLower() == "x-accesstoken-quota-allotted").Value.ToString();
                        resetTime = response.Headers.FirstOrDefault(x => x.Name.ToLower() == "x-quota-reset").Value.ToString();
                    }
                    catch
                    {
                        throw new RESTTooManyDailyCallsException($"Daily quota was exceeded for Egnyte token!");
                    }

                    throw new RESTTooManyDailyCallsException($"Daily quota of {quota} was exceeded for Egnyte token! Reset occurs on : {resetTime}");
                }
            }
            catch (RESTTooManyDailyCallsException)
            {
                throw;
            }
            catch
            {
            }

            return response.Headers.Any(x => x.Name.ToLower() == "x-mashery-error-code" && response.Content.ToLower().Contains("qps"));
        }

        /// <summary>
        /// Treats a 403 as per-second throttling when the error-code header carries the QPS code.
        /// Failing that, it returns true when any header name contains egnyte and the body mentions
        /// qps. ExecuteRequest handles a true result exactly like a 429.
        /// </summary>
        public static bool RetryEgnyte(IRestResponse response)
        {
            if (response.StatusCode != HttpStatusCode.Forbidden)
            {
                return false;
            }

            try
            {
                var xErrorHeader = response.Headers.FirstOrDefault(x => x.Name.ToLower() == "x-mashery-error-code");
                if (xErrorHeader != null && xErrorHeader.Value.ToString() == "ERR_403_DEVELOPER_OVER_QPS")
                {
                    return true;
                }
            }
            catch
            {
            }

            return response.Headers.Any(x => x.Name.ToLower().Contains("egnyte") && response.Content.ToLower().Contains("qps"));
        }


        public static bool GetWebRequest(string url, IDictionary<string, string> headers, out string responseContent, string returnHeaderValue = null)
        {
            Uri uri = new Uri(url);

            RestClient restClient = new RestClient(uri.GetLeftPart(UriPartial.Authority));
            RestRequest restRequest = new RestRequest(uri.PathAndQuery, Method.GET);
            // Both the overall and the read/write timeout use the shared 30-minute value in
            // milliseconds.
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Same as the overload above, but each filter entry is also added to the request as a
        /// query parameter.
        /// </summary>
        public static bool GetWebRequest(string url, IDictionary<string, string> headers, IDictionary<string, string> filters, out string responseContent, string returnHeaderValue = null)
        {
            Uri uri = new Uri(url);
            
            RestClient restClient = new RestClient(uri.GetLeftPart(UriPartial.Authority));
            RestRequest restRequest = new RestRequest(uri.PathAndQuery, Method.GET);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }
            foreach (KeyValuePair<string, string> filter in filters)
            {
                restRequest.AddQueryParameter(filter.Key, filter.Value);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }



        /// <summary>
        /// Uses the caller's client, so url is resolved against that client's base address.
        /// </summary>
        public static bool GetWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, string returnHeaderValue = null)
        {
            RestRequest restRequest = new RestRequest(url, Method.GET);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Typed GET that returns deserialized data through the generic ExecuteRequest, which
        /// throws on every outcome other than success.
        /// </summary>
        public static T GetWebRequest<T>(RestClient restClient, string url, IDictionary<string, string> headers)
        {
            RestRequest restRequest = new RestRequest(url, Method.GET);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;
            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }

            return ExecuteRequest<T>(restClient, restRequest);
        }

        public static bool PutWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, List<Parameter> parameters = null, string returnHeaderValue = null, int? timeout = null)
        {
            RestRequest restRequest = new RestRequest(url, Method.PUT);
            restRequest.ReadWriteTimeout = RequestTimeout;
            // A supplied timeout replaces only the overall timeout; ReadWriteTimeout stays at
            // RequestTimeout.
            restRequest.Timeout = timeout != null ? (int)timeout : RequestTimeout;

            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }

            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    restRequest.AddParameter(parameter);
                }
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        public static bool PostWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, string bodyContent, List<Parameter> parameters = null, string returnHeaderValue = null, int? timeout = null)
        {
            RestRequest restRequest = new RestRequest(url, Method.POST);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = timeout != null ? (int)timeout : RequestTimeout;

            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }

            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    restRequest.AddParameter(parameter);
                }
            }
            // A null body is skipped, so the same method also sends body-less POSTs that carry
            // only parameters.
            if (bodyContent != null)
            {
                restRequest.AddJsonBody(bodyContent);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }



        /// <summary>
        /// Posts files and parameters together; each file is attached under its own file name as
        /// the field name and read from its full path.
        /// </summary>
        public static bool PostWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, List<Parameter> parameters = null, List<FileInfo> files = null, string returnHeaderValue = null, int? timeout = null)
        {
            RestRequest restRequest = new RestRequest(url, Method.POST);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = timeout != null ? (int)timeout : RequestTimeout;

            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }

            if (files != null)
            {
                foreach (FileInfo file in files)
                {
                    restRequest.AddFile(file.Name, file.FullName);
                }
            }

            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    restRequest.AddParameter(parameter);
                }
            }
            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// PATCH always uses RequestTimeout and may combine files, parameters and a body added with
        /// AddBody.
        /// </summary>
        public static bool PatchWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, out string responseContent, List<Parameter> parameters = null, string bodyContent = null, List<FileInfo> files = null, string returnHeaderValue = null)
        {
            RestRequest restRequest = new RestRequest(url, Method.PATCH);
            restRequest.ReadWriteTimeout = RequestTimeout;
            restRequest.Timeout = RequestTimeout;

            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }

            if (files != null)
            {
                foreach (FileInfo file in files)
                {
                    restRequest.AddFile(file.Name, file.FullName);
                }
            }

            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    restRequest.AddParameter(parameter);
                }
            }
            if (bodyContent != null)
            {
                restRequest.AddBody(bodyContent);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Adds the filters as query parameters on the caller's client. It sets no timeouts, so the
        /// request keeps the client's own settings.
        /// </summary>
        public static bool GetWebRequest(RestClient restClient, string url, IDictionary<string, string> headers, Dictionary<string, string> filters, out string responseContent, string returnHeaderValue = null)
        {
            RestRequest restRequest = new RestRequest(url, Method.GET);
            foreach (var key in headers.Keys)
            {
                restRequest.AddHeader(key, headers[key]);
            }
            foreach (KeyValuePair<string, string> filter in filters)
            {
                restRequest.AddQueryParameter(filter.Key, filter.Value);
            }

            return ExecuteRequest(restClient, restRequest, returnHeaderValue, out responseContent);
        }

        /// <summary>
        /// Checks the response in a fixed order: success codes, throttling, gateway errors,
        /// transport exceptions, the Egnyte daily quota, then plain failure. The order matters
        /// because a QPS 403 must be turned into a rate-limit exception before the daily-quota
        /// check sees it. On success it returns true with either the body or one header's value;
        /// other failures return false with a diagnostic message.
        /// </summary>
        public static bool ExecuteRequest(RestClient restClient, RestRequest restRequest, string returnHeaderValue, out string responseContent)
        {
            IRestResponse restResponse = restClient.Execute(restRequest);

            if (restResponse.StatusCode == HttpStatusCode.OK || restResponse.StatusCode == HttpStatusCode.Created || restResponse.StatusCode == HttpStatusCode.Accepted)
            {
                // With no header name requested, the response body is the result.
                if (string.IsNullOrEmpty(returnHeaderValue))
                {
                    responseContent = restResponse.Content;
                    return true;
                }

                // Header names match ignoring case, and the first match wins.
                foreach (Parameter parameter in restResponse.Headers)
                {
                    if (parameter.Name.Equals(returnHeaderValue, StringComparison.OrdinalIgnoreCase))
                    {
                        responseContent = parameter.Value.ToString();
                        return true;
                    }
                }

                // The status was successful but the requested header is absent, so it is reported
                // as a failure in the same message format as other failures.
                responseContent = "Unable to execute the request: " + restRequest.Resource + " (" + restResponse.StatusCode.ToString() + "): " + restResponse.ErrorMessage + " " + restResponse.Content;
                return false;
            }

            // For example, a 429 with Retry-After: 30 sets DelaySeconds to 30. A value that is not
            // an integer, such as an HTTP date, fails TryParse and leaves DelaySeconds at its
            // default.
            if (restResponse.StatusCode == (HttpStatusCode)429 || RetryEgnyte(restResponse)) //RateLimitException
            {
                RateLimitException exception = new RateLimitException(restResponse.ErrorMessage + " " + restResponse.Content);
                Parameter parameter = restResponse.Headers.FirstOrDefault(h => h.Name.ToUpper() == "RETRY-AFTER");
                int seconds;
                if (parameter != null && Int32.TryParse(parameter.Value.ToString(), out seconds))
                    exception.DelaySeconds = seconds;

                throw exception;
            }

            // 502, 504 and 503 become a RetryableRESTException whose Code holds the status,
            // letting callers tell these gateway failures apart.
            if (restResponse.StatusCode == HttpStatusCode.BadGateway || restResponse.StatusCode == HttpStatusCode.GatewayTimeout || restResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                throw new RetryableRESTException($"Unexpected Response: {restResponse.StatusCode}: {restResponse.StatusDescription}: {restResponse.ErrorMessage}: {restResponse.Content}") { Code = restResponse.StatusCode };
            }

            // Reached only when no status branch matched. The transport error is wrapped as
            // retryable with the original exception kept as its inner exception.
            if (restResponse.ErrorException != null)
            {
                throw new RetryableRESTException($"Unexpected connection issue: {restResponse.ErrorException.GetType().Name}: {restResponse.ErrorException.Message}", restResponse.ErrorException);
            }

            // Throws when the Egnyte daily quota is exhausted; otherwise control continues to the
            // failure message below.
            CheckMaxDailyUsageForEgnyte(restResponse);

            responseContent = "Unable to execute the request: " + restRequest.Resource + " (" + restResponse.StatusCode.ToString() + "): " + restResponse.ErrorMessage + " " + restResponse.Content;
            return false;
        }

        /// <summary>
        /// Generic counterpart with the same order of checks. Success returns the deserialized
        /// Data, and any remaining failure throws ApplicationException instead of returning false.
        /// </summary>
        public static T ExecuteRequest<T>(RestClient restClient, RestRequest restRequest)
        {
            IRestResponse<T> restResponse = restClient.Execute<T>(restRequest);

            if (restResponse.StatusCode == HttpStatusCode.OK || restResponse.StatusCode == HttpStatusCode.Created || restResponse.StatusCode == HttpStatusCode.Accepted)
            {
                return restResponse.Data;
            }

            if (restResponse.StatusCode == (HttpStatusCode)429 || RetryEgnyte(restResponse)) //RateLimitException
            {
                RateLimitException exception = new RateLimitException(restResponse.ErrorMessage + " " + restResponse.Content);
                Parameter parameter = restResponse.Headers.FirstOrDefault(h => h.Name.ToUpper() == "RETRY-AFTER");
                int seconds;
                if (parameter != null && Int32.TryParse(parameter.Value.ToString(), out seconds))
                    exception.DelaySeconds = seconds;

                throw exception;
            }

            if (restResponse.StatusCode == HttpStatusCode.BadGateway || restResponse.StatusCode == HttpStatusCode.GatewayTimeout || restResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                throw new RetryableRESTException($"Unexpected Response: {restResponse.StatusCode}: {restResponse.StatusDescription}: {restResponse.ErrorMessage}: {restResponse.Content}") { Code = restResponse.StatusCode };
            }

            if (restResponse.ErrorException != null)
            {
                throw new RetryableRESTException($"Unexpected connection issue: {restResponse.ErrorException.GetType().Name}: {restResponse.ErrorException.Message}", restResponse.ErrorException);
            }

            CheckMaxDailyUsageForEgnyte(restResponse);

            // The body is capped at 1000 characters in the message; for example, a 5000-character
            // error page keeps only its first 1000.
            string varContent = restResponse.Content;
            if (varContent.Length > 1000)
            {
                varContent = varContent.Substring(0, 1000);
            }
            throw new ApplicationException("Unexpected error calling REST API: " + restResponse.StatusCode.ToString() + ": " + varContent);
        }
    }
}
