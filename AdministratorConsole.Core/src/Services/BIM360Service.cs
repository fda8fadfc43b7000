using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using AdministratorConsole.Core.Services.Models;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>A custom attribute (metadata field) defined on a BIM360 Docs folder.</summary>
    public class BIM360CustomMetadata
    {
        public int id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public List<string> arrayValues { get; set; }
    }
}

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Calls to the BIM360 Docs API with a user's access token (base address: appSetting
    /// "AutodeskApiUrl", else Autodesk's).
    /// </summary>
    public class BIM360Service
    {
        private readonly string _authToken;

        public BIM360Service(string authToken)
        {
            _authToken = authToken;
        }

        /// <summary>
        /// The custom attribute definitions of a folder of a BIM360 project; FileNotFoundException
        /// when the project or folder is not found with this token.
        /// </summary>
        public List<BIM360CustomMetadata> GetCustomMetadata(string bim360ProjectId, string folderId)
        {
            var baseUrl = ConfigurationManager.AppSettings["AutodeskApiUrl"] ?? "https://developer.api.autodesk.com";
            // A "b." prefix is removed (case-sensitive), so "b.1234" is sent as "1234". Other ids
            // pass through unchanged.
            var projectId = bim360ProjectId.StartsWith("b.") ? bim360ProjectId.Substring(2) : bim360ProjectId;
            // One client is reused for every page of the same call.
            var client = new RestClient(baseUrl);
            var result = new List<BIM360CustomMetadata>();
            // Pages are requested 200 at a time, and the offset advances by the number of results
            // actually returned.
            var offset = 0;
            while (true)
            {
                var request = new RestRequest("bim360/docs/v1/projects/{projectId}/folders/{folderId}/custom-attribute-definitions", Method.GET);
                request.AddUrlSegment("projectId", projectId);
                // A null folder id becomes an empty path segment rather than throwing.
                request.AddUrlSegment("folderId", folderId ?? "");
                request.AddQueryParameter("limit", "200");
                request.AddQueryParameter("offset", offset.ToString());
                request.AddHeader("Authorization", "Bearer " + _authToken);
                var response = client.Execute(request);
                // Not found and forbidden both raise FileNotFoundException, so callers cannot tell
                // a missing folder from a refused token.
                if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new FileNotFoundException("No custom attributes for folder " + folderId + " of project " + bim360ProjectId + ": " + response.StatusCode);
                }
                if (!response.IsSuccessful)
                {
                    // Every other failure throws WebException with the status and body. This
                    // includes transport errors that have no HTTP status.
                    throw new WebException("BIM360 custom attributes of " + bim360ProjectId + ": " + (int)response.StatusCode + " " + response.Content, response.ErrorException);
                }
                var page = JObject.Parse(response.Content);
                var results = page["results"]?.ToObject<List<BIM360CustomMetadata>>() ?? new List<BIM360CustomMetadata>();
                result.AddRange(results);
                // When the response has no totalResults, the count so far is used, so the loop
                // ends after that page.
                var total = page["pagination"]?["totalResults"]?.ToObject<int?>() ?? result.Count;
                offset += results.Count;
                // An empty page stops the loop even if the total promises more, so a short server
                // count cannot loop forever.
                if (results.Count == 0 || offset >= total)
                {
                    return result;
                }
            }
        }
    }
}
