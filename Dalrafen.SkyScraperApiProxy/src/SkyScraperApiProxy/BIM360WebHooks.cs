/*
 * Manages data-management webhooks over a REST API. GetAllDataWebHooks pages through every
 * registered hook and maps each one into a WebHookDetails. The patch, delete and add methods act
 * on a single hook through a URL built from its event name and hook id. Every method calls the
 * token delegate once before sending any request, then sends through one shared HTTPClientRequest
 * whose verbose flag is set at construction. Request bodies come from CreateJSONHelper. Patch and
 * delete report 4xx responses as success, while creation maps the response to Created, Conflict or
 * Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalrafen.SkyScraperMonitor;
using Dalrafen.SkyScraperMonitor.Models;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    public class BIM360WebHooks
    {
        /// <summary>
        /// Invoked once per operation instead of caching a token, so each call uses whatever token
        /// the delegate returns at that moment.
        /// </summary>
        private readonly Func<string> _getAccessToken;
        /// <summary>
        /// One helper serves every request; it logs through a log4net adapter over this class's
        /// logger.
        /// </summary>
        private readonly HTTPClientRequest _reqRespHelper;
        private readonly IList<string> _conflictFound = new List<string>();

        private static readonly ILog _log = LogManager.GetLogger(typeof(BIM360WebHooks));

        /// <summary>
        /// Six version-level event names exposed to callers; the hook URLs in this class put one
        /// name of this form in the events/{event} path segment.
        /// </summary>
        public static readonly List<string> HookEvents = new List<string>()
        {
            "dm.version.added",
            "dm.version.deleted",
            "dm.version.moved",
            "dm.version.copied",
            "dm.version.modified",
            "dm.version.moved.out"
        };

        /// <summary>
        /// enableVerboseLogging only sets the helper's verbose API flag. The helper field is
        /// private, so the flag is fixed for this instance.
        /// </summary>
        public BIM360WebHooks(Func<string> getAccessToken, bool enableVerboseLogging)
        {
            _getAccessToken = getAccessToken;
            _reqRespHelper = new HTTPClientRequest(new Log4NetExt(_log))
            {
                EnableVerboseLoggingOfRequestApis = enableVerboseLogging
            };
        }

        /// <summary>
        /// Returns each hook that names a project, tagged with tokenId. Returns null when an
        /// exception is thrown or a page has no data entries. When a GET fails or a page
        /// deserializes to null, it returns the entries gathered so far.
        /// </summary>
        internal List<WebHookDetails> GetAllDataWebHooks(int tokenId)
        {
            var results = new List<WebHookDetails>();
            try
            {
                var accessToken = _getAccessToken();

                // pageCount stops the loop after 550 pages, so a next link that keeps repeating
                // cannot loop forever.
                var pageCount = 0;
                var nextFilter = "";
                var hasNextPage = true;
                do
                {
                    IRestResponse response = null;
                    // The first request lists all hooks. Later requests append the next-page path
                    // read from the previous page to /webhooks/v1.
                    var  URI = string.IsNullOrEmpty(nextFilter)
                        ? $"/webhooks/v1/systems/data/hooks"    //first page
                        : "/webhooks/v1" + nextFilter;   // 2nd page uri comes from task api

                    if (!_reqRespHelper.SendGETRequest(URI, accessToken, null, ref response))
                    {
                        _log.Warn(ResponseFormatter.FormatResponseShort($"Loading all ACC/BIM 360 webhooks returned error: ", response));
                        // Stops paging but keeps hooks already read from earlier pages.
                        break;
                    }
                    JObject extensionsListPageJObject = JsonConvert.DeserializeObject<JObject>(response.Content);
                    if (extensionsListPageJObject == null)
                        break;
                    // Stores the next link in nextFilter for the following pass; its return value
                    // decides whether the loop runs again.
                    hasNextPage = JSONUtils.getHREFNext(ref nextFilter, extensionsListPageJObject, "next");
                    var data = extensionsListPageJObject["data"] as JArray;
                    // An empty or missing data array on any page returns null, which also discards
                    // hooks collected from earlier pages.
                    if (data == null || !data.Any())
                        return null; 
                    foreach (JObject token in data)
                    {
                        // These keys mirror the ones CreateJSONHelper.CreateWebHookJSON writes:
                        // callbackUrl, scope.folder and hookAttribute.projectId.
                        var URLFull = JSONUtils.LookupJSONValue(token, "callbackUrl");
                        var Status = JSONUtils.LookupJSONValue(token, "status");
                        var ProjectId = JSONUtils.LookupJSONValue(token, "hookAttribute.projectId");
                        var FolderUrn = JSONUtils.LookupJSONValue(token, "scope.folder");
                        var Event = JSONUtils.LookupJSONValue(token, "event");
                        var ThisHookId = JSONUtils.LookupJSONValue(token, "hookId");
                        var extensionFilter = JSONUtils.LookupJSONValue(token, "filter", false);
                        var autoReactivateHook = JSONUtils.LookupJSONValue(token, "autoReactivateHook", false);
                        // Hooks without a project id are left out of the results and only logged
                        // at debug level.
                        if (!string.IsNullOrEmpty(ProjectId))
                        {
                            results.Add(new WebHookDetails()
                            {
                                ProjectId = ProjectId,
                                FolderUrn = FolderUrn,
                                Id = ThisHookId,
                                Event = Event,
                                Status = Status,
                                CallbackUrl = URLFull,
                                Filter = extensionFilter,
                                TokenId = tokenId,
                                AutoReactivateHook = autoReactivateHook
                            });
                        }
                        else
                            _log.Debug($"No project in webhooks json for : {ThisHookId} : {Event} : {URLFull}"); //BIM with get All hooks, some Web Hooks have no project in the creator. Exclude if no Project!
                    }
                    pageCount += 1;
                    // Warns on reaching the cap; the while condition then ends the loop.
                    if (pageCount >= 550) _log.Warn($"Page count is too large, something is wrong with BIM360 Forge API.");
                }
                while (hasNextPage && pageCount < 550);
            }
            catch (Exception ex)
            {
                _log.Error("Exception retrieving ACC/BIM 360 Web Hooks from the api!", ex);
                return null;
            }
            return results;
        }

        /// <summary>
        /// Returns false without any request when CanModify is false, and throws when the folder or
        /// project id is empty. Otherwise it sends status active with autoReactivateHook true. It
        /// returns true on 200 or on any 4xx, and false on other statuses such as 5xx.
        /// </summary>
        public bool PatchDataWebHook(WebHookDetails details, string extensionFilter = null)
        {
            if (!details.CanModify)
                return false;
            var accessToken = _getAccessToken();

            if (string.IsNullOrEmpty(details.FolderUrn) || string.IsNullOrEmpty(details.ProjectId))
                throw new NullReferenceException("No input folders!");

            // A null extensionFilter leaves out the filter key, while an empty one sends the
            // string "null" (see PatchWebHookJSON).
            var requestBody = CreateJSONHelper.PatchWebHookJSON("active", extensionFilter);
            _log.Debug($"Updating data web hook {details.Id}");
            IRestResponse APIResponse = null;
            _reqRespHelper.SendPatchRequest($"/webhooks/v1/systems/data/events/{details.Event}/hooks/{details.Id}", accessToken, requestBody, "application/json", ref APIResponse);
            // The 400–499 range covers the 400 and 404 cases named in the comment. Codes of 500
            // and above fall through to the OK check and give false.
            if (APIResponse.StatusCode >= HttpStatusCode.BadRequest && APIResponse.StatusCode < HttpStatusCode.InternalServerError) //we get 400 error or 404 error if the webhook is already gone, disabled, whatever so ignore in this case
            {
                _log.Warn($"Unable to update webhook {details.Id} for folder {details.FolderUrn} in Project {details.ProjectId}. Reason: {APIResponse.StatusCode} {APIResponse.ErrorMessage}");
                return true;
            }

            return APIResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Sends only autoReactivateHook "false", leaving status untouched. Uses the same
        /// CanModify, input and 4xx rules as PatchDataWebHook.
        /// </summary>
        public bool PatchDataWebHookNoReactivate(WebHookDetails details)
        {
            if (!details.CanModify)
                return false;
            var accessToken = _getAccessToken();

            if (string.IsNullOrEmpty(details.FolderUrn) || string.IsNullOrEmpty(details.ProjectId))
                throw new NullReferenceException("No input folders!");

            var requestBody = CreateJSONHelper.PatchWebHookJSONDeactivate();
            _log.Debug($"Updating data web hook {details.Id} to not reactivate");
            IRestResponse APIResponse = null;
            _reqRespHelper.SendPatchRequest($"/webhooks/v1/systems/data/events/{details.Event}/hooks/{details.Id}", accessToken, requestBody, "application/json", ref APIResponse);
            if (APIResponse.StatusCode >= HttpStatusCode.BadRequest && APIResponse.StatusCode < HttpStatusCode.InternalServerError) //we get 400 error or 404 error if the webhook is already gone, disabled, whatever so ignore in this case
            {
                _log.Warn($"Unable to update webhook {details.Id} for folder {details.FolderUrn} in Project {details.ProjectId}. Reason: {APIResponse.StatusCode} {APIResponse.ErrorMessage}");
                return true;
            }

            // Any other status, including 5xx or a 2xx other than 200, yields false.
            return APIResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Returns false without any request when CanDelete is false, and throws on an empty folder
        /// or project id. It returns true on 204 and on any 4xx, and false otherwise.
        /// </summary>
        public bool DeleteDataWebHook(WebHookDetails details)
        {
            if (!details.CanDelete)
                return false;

            var accessToken = _getAccessToken();

            if (string.IsNullOrEmpty(details.FolderUrn) || string.IsNullOrEmpty(details.ProjectId))
                throw new NullReferenceException("No input folders!");

            IRestResponse APIResponse = null;
            _reqRespHelper.SendDELETERequest($"/webhooks/v1/systems/data/events/{details.Event}/hooks/{details.Id}", accessToken, ref APIResponse);
            // 404 is checked before the general 4xx branch only so it gets its own log message;
            // both branches return true.
            if (APIResponse.StatusCode == HttpStatusCode.NotFound)
            {
                _log.Debug($"Webhook {details.Id} for folder {details.FolderUrn} in Project {details.ProjectId} was not found when trying to delete.  Assuming already deleted.");
                return true;    //so we dont notify the user
            }
            if (APIResponse.StatusCode >= HttpStatusCode.BadRequest && APIResponse.StatusCode < HttpStatusCode.InternalServerError)
            {
                _log.Debug($"Unable to delete webhook {details.Id} for folder {details.FolderUrn} in Project {details.ProjectId}. Reason: {APIResponse.StatusCode} {APIResponse.ErrorMessage}");
                return true;
            }
            // Only 204 counts as success, so a 200 response returns false.
            return APIResponse.StatusCode == HttpStatusCode.NoContent;
        }

        /// <summary>
        /// Registers one hook on the folder with the fixed callback URL, posting to the region
        /// derived from folderUrn. Throws when the folder or project id is empty.
        /// </summary>
        public WebHookDetails.AddedResultType AddFileDataWebHook(string hookEventType, string folderUrn, string projectId, string projectName, string extensionsFilter, int tokenId)
        {
            var accessToken = _getAccessToken();

            if (string.IsNullOrEmpty(folderUrn) || string.IsNullOrEmpty(projectId))
                throw new NullReferenceException("No input folders!");

            var requestBody = CreateJSONHelper.CreateWebHookJSON(folderUrn, projectId, "https://auth.provider.example/Updates/Index", extensionsFilter);
                                                                //note the provider had subscribed to webhooks on behalf of all customers, so if someone sets up web hooks for a project on their work for the first time and we have the provider webhook already setup, this will return conflict.
            IRestResponse APIResponse = null;
            _reqRespHelper.SendPostRequestWithRegion($"/webhooks/v1/systems/data/events/{hookEventType}/hooks", accessToken, requestBody, "application/json", BIM360Utils.getRegionForUrn(folderUrn), ref APIResponse);
            // By operator precedence this reads: 409, or a 500 whose body has the duplicate-scope
            // text, or a 500 whose body has both CONFLICT_ERROR and the callback host. Each case
            // returns Conflict instead of Failure.
            if (APIResponse.StatusCode == HttpStatusCode.Conflict ||
                APIResponse.StatusCode == HttpStatusCode.InternalServerError && (APIResponse.Content.Contains("Failed to save duplicate webhooks scope") ||
                    (APIResponse.Content.Contains("CONFLICT_ERROR") && APIResponse.Content.Contains("https://auth.provider.example"))) //this is the return message for creating a 2nd webhook for the same project and event type
                )
            {//need to return that it did exist already so we know running on another cloud instance and should deactivate ourself.
                _log.Debug($"Webhook for project {projectName} event {hookEventType} is already monitored with another Dalrafen user. Skipping creation.");
                return WebHookDetails.AddedResultType.Conflict;
            }
            // Any other status except 201 is Failure; only 201 yields Created.
            if (APIResponse.StatusCode != HttpStatusCode.Created)
            {
                _log.Error($"Unable to create all webhooks for project {projectId}. StatusCode: {APIResponse.StatusCode} Details: {requestBody}. Will always scan for changes.");
                return WebHookDetails.AddedResultType.Failure;
            }
            return WebHookDetails.AddedResultType.Created;
        }
    }
}
