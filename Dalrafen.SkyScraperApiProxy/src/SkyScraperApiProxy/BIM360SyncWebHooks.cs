using Dalrafen.SkyScraperMonitor;
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace Dalrafen.SkyScraperApiProxy
{
    public class BIM360SyncWebHooks
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly HTTPClientRequest _reqRespHelper;

        /// <summary>
        /// IDs of the projects whose top folders were successfully added.
        /// </summary>
        private readonly List<string> _synchFolderSuccesses = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="enableVerboseLogging">Whether request and response details are logged.</param>
        public BIM360SyncWebHooks(bool enableVerboseLogging)
        {
            _reqRespHelper = new HTTPClientRequest(new Log4NetExt(_log))
                {
                    EnableVerboseLoggingOfRequestApis = enableVerboseLogging
                };
        }

        /// <summary>
        /// Call the BIM 360 / ACC API to add top folders to a central web hook that syncs / imports models to the respective 
        /// projects dataset.  Folders that failed to be added to the sync web hook are logged.
        /// </summary>
        /// <param name="projectsToWatch">List of projects that are not synchronized with an existing Web Hook and need to be.</param>
        /// <param name="rootDictionary">Dalrafen Project to top folders to link the sync to. These active ones were not synced before.</param>
        internal void AddSyncWebHooks(IList<SkyScraperApiProject> projectsToWatch, IDictionary<string, List<string>> rootDictionary)
        {
            var folders = "";

            // A null dictionary stops before anything is logged about the projects; a null
            // projectsToWatch is not checked and throws on Count below.
            if (rootDictionary == null)
            {
                _log.Info("[ADD SYNC WEBHOOKS] No TopFolders or inputted folders to add web hooks.");
                return;
            }
            
            _log.Info($"[ADD SYNC WEBHOOKS] Adding Sync webhooks for {projectsToWatch.Count} projects : {string.Join(",", projectsToWatch.Select(x => x.Name))}");
            var readyProjects = new Dictionary<string, SkyScraperApiProject>();
            var pendingProjectIds = new List<string>();
            var folderCount = 0;


            foreach (var proj in projectsToWatch)
            {
                // Non-Docs projects and projects already handled by this instance add nothing to
                // the batch.
                if (proj.IsBIM360Docs() && !_synchFolderSuccesses.Contains(proj.Id) && !pendingProjectIds.Contains(proj.Id))
                {
                    List<string> topFolders;
                    if (rootDictionary.TryGetValue(proj.Id, out topFolders) && topFolders != null && topFolders.Count > 0)
                    {
                        _log.Debug(string.Format("[ADD SYNC WEBHOOKS]  {0}. Watching the {1} Dalrafen Project working or top folders", proj.Name, topFolders.Count));

                        foreach (var folderUrn in topFolders)
                        {
                            // Note the ACC / BIM 360 Docs API requires the URN string form to have the double quotes around the string while URN lists are NOT seperated by commas.
                            // https://help.autodesk.com/view/BIM360/ENU/?guid=BIM360D_API_developer_reference_api_model_and_file_sync_webhooks
                            if (string.IsNullOrEmpty(folders))
                            {
                                // Each URN is quoted so the joined string can be wrapped in
                                // brackets as a JSON array; a URN holding a quote or backslash is
                                // not escaped.
                                folders = string.Format("\"{0}\"", folderUrn);
                            }
                            else
                            {
                                folders += string.Format(",\"{0}\"", folderUrn);
                            }

                            // Only the first project seen for a folder URN is kept, so a folder
                            // shared by two projects is reported under the first one; the URN is
                            // still sent once per occurrence in the batch.
                            if (!readyProjects.ContainsKey(folderUrn))
                            {
                                readyProjects.Add(folderUrn, proj);
                            }

                            folderCount++;
                        }
                        
                        // The project is recorded as done only once the batch request returns
                        // folder results, so a later call still skips it if some of its folders are
                        // rejected; this list is only ever added to for the life of the instance.
                        pendingProjectIds.Add(proj.Id);
                    }
                    else
                    {
                        _log.Warn("Unable to add sync to central web hooks!  No top folders exposed to this user for project : " + proj.Name);
                        continue;
                    }
                }
            }

            if (string.IsNullOrEmpty(folders))
            {
                _log.Info("No sync web hooks are needed at this time.");
                return;
            }

            _log.Info($"[ADD SYNC WEBHOOKS] Creating Model Sync Webhooks with {folderCount} folders.");
            // False covers both a failed request and a batch where only some folders succeeded, so
            // the per-folder log below is what tells them apart.
            var createAllWebHooks = createWebHooks(folders, out var folderSyncResponse);

            if (createAllWebHooks || (folderSyncResponse != null && folderSyncResponse.Count > 0))
            {
                _synchFolderSuccesses.AddRange(pendingProjectIds);
            }

            // Never true, since createWebHooks always sets the out value to a list before
            // returning; an empty list just means nothing is logged per folder below.
            if (folderSyncResponse == null)
            {
                _log.Error("No folder response returned from adding folder sync webhook request!");
                return;
            }

            if (createAllWebHooks)
            {
                _log.Info($"[ADD SYNC WEBHOOKS] All Sync webhooks for {projectsToWatch.Count} projects succeeded. ");
            }
            else
            {
                _log.Info("[ADD SYNC WEBHOOKS] Sync webhook update status: ");
            }

            // Parse the response that is returned and log an error which folders did not have the sync web hook added.
            foreach (var folder in folderSyncResponse)
            {
                if ( 
                    (folder.Status != (int)HttpStatusCode.OK && folder.Status != (int)HttpStatusCode.Created
                        )
                    )
                {
                    // status 409 means that the webhook ADD is already created with the following BIM 360 Docs folder
                    if (folder.Status == (int)HttpStatusCode.Conflict)
                    {
                        // The indexer throws if the service returns a folder ID that differs from
                        // the URN sent, for example in case or form; the same lookup is used in
                        // every branch below.
                        _log.Debug(" => [ADD SYNC WEBHOOKS] Webhook already added to " + readyProjects[folder.FolderId].Name + " : folder ID " + folder.FolderId +  ".");

                        _log.Debug(" => [ADD SYNC WEBHOOKS] Conflicting webhook found mapping to project " + readyProjects[folder.FolderId].Name + " : folder ID " + folder.FolderId + ".");
                    }
                    else
                    {
                        _log.Warn(" => [ADD SYNC WEBHOOKS] Failed to add sync webhook to project " + readyProjects[folder.FolderId].Name + " : folder ID " + folder.FolderId + ". Returned status: " + folder.Status);
                    }
                }
                else
                {
                    _log.Debug(" => [ADD SYNC WEBHOOKS] Added sync webhook to project " + readyProjects[folder.FolderId].Name + " : folder ID " + folder.FolderId + " : status " + folder.Status);
                }
            }
        }

        /// <summary>
        /// Creates the web hooks, provided folders and returns all folders with their access status
        /// </summary>
        private bool createWebHooks(string folders, out IList<ReturnedFolder> folderSyncResponse)
        {
            folderSyncResponse = new List<ReturnedFolder>();

            try
            {
                var restRequestCompatibility = new RestRequestCompatibility();
                var baseApiUrl = "https://auth.service.example";
                var restClient = new RestClient(baseApiUrl);
                // The quoted, comma-joined URNs become a JSON array, e.g. "a","b" becomes
                // ["a","b"].
                var myBIM360FolderIdsForSync = "[" + folders + "]";


                // ACC API Sync, POST: /ModelUpdates/Create-- inspired by https://help.autodesk.com/view/BIM360/ENU/?guid=BIM360D_API_developer_reference_api_model_and_file_sync_activate_webhook
                if (_reqRespHelper.EnableVerboseLoggingOfRequestApis)
                {
                    _log.Info($"Sending {baseApiUrl} request to create webhooks " + myBIM360FolderIdsForSync);
                }

                var response = ExecuteRequestWithRetry(restClient, restRequestCompatibility, myBIM360FolderIdsForSync);

                if (_reqRespHelper.EnableVerboseLoggingOfRequestApis)
                {
                    _log.Info(ResponseFormatter.FormatResponseShort($"Received {baseApiUrl} Response", response));
                }

                _log.Info("Create Model Sync Webhooks response status : " + response.StatusCode + " : " + response.StatusDescription);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return ProcessResponse(response, myBIM360FolderIdsForSync, out folderSyncResponse);
                }

                // A 403 returns at once with an empty folder list, so the caller logs no
                // per-folder outcome.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _log.Warn("Request is forbidden. No retry.", response.ErrorException);
                    return false;
                }
      
                _log.Warn(ResponseFormatter.FormatResponseMinimum(@"Request to add sync webhooks failed.", response));
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including from the sleep or request helpers, is logged and
                // reported as false with an empty folder list.
                _log.Error("Uncaught error in request to add BIM 360 / ACC sync web hooks.", ex);
            }

            return false;
        }

        /// <summary>
        /// Executes a request up to two times. The request will execute once further, in the case that the original
        /// one was rate limited (429).
        /// </summary>
        /// <param name="restClient">The RestClient to use (base URL may be inferred from this).</param>
        /// <param name="restRequestCompatibility">The <see cref="RestRequestCompatibility"/> instance to use.</param>
        /// <param name="folderPayload">The model sync folders as a JSON array.</param>
        /// <returns>A <see cref="IRestResponse"/> for the last request made.</returns>
        private IRestResponse ExecuteRequestWithRetry(RestClient restClient, RestRequestCompatibility restRequestCompatibility, string folderPayload)
        {
            var request = restRequestCompatibility.GetPostRequest("/ModelUpdates/Create")
                .AddHeader("Accept", "application/json")
                .AddParameter("application/json", folderPayload, ParameterType.RequestBody);

            var response = restRequestCompatibility.Execute(restClient, request, new List<string> { "RETRY-AFTER" });

            if (response.StatusCode == (HttpStatusCode)HTTPClientRequestConsts.HTTPStatusCode429)
            {
                var secondsUntilNextCallAvailable = GetRetryAfter(response);
                _log.Warn(ResponseFormatter.FormatResponseShort($"Due to high call volume, the request was asked to return in {secondsUntilNextCallAvailable} seconds", response));

                // A Retry-After of zero or less sleeps for no time or throws, because Thread.Sleep
                // rejects negatives other than -1; the exception is caught in createWebHooks and
                // the whole batch is reported as failed.
                Thread.Sleep(secondsUntilNextCallAvailable * 1000);

                if (_reqRespHelper.EnableVerboseLoggingOfRequestApis)
                {
                    _log.Info("Sending second request to create webhooks " + folderPayload);
                }

                // A fresh request is built rather than re-sending the first one; with a 30-second
                // Retry-After this retry goes out after the calling thread has been blocked for 30
                // seconds.
                request = restRequestCompatibility.GetPostRequest("/ModelUpdates/Create")
                    .AddHeader("Accept", "application/json")
                    .AddParameter("application/json", folderPayload, ParameterType.RequestBody);

                response = restRequestCompatibility.Execute(restClient, request, new List<string> { "RETRY-AFTER" });

                // Only one retry is made; whatever the second call returns, including another 429,
                // is passed back as the final response.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _log.Error(ResponseFormatter.FormatResponseShort("Due to high call volume, the request was finally denied (429). Aborting request.", response));
                }
            }

            return response;
        }

        private int GetRetryAfter(IRestResponse response)
        {
            // Default wait used when the header is missing, empty or unparsable.
            var retryAfterInSeconds = 15;

            try
            {
                // Header names are compared in upper case so any casing of Retry-After matches.
                var retryHeader = response.Headers.FirstOrDefault(x => x.Name.ToUpper() == @"RETRY-AFTER");

                if (retryHeader != null)
                {
                    var retryAfterString = retryHeader.Value.ToString();

                    // Only the delay-in-seconds form of Retry-After is parsed; the HTTP-date form
                    // fails int.TryParse and falls back to 15 seconds.
                    if (!string.IsNullOrEmpty(retryAfterString) && int.TryParse(retryAfterString, out int retryAfter))
                    {
                        retryAfterInSeconds = retryAfter;
                    }
                }
            }
            catch
            { }

            return retryAfterInSeconds;
        }


        private bool ProcessResponse(IRestResponse response, string folderPayload, out IList<ReturnedFolder> folderSyncResponse)
        {
            // Note on statuses (https://help.autodesk.com/view/BIM360/ENU/?guid=BIM360D_API_developer_reference_api_model_and_file_sync_activate_webhook#create-model-and-file-sync-webhooks):
            // "Each model or folder in syncFolders will be individually checked for success. A 200 or 201 added to the model or folder "AccessState" means 
            // the webhook was created successfully. If the model or folder "AccessState" status is not 200, 201 or 409, then there was a problem, 
            // and the information must be corrected and the webhook must be run again.
            folderSyncResponse = new List<ReturnedFolder>();
            int numSuccess = 0;
            int totalReturnedFolderCount = 0;

            try
            {
                // A body of "null" deserializes to null, which throws on Count and lands in the
                // catch, leaving the caller with null instead of the empty list set above.
                folderSyncResponse = JsonConvert.DeserializeObject<List<ReturnedFolder>>(response.Content);
                totalReturnedFolderCount = folderSyncResponse.Count;

                foreach (var folder in folderSyncResponse)
                {
                    if ((folder.Status != (int)HttpStatusCode.OK && folder.Status != (int)HttpStatusCode.Created))
                    {
                        _log.Info($"Failed to create new model sync for folder {folder.FolderId} : {folder.Status}");

                        continue;
                    }

                    _log.Debug("Successfully created new model sync for folder " + folder.FolderId);
                    numSuccess++;
                }
            }
            catch (Exception)
            {
                _log.Error("Unable to parse the response selected folder sync data");
            }

            if (numSuccess == 0)
            {
                _log.Error("Failed to create all model syncs with rest call: /ModelUpdates/Create, Payload: " + folderPayload);
            }
            else if (numSuccess != totalReturnedFolderCount)
            {
                _log.Warn(string.Format("Failed to create {0} model syncs", totalReturnedFolderCount - numSuccess));
            }
            else
            {
                _log.Info(string.Format("Successfully created all {0} model syncs", totalReturnedFolderCount));
            }

            // True only when every returned folder got 200 or 201, and also when the body parsed
            // to an empty list, since both counts are then zero; a 409 counts as a failure here
            // although the caller treats it as already present.
            return numSuccess == totalReturnedFolderCount;
        }
        
        internal class ReturnedFolder
        {
            public string FolderId { get; set; }
            public int Status { get; set; }
        }
    }
}
