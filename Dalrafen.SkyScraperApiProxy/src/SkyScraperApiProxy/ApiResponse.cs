/*
 * Turns REST responses and their bodies into readable text for logging. The ResponseFormatter
 * methods build a multi-line message from the URI, the status and, for most variants, the filtered
 * body. Each one also runs the body through GetStructuredErrorFromResponse, which reads one of two
 * JSON error layouts into an ApiErrorResponse. That object's ToString joins its parts, and each
 * ApiError renders itself. Every formatter catches its own exceptions and returns a fallback
 * string, so callers always get text back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.SkyScraperMonitor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Holds either a single root-level developer message with an optional code and info link, or a
    /// list of per-item errors. In practice the parser fills only one of the two shapes per
    /// response.
    /// </summary>
    public class ApiErrorResponse
    {
        public List<ApiError> Errors { get; set; } = new List<ApiError>();
        public string DeveloperMessage { get; set; }
        public string ErrorCode { get; set; }
        public string MoreInfo { get; set; }

        /// <summary>
        /// ErrorCode and MoreInfo alone do not count as errors: a body with only "errorCode" never
        /// reaches this object, and without DeveloperMessage ToString ignores them.
        /// </summary>
        public bool HasErrors { get { return !String.IsNullOrEmpty(DeveloperMessage) || Errors.Any(); } }

        /// <summary>
        /// Returns "" when HasErrors is false. Otherwise it joins the parts with "; ". For example,
        /// DeveloperMessage "Bad request" with ErrorCode "E1" gives "Bad request; Error Code: E1".
        /// </summary>
        public override string ToString()
        {
            if (!HasErrors)
                return "";

            var result = new List<string>();
            if (!String.IsNullOrEmpty(DeveloperMessage))
            {
                result.Add(DeveloperMessage);
                // The code and info link are emitted only alongside a developer message.
                if (!String.IsNullOrEmpty(ErrorCode)) result.Add("Error Code: " + ErrorCode);
                if (!String.IsNullOrEmpty(MoreInfo)) result.Add("More info: " + MoreInfo);
            }

            if (Errors.Any())
            {
                // Each ApiError renders itself, so an error whose fields are all empty adds an
                // empty segment between separators.
                result.AddRange(Errors.Select(e => e.ToString()));
            }

            return string.Join("; ", result);
        }
    }
 
    /// <summary>
    /// One entry of the "errors" array. Each field holds the JSON value's string form, and any
    /// field can stay null when the key was absent.
    /// </summary>
    public class ApiError
    {
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Status { get; set; }
 
        /// <summary>
        /// Title takes priority over Status. An error with Status "404" and Detail "Not found" but
        /// no Title gives "Not found (404)". With none of the three set, the result is "".
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Title))
            {
                var cleanedError = Title;
                // When IsCrypticMessage reports true for the title, Detail replaces it, but only
                // if Detail is present; otherwise the title is kept.
                if (cleanedError.IsCrypticMessage() && !String.IsNullOrEmpty(Detail))
                    cleanedError = Detail;

                return cleanedError;
            }
            else if (!String.IsNullOrEmpty(Status))
            {
                // Without a Detail, the status alone produces "Unknown error status code = (404)".
                if (!String.IsNullOrEmpty(Detail))
                    return Detail + " (" + Status + ")";
                else
                    return "Unknown error status code = (" + Status + ")";
            }

            return "";
        }
    }

    /// <summary>
    /// Stateless helpers. The IRestResponse overloads just forward response.Content to the string
    /// overloads.
    /// </summary>
    public static class ResponseFormatter
    {
        public static string GetJSONErrorFromResponse(IRestResponse response)
        {
            return GetJSONErrorFromResponse(response.Content);
        }

        public static string GetJSONErrorFromResponse(string responseContent)
        {
            return GetStructuredErrorFromResponse(responseContent).ToString();
        }

        public static ApiErrorResponse GetStructuredErrorFromResponse(IRestResponse response)
        {
            return GetStructuredErrorFromResponse(response.Content);
        }

        /// <summary>
        /// Never throws: a parse failure becomes an ApiErrorResponse whose DeveloperMessage is
        /// "&lt;Unknown error&gt;". Callers can therefore format any body, including HTML or plain
        /// text.
        /// </summary>
        public static ApiErrorResponse GetStructuredErrorFromResponse(string responseContent)
        {
            ApiErrorResponse result = new ApiErrorResponse();

            try
            {
                JObject JO = JsonConvert.DeserializeObject<JObject>(responseContent);

                // When deserialisation yields null, the empty result is returned, and its ToString
                // gives "".
                if (JO == null)
                    return result;

                // Error format 1 has developerMessage as a single string at the root
                if (JO["developerMessage"] != null)
                {
                    // Format 1 wins. Once developerMessage is present the method returns here, and
                    // any "errors" array in the same body is ignored.
                    result.DeveloperMessage = JO["developerMessage"].ToString();
                    if (JO["errorCode"] != null) { result.ErrorCode = JO["errorCode"].ToString(); }
                    if (JO["moreInfo"] != null) { result.MoreInfo = JO["moreInfo"].ToString(); }
                    return result;
                }

                // Error format 2 has errors, each with multiple properties
                var errors = (JArray)JO["errors"];
                // A missing "errors" key leaves the list empty. A non-array value there fails the
                // cast and lands in the catch below.
                if (errors != null)
                {
                    foreach (var error in errors)
                    {
                        var apiError = new ApiError();
                        if (error["detail"] != null) apiError.Detail = error["detail"].ToString();
                        if (error["status"] != null) apiError.Status = error["status"].ToString();
                        if (error["title"] != null) apiError.Title = error["title"].ToString();
                        result.Errors.Add(apiError);
                    }
                }
            }
            catch
            {
                // Any exception during parsing, such as content that is not a JSON object, sets
                // this marker. HasErrors then becomes true, so the formatters append "Error
                // Message: <Unknown error>" for such bodies.
                result.DeveloperMessage = "<Unknown error>";
            }
            return result;
        }

        /// <summary>
        /// Builds a message with the caller's text, URI and status but no body. It appends parsed
        /// JSON errors, RestSharp's ErrorMessage and the full ErrorException.ToString() (including
        /// its stack trace) when each is present.
        /// </summary>
        public static string FormatResponseMinimum(string msg, IRestResponse response)
        {
            try
            {
                var showMsg = $"{msg} {Environment.NewLine}" +
                  $"     Response: {response.ResponseUri} {Environment.NewLine}" +
                  $"     Status: {response.StatusCode} - {response.StatusDescription} {Environment.NewLine}" +
                  $"      ";

                // Runs on the raw, unfiltered content. Both this parsed message and
                // response.ErrorMessage use the label "Error Message", so both lines can appear.
                var errMsg = ResponseFormatter.GetJSONErrorFromResponse(response.Content);
                if (!string.IsNullOrEmpty(errMsg))
                    showMsg += $"{Environment.NewLine}     Error Message: {errMsg}";

                if (!String.IsNullOrEmpty(response.ErrorMessage))
                    showMsg += $"{Environment.NewLine}     Error Message: {response.ErrorMessage}";

                if (response.ErrorException != null)
                    showMsg += $"{Environment.NewLine}     Error Exception: {response.ErrorException.ToString()}";

                return showMsg;
            }
            catch
            {
                // Fallback if building the message throws. It keeps the caller's text and appends
                // the raw, unfiltered content.
                return (String.IsNullOrEmpty(msg) ? "Unknown response" : msg + " - Unknown Response") +
                    Environment.NewLine + $" (Exception occurred while formatting response)" + Environment.NewLine + response.Content;

            }
        }


        /// <summary>
        /// Same as the overload above, except that the posted JSON is placed in the header line
        /// where the other overload leaves trailing spaces.
        /// </summary>
        public static string FormatResponseMinimum(string msg, IRestResponse response, string postJson)
        {
            try
            {
                var showMsg = $"{msg} {Environment.NewLine}" +
                  $"     Response: {response.ResponseUri} {Environment.NewLine}" +
                  $"     Status: {response.StatusCode} - {response.StatusDescription} {Environment.NewLine}" +
                  $"      JSON: {postJson}";

                var errMsg = ResponseFormatter.GetJSONErrorFromResponse(response.Content);
                if (!string.IsNullOrEmpty(errMsg))
                    showMsg += $"{Environment.NewLine}     Error Message: {errMsg}";

                if (!String.IsNullOrEmpty(response.ErrorMessage))
                    showMsg += $"{Environment.NewLine}     Error Message: {response.ErrorMessage}";

                if (response.ErrorException != null)
                    showMsg += $"{Environment.NewLine}     Error Exception: {response.ErrorException.ToString()}";

                return showMsg;
            }
            catch
            {
                return (String.IsNullOrEmpty(msg) ? "Unknown response" : msg + " - Unknown Response") +
                    Environment.NewLine + $" (Exception occurred while formatting response)" + Environment.NewLine + response.Content;

            }
        }


        /// <summary>
        /// Unlike the Minimum variants, includes the body after getFilteredResponseContent trims
        /// it. It reports only ErrorException.Message, not the stack trace.
        /// </summary>
        public static string FormatResponseShort(string msg, IRestResponse response)
        {
            try
            {
                // CAREFUL WITH CONTENT - MIGHT BE VERY LARGE
                var cleanedContent = getFilteredResponseContent(response.ContentType, response.Content);

                // Uses the absolute form of the URI when it has one, and ToString otherwise. A
                // null ResponseUri throws here and falls to the catch.
                var cleanedURI = response.ResponseUri.IsAbsoluteUri ? response.ResponseUri.AbsoluteUri.ToString() : response.ResponseUri.ToString();

                var showMsg = $"{msg} {Environment.NewLine}" +
                    $"     Response: {cleanedURI} {Environment.NewLine}" +
                    $"     Status: {response.StatusDescription}({response.StatusCode}) {Environment.NewLine}" +
                    $"      Content: {cleanedContent}";

                // Parses the full content, not cleanedContent, so JSON errors are found even when
                // the displayed body was shortened or replaced.
                var errMsg = ResponseFormatter.GetJSONErrorFromResponse(response.Content);
                if (!string.IsNullOrEmpty(errMsg))
                    showMsg += $"{Environment.NewLine}     Error Message: {errMsg}";

                if (!String.IsNullOrEmpty(response.ErrorMessage))
                    showMsg += $"{Environment.NewLine}     Error Message: {response.ErrorMessage}";

                // Only the exception message is kept, to keep the output short.
                if (response.ErrorException != null)
                    showMsg += $"{Environment.NewLine}     Error Exception: {response.ErrorException.Message}";

                return showMsg;
            }
            catch
            {
                return (String.IsNullOrEmpty(msg) ? "Unknown response" : msg + " - Unknown Response") +
                    Environment.NewLine + $" (Exception occurred while formatting response)" + Environment.NewLine + response.Content;

            }
        }


        /// <summary>
        /// Generic counterpart of FormatResponseShort for typed responses. It prints the raw
        /// ResponseUri and "code - description" rather than the cleaned URI and "description(code)"
        /// layout.
        /// </summary>
        internal static object FormatResponseShortT<T>(string msg, IRestResponse<T> response)
        {
            try
            {
                // CAREFUL WITH CONTENT - MIGHT BE VERY LARGE
                var cleanedContent = getFilteredResponseContent(response.ContentType, response.Content);

                var showMsg = $"{msg} {Environment.NewLine}" +
                    $"     Response: {response.ResponseUri} {Environment.NewLine}" +
                    $"     Status: {response.StatusCode} - {response.StatusDescription} {Environment.NewLine}" +
                    $"      Content: {cleanedContent}";

                var errMsg = ResponseFormatter.GetJSONErrorFromResponse(response.Content);
                if (!string.IsNullOrEmpty(errMsg))
                    showMsg += $"{Environment.NewLine}     Error Message: {errMsg}";

                if (!String.IsNullOrEmpty(response.ErrorMessage))
                    showMsg += $"{Environment.NewLine}     Error Message: {response.ErrorMessage}";

                if (response.ErrorException != null)
                    showMsg += $"{Environment.NewLine}     Error Exception: {response.ErrorException.Message}";

                return showMsg;
            }
            catch
            {
                return (String.IsNullOrEmpty(msg) ? "Unknown response" : msg + " - Unknown Response") +
                    Environment.NewLine + $" (Exception occurred while formatting response)" + Environment.NewLine + response.Content;

            }
        }

        /// <summary>
        /// Adds the posted JSON right after the filtered content on the same line.
        /// </summary>
        public static string FormatResponseShort(string msg, IRestResponse response, string postJson)
        {
            try
            {
                // CAREFUL WITH CONTENT - MIGHT BE VERY LARGE
                var cleanedContent = getFilteredResponseContent(response.ContentType, response.Content);

                var showMsg = $"{msg} {Environment.NewLine}" +
                    $"     Response: {response.ResponseUri} {Environment.NewLine}" +
                    $"     Status: {response.StatusCode} - {response.StatusDescription} {Environment.NewLine}" +
                    $"      Content: {cleanedContent}" + $"  PostJSON: {postJson}";

                var errMsg = ResponseFormatter.GetJSONErrorFromResponse(response.Content);
                if (!string.IsNullOrEmpty(errMsg))
                    showMsg += $"{Environment.NewLine}     Error Message: {errMsg}";

                if (!String.IsNullOrEmpty(response.ErrorMessage))
                    showMsg += $"{Environment.NewLine}     Error Message: {response.ErrorMessage}";

                if (response.ErrorException != null)
                    showMsg += $"{Environment.NewLine}     Error Exception: {response.ErrorException.Message}";

                return showMsg;
            }
            catch
            {
                return (String.IsNullOrEmpty(msg) ? "Unknown response" : msg + " - Unknown Response") +
                    Environment.NewLine + $" (Exception occurred while formatting response)" + Environment.NewLine + response.Content;

            }
        }

        /// <summary>
        /// The checks run in a fixed order: null type, then HTML, then null content, then length.
        /// An HTML content type therefore yields "HTML IN RESPONSE" even when the content is null.
        /// </summary>
        public static string getFilteredResponseContent(string contentType, string content)
        {
            if (contentType == null)
                return "Null CONTENT Type";

            // Filter out HTML
            if (contentType.Contains("html"))
                return "HTML IN RESPONSE";

            // A null body with a non-HTML type gives "".
            if (content == null)
                return "";

            // Filter out messages containing a high number of characters
            if (content.Length > 1000 && !contentType.Contains("json"))  // dont filter json - can be 50K+ lines but needed
            {
                // Applies only to non-JSON bodies over 1000 characters. For example, a
                // 1500-character "text/plain" body yields "text/plain content is too long. Subset:
                // " plus its first 1000 characters. A JSON body of any length is returned whole.
                return contentType + " content is too long. Subset: " + content.Substring(0, 1000);
            }

            return content;
        }
    }
}
