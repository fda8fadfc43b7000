/*
 * Wraps the BIM360 and ACC REST endpoints for hub and project discovery, model scanning, size
 * lookup, deletion and paged export of issues, checklists, RFIs, assets, forms and Revit links.
 * Each request first gets a bearer token from getAccessToken, which loads or refreshes it through
 * ITokenDataAccess, and then goes out through the single HTTPClientRequest held in _reqRespHelper.
 * Model scans start in GetModelsInProject or GetModelsInProjectWithPath and go into the recursive
 * GetModelsInProjectWithContents. That method can pass a folder to GetModelsInProjectWithSearch,
 * and the search can restart as a contents scan when it finds too many pages. A static
 * ScanSwitchHelper is shared by every instance in the process: it records 429 responses and is
 * asked which scan type a folder gets. The helper objects returned by the Get...Util methods
 * receive getAccessToken as a delegate, so they fetch or refresh the token whenever they need one.
 */
using Dalrafen.OAuth;
using Dalrafen.SkyScraperApiProxy.Models;
using Dalrafen.SkyScraperMonitor;
using Dalrafen.SkyScraperMonitor.ForgeAPIHelpers;
using log4net.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.IO;
using System.Web;



namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// There are two modes. The one-argument constructor leaves this instance and its request
    /// helper in Tasks mode. The five-argument constructor, which Copy also uses, switches both to
    /// Monitoring mode, which turns on progress logging, stricter search filtering and counting of
    /// per-item errors.
    /// </summary>
    public class BIM360Api : IAutodeskApi
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public Log4NetExt _logExt = new Log4NetExt(_log);
        /// <summary>
        /// Static, so every instance in the process shares it. It is created by the first
        /// Monitoring-mode constructor or by the first GetScanSwitchHelper call. While it is null,
        /// isSearchScanType falls back to the caller's flags and 429 responses are not counted.
        /// </summary>
        private static ScanSwitchHelper _scanSwitchHelper = null;

        /// <summary>
        /// Page ceiling for the search API. When the search reaches page index 49, the reported
        /// approximate page count is at least 48 and more pages remain,
        /// GetModelsInProjectWithSearch drops its results and rescans the folder by contents
        /// instead.
        /// </summary>
        private readonly int _maxPageScanCount = 49;
        /// <summary>
        /// Folder depth at which a forced contents scan hands subfolders to the search API. The
        /// default is 3, and the five-argument constructor and Copy replace it. It is also printed
        /// as LEVELS in the scan timing logs.
        /// </summary>
        private int _maxContentsDepthBeforeSearch = 3;
        /// <summary>
        /// Wall time spent inside search loops. It is reset at the start of each top folder and
        /// each pathed scan, and subtracted from the total scan time so the logs can split contents
        /// time from search time.
        /// </summary>
        private TimeSpan _timeInSearch = TimeSpan.Zero;
        internal enum ConnectionType { Monitoring, Tasks };
        /// <summary>
        /// The value here is always overwritten by a constructor. The chained assignments there
        /// keep this field and _reqRespHelper.ConnectionType in step.
        /// </summary>
        private ConnectionType _connectionType = ConnectionType.Tasks;
        /// <summary>
        /// Lives as long as the instance and is passed to every search validation and full-path
        /// lookup. Deleted items found while scanning one project or folder are therefore still
        /// known during later searches on the same instance.
        /// </summary>
        private readonly BIM360AllProjectsDeletedItemsCache _deletedItemsCache = new BIM360AllProjectsDeletedItemsCache();
        private ITokenDataAccess _tokenDataAccess;

        public HTTPClientRequest HTTPClientRequest => this._reqRespHelper;

        /// <summary>
        /// Sets up a Tasks-mode instance: it creates the request helper, sets the process TLS
        /// protocols, resets the flags that forward to the helper, and finally loads the stored
        /// token.
        /// </summary>
        public BIM360Api(ITokenDataAccess tokenDataAccess)
        {
            // This must run before the property setters below, because
            // EnableVerboseLoggingOfRequestApis forwards to _reqRespHelper and would throw if the
            // helper were still null.
            this._reqRespHelper = new HTTPClientRequest(_logExt);
            // ServicePointManager.SecurityProtocol is a process-wide setting, so building any
            // instance changes it for every other HttpWebRequest-based client in the same process.
            try
            {
                // TLS 1.2 and TLS 1.3
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | (SecurityProtocolType)12288;

                // set tls
            }
            catch (Exception ex)
            {
                // If the assignment fails, the error is only logged. Construction goes on and the
                // protocol setting keeps whatever value it had before.
                _logExt.Error("BIM360 Security protocal issue in constructor :" + ex?.ToString());
            }
            // Verbose logging is stored in the request helper, not here. The other two flags are
            // plain auto-properties read later by the scan and folder code.
            this.EnableVerboseLoggingOfRequestApis = false;
            this.UseDetailsForModelName = false;
            this.UseNameForFolderName = false;
            this._connectionType = this._reqRespHelper.ConnectionType = ConnectionType.Tasks;
            // The token is loaded last. Set does not catch anything, so an exception thrown by the
            // token store escapes the constructor, and the chained five-argument constructor never
            // runs its body.
            this.Set(tokenDataAccess);
        }

        // Overridden constructors
        public BIM360Api(ITokenDataAccess tokenDataAccess, bool verbose, bool useDetailsForModelName, bool useNameForFolderName,
            int maxContentDepthBeforeSearch) : this(tokenDataAccess)
        {
            // This runs after the one-argument constructor has finished, so the token is already
            // loaded and these assignments replace the Tasks defaults that were just set.
            this.EnableVerboseLoggingOfRequestApis = verbose;
            this.UseDetailsForModelName = useDetailsForModelName;
            this.UseNameForFolderName = useNameForFolderName;
            this._maxContentsDepthBeforeSearch = maxContentDepthBeforeSearch;
            // Monitoring mode turns on the top-folder logging, error counting and extra search
            // filters in the scan methods.
            this._connectionType = this._reqRespHelper.ConnectionType = ConnectionType.Monitoring;
            // Only the first Monitoring instance creates the shared helper. Later instances, and
            // copies made by Copy, reuse it, so 429 counts gather across all of them.
            if (_scanSwitchHelper == null)
            {
                _scanSwitchHelper = new ScanSwitchHelper(_logExt);
            }
        }


        /// <summary>
        /// Keeps the token source and tries one load. The token is taken only when the result is
        /// successful and IsValid() passes; otherwise Token keeps its old value (null on first
        /// construction) and getAccessToken tries again later.
        /// </summary>
        internal void Set(ITokenDataAccess tokenDataAccess)
        {
            this._tokenDataAccess = tokenDataAccess;
            ITokenResult authToken = this._tokenDataAccess.GetAuthToken();
            if (authToken.Success && authToken.IsValid())
                this.Token = authToken.Token;
        }

        /// <summary>
        /// Test hook that puts a token in place directly, skipping the token store.
        /// </summary>
        internal void IN_TEST_SET(Token token) => this.Token = (IToken)token;

        public ITokenDataAccess GetTokenDataAccess() => this._tokenDataAccess;

        /// <summary>
        /// Returns the bearer string for the next request. It reloads from the store when the token
        /// is missing or invalid, refreshes it when expired, and throws AccessTokenException when
        /// no usable token comes out. Every API method here, and each helper given this method as a
        /// delegate, calls it before sending.
        /// </summary>
        private string getAccessToken()
        {
            if (this.Token == null || !this.Token.IsValid)
            {
                if (this.Token == null)
                    this._logExt.InfoHideMultiples("Initialize in-memory access token from database storage. (Null Token.)");
                else if (!this.Token.IsValid)
                    this._logExt.InfoHideMultiples("Initialize in-memory access token from database storage. (Token not valid.)");
                // A null result throws. A result without Success leaves the old in-memory token in
                // place, and the checks at the end of the method decide whether it can still be
                // used.
                ITokenResult authToken = this._tokenDataAccess.GetAuthToken();
                if (authToken == null)
                    throw new AccessTokenException("Unable to get BIM360 OAuth input!");
                if (authToken.Success)
                    this.Token = authToken.Token;
            }
            // Expiry is checked separately from validity, so a token that was just loaded from the
            // store can still be refreshed in the same call.
            if (this.Token.IsExpired)
            {
                this._logExt.InfoHideMultiples("Initialize in-memory access token from database storage. (Token expired.)");
                // The current token is handed to the store, which does the refresh; this class
                // never contacts the authorization server itself.
                ITokenResult tokenResult = this._tokenDataAccess.RefreshAuthToken(this.Token);
                if (tokenResult == null)
                    throw new AccessTokenException("Unable to refresh BIM360 OAuth input!");
                // On these two failures the in-memory token is cleared before throwing. The next
                // call then starts again from the store instead of retrying the expired token.
                // Other failure types fall through to the final checks.
                if (tokenResult.FailureType == TokenResult.eFailureType.RetryLimitExceeded || tokenResult.FailureType == TokenResult.eFailureType.BadRequest)
                {
                    this.Token = null;
                    if (tokenResult.FailureType == TokenResult.eFailureType.BadRequest)
                        throw new AccessTokenException("Unable to refresh an expired BIM360 oAuth token because of a Bad Request to APS.  Please refresh manually from the Dalrafen Server Page.");
                    if (tokenResult.FailureType == TokenResult.eFailureType.RetryLimitExceeded)
                        throw new AccessTokenException("Unable to refresh an expired BIM360 oAuth token because the maximum number of retries failed.  Please refresh manually from the Dalrafen Server Page.");
                }
                // A refresh that does not succeed and is not one of the two failures above leaves
                // the expired token in place. The validity checks that follow then decide whether
                // to throw.
                if (tokenResult.Success)
                {
                    this._logExt.InfoHideMultiples("Setting new refreshed Token Instance.");
                    this.Token = tokenResult.Token;
                }
            }
            // Final guard: after loading and refreshing there must be a valid token and a request
            // helper. Otherwise callers get AccessTokenException rather than a request sent
            // without authorization.
            if (this.Token == null || !this.Token.IsValid || this._reqRespHelper == null)
                throw new AccessTokenException("Uninitialized BIM360 OAuth input!");
            if (this.Token.Invalid)
                throw new AccessTokenException("Invalid BIM360 OAuth input!");
            // An empty access string also counts as failure, so a successful return is always a
            // non-empty bearer string.
            string accessToken = this.Token.AccessToken;
            if (!string.IsNullOrEmpty(accessToken))
                return accessToken;
            throw new AccessTokenException("Null BIM360 OAuth access token!");
        }

        /// <summary>
        /// Builds the log label for a contents scan. The depth is shown only when the scan is
        /// forced. For example, with _maxContentsDepthBeforeSearch 3, a forced scan at depth 2
        /// gives "CONTENTS at depth 2/3", a forced top-level scan gives "Forced CONTENTS by depth
        /// 3", and an unforced scan gives "CONTENTS".
        /// </summary>
        private string getContentsMessage(int depth, bool forced, bool topLevel = false)
        {
            if (topLevel)
            {
                if (forced)
                    return string.Format("Forced CONTENTS by depth {0}", _maxContentsDepthBeforeSearch);
                else
                    return "CONTENTS";
            }
            else
            {
                if (forced)
                    return string.Format("CONTENTS at depth {0}/{1}", depth, _maxContentsDepthBeforeSearch);
                else
                    return "CONTENTS";
            }
        }

        /// <summary>
        /// Forwards to the request helper's counter. Copy assigns the source instance's counter
        /// here, so the copy reports through the same RequestCounter reference.
        /// </summary>
        public RequestCounter Requests { get => _reqRespHelper.Requests; set => _reqRespHelper.Requests = value; }

        /// <summary>
        /// Changed only by Set, IN_TEST_SET and getAccessToken, and getAccessToken sets it back to
        /// null when a refresh fails for good.
        /// </summary>
        public IToken Token { get; private set; }

        /// <summary>
        /// Kept in the request helper, not in this class. GetWebHooksUtil and GetSyncWebHooksUtil
        /// read the helper's value when they build their objects.
        /// </summary>
        public bool EnableVerboseLoggingOfRequestApis { get => _reqRespHelper.EnableVerboseLoggingOfRequestApis; set => _reqRespHelper.EnableVerboseLoggingOfRequestApis = value; }

        /// <summary>
        /// Read only when GetFolderUtil first builds the cached folder helper, so changing it
        /// afterwards has no effect on that helper.
        /// </summary>
        public bool UseNameForFolderName { get; set; }

        /// <summary>
        /// Read for every item parsed during contents and search scans, so changing it takes effect
        /// on the next page processed.
        /// </summary>
        public bool UseDetailsForModelName { get; set; }

        /// <summary>
        /// A single request helper is shared by every API method and every helper object this class
        /// creates. The JSON export methods change its no-cache and pagination-limit options for
        /// the time of their calls.
        /// </summary>
        internal HTTPClientRequest _reqRespHelper; // Wrapper for Rest APIs shared across all calls (makes R/W query easier)

        /// <summary>
        /// Write-only: it routes _logExt output through the given delegate, which takes the message
        /// and a flag.
        /// </summary>
        public System.Action<string, bool> DefaultLogFunction
        {
            set
            {
                _logExt.OverridenLogFunction = value;
            }
        }
        /// <summary>
        /// Adds up the search pages read over the whole life of the instance; this class only adds
        /// to it. The per-scan logs print it as SearchedPages.
        /// </summary>
        private int _totalSearchedPages = 0;
        /// <summary>
        /// Counts the pages processed by contents and search scans. It is incremented in both loops
        /// and not read anywhere in this class.
        /// </summary>
        private int _counter = 0;

        /// <summary>
        /// Create a copy of the BIM360API Object.  This is useful if some of 
        /// the calls are slow and unresponsive and need mulitple threads for processing.
        /// The primary purpose of this class is to reduce some of the calls to GetPaths
        /// because the logic infrastructure for finding the full paths is insanely complicated/
        /// </summary>
        /// <param name="da"></param>
        /// <param name="copy"></param>
        /// <returns></returns>
        public static BIM360Api Copy(ITokenDataAccess da, BIM360Api copy)
        {
            // The copy is always built with the five-argument constructor, so it runs in
            // Monitoring mode even when the source was in Tasks mode, and it loads its own token
            // from da.
            var api = new BIM360Api(da, copy.EnableVerboseLoggingOfRequestApis,
                copy.UseDetailsForModelName, copy.UseNameForFolderName, copy._maxContentsDepthBeforeSearch);
            // Only the request counter is carried over besides the constructor arguments. The
            // cached folder helper, timings and deleted-item cache start out empty in the copy.
            api.Requests = copy.Requests;
            // Add more copy items if needed
            return api;
        }

        // Utility functions
        public BIM360SignedS3UrlGenerator GetS3UrlGenerator(Tuple<string, string> bucketAndObjectKey) =>
            new BIM360SignedS3UrlGenerator(bucketAndObjectKey, new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);

        /// <summary>
        /// Like most factories below, this returns a new helper on every call. Each helper gets
        /// getAccessToken as a delegate, so it asks this instance for a fresh or refreshed token
        /// each time it sends, and shares the same request helper and logger.
        /// </summary>
        internal BIM360Storage GetStorageUtil()
        {
            return new BIM360Storage(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);
        }

        public BIM360Upload GetUploadUtil()
        {
            return new BIM360Upload(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);
        }

        public BIM360Publish GetPublishUtil()
        {
            return new BIM360Publish(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);
        }

        /// <summary>
        /// Created once per BIM360Api instance, on first use, with this instance's token delegate,
        /// token identifier, request helper and folder-name option.
        /// </summary>
        BIM360Folders _folderUtil = null;

        public BIM360Folders GetFolderUtil()
        {
            if (_folderUtil == null)
            {
                // The start-up message is logged only in Monitoring mode. The null-conditional
                // guards the log line only: the constructor call below reads
                // _tokenDataAccess.TokenIdentifier directly.
                if (this._connectionType == ConnectionType.Monitoring)
                    this._logExt.Info(string.Format("Init Folder Utils on startup {0}", this.GetTokenDataAccess()?.TokenIdentifier));
                // The token identifier and UseNameForFolderName are captured here once. Later
                // calls return this same helper, so its folder knowledge is shared by all scans on
                // this instance.
                _folderUtil = new BIM360Folders(new Func<string>(this.getAccessToken), _tokenDataAccess.TokenIdentifier, this._reqRespHelper, this._logExt, this.UseNameForFolderName);
            }
            return _folderUtil;
        }

        public BIM360Download GetDownloadUtil()
        {
            return new BIM360Download(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);
        }

        public BIM360MetadataHelper GetMetadataUtil()
        {
            return new BIM360MetadataHelper(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);
        }

        internal BIM360RevitVersionLookup GetRevitVersionLookupUtil()
        {
            return new BIM360RevitVersionLookup(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);
        }

        public BIM360WebHooks GetWebHooksUtil()
        {
            // The webhook helper gets only the token delegate and the verbose flag, not the shared
            // request helper or logger.
            return new BIM360WebHooks(new Func<string>(this.getAccessToken), this._reqRespHelper.EnableVerboseLoggingOfRequestApis);
        }

        internal BIM360SyncWebHooks GetSyncWebHooksUtil()
        {
            // The sync webhook helper gets only the verbose flag and no token delegate.
            return new BIM360SyncWebHooks(this._reqRespHelper.EnableVerboseLoggingOfRequestApis);
        }

        public BIM360Models GetModelUtil()
        {
            return new BIM360Models(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);
        }

        public BIM360FullPath GetFullPathUtils()
        {
            // A new full-path helper is built on each call. Search scans call this once per folder
            // whose path is not yet in their local cache.
            return new BIM360FullPath(new Func<string>(this.getAccessToken), _tokenDataAccess.TokenIdentifier, this._reqRespHelper, this._logExt);
        }

        /// <summary>
        /// Calling this from a Tasks-mode instance also creates the shared static helper. That
        /// turns on 429 counting and scan-type switching for every instance in the process.
        /// </summary>
        public ScanSwitchHelper GetScanSwitchHelper()
        {
            if (_scanSwitchHelper == null)
            {
                _scanSwitchHelper = new ScanSwitchHelper(_logExt);
            }
            return _scanSwitchHelper;
        }

        // API Calls

        //  API Calls:  HUBS
        //  https://forge.autodesk.com/en/docs/bim360/v1/reference/http/hubs-hub_id-GET/
        // <data>Id:"A360Hubs.0", Name:"name" </data>
        public IList<SkyScraperApiHub> GetHubs()
        {
            // The list is created outside the try block, so an exception returns whatever hubs
            // were added before it.
            IList<SkyScraperApiHub> hubs = new List<SkyScraperApiHub>();
            try
            {
                string accessToken = this.getAccessToken();
                this._logExt.Debug("Starting load of hubs.");
                RestSharp.IRestResponse l_requestResponse = null;
                // The hub list is fetched with no query parameters. If the request fails, only a
                // warning is logged and an empty list is returned.
                if (this._reqRespHelper.SendGETRequest("/project/v1/hubs", accessToken, null, ref l_requestResponse))
                {
                    // Note:  The data here is NOT the default report structure (hence one extra structure)
                    JObject hubsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (hubsJSON != null)
                    {
                        // Each hub must have id and attributes.name, or the cast and indexers
                        // throw into the catch below. The region lookup passes true as its last
                        // argument.
                        foreach (JObject hubJSON in (JArray)hubsJSON["data"])
                            hubs.Add(new SkyScraperApiHub(hubJSON["id"].ToString(), hubJSON["attributes"]["name"].ToString(),
                                JSONUtils.LookupJSONValue(hubJSON, "attributes.region", true)));
                    }
                    this._logExt.Debug("Loading of hubs complete");
                }
                else
                    this._logExt.Warn(ResponseFormatter.FormatResponseShort("Loading all BIM360 Hubs returned error: ", l_requestResponse));
                // Sorted by id descending because I found if we use the first non-ACC hub we are good, and this sorting makes that occur
                return hubs.OrderByDescending(x => x.Id).ToList();
            }
            catch (Exception ex)
            {
                this._logExt.Error("Exception retrieving BIM360 Hubs from the api!", ex);
                return hubs;
            }
        }

        //  API Calls:  HUBS BY ID
        //  https://forge.autodesk.com/en/docs/bim360/v1/reference/http/hubs-hub_id-GET/
        public IList<SkyScraperApiHub> GetHubById(string id)
        {
            IList<SkyScraperApiHub> hubs = new List<SkyScraperApiHub>();
            try
            {
                string accessToken = this.getAccessToken();
                this._logExt.Debug("Starting load of hubs.");
                // The id filter is sent as the filter[id] query parameter, so the response can
                // hold zero or more hubs. The list is returned in response order, without sorting.
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"filter[id]", id}
                };
                RestSharp.IRestResponse l_requestResponse = null;
                if (this._reqRespHelper.SendGETRequest("/project/v1/hubs", accessToken, parameters, ref l_requestResponse))
                {
                    // Note:  The data here is NOT the default report structure (hence one extra structure)
                    JObject hubsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (hubsJSON != null)
                    {
                        foreach (JObject hubJSON in (JArray)hubsJSON["data"])
                            hubs.Add(new SkyScraperApiHub(hubJSON["id"].ToString(), hubJSON["attributes"]["name"].ToString(),
                                JSONUtils.LookupJSONValue(hubJSON, "attributes.region", true)));
                    }
                    this._logExt.Debug("Loading of hubs complete");
                }
                else
                    this._logExt.Warn(ResponseFormatter.FormatResponseShort("Loading all BIM360 Hubs returned error: ", l_requestResponse));
                // Both a failed request and an empty result give an empty list. Only a thrown
                // exception goes through the catch.
                return hubs;
            }
            catch (Exception ex)
            {
                this._logExt.Error("Exception retrieving BIM360 Hubs from the api!", ex);
                return hubs;
            }
        }

        //  API Calls:  HUBS BY NAME
        //  https://forge.autodesk.com/en/docs/bim360/v1/reference/http/hubs-hub_id-GET/
        public SkyScraperApiHub GetHubByName(string name)
        {
            IList<SkyScraperApiHub> hubs = new List<SkyScraperApiHub>();
            try
            {
                string accessToken = this.getAccessToken();
                this._logExt.Debug("Starting load of hubs.");
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"filter[name]", name}
                };
                RestSharp.IRestResponse l_requestResponse = null;
                if (this._reqRespHelper.SendGETRequest("/project/v1/hubs", accessToken, parameters, ref l_requestResponse))
                {
                    // Note:  The data here is NOT the default report structure (hence one extra structure)
                    JObject hubsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (hubsJSON != null)
                    {
                        // Name filtering is done by the server through filter[name]. Duplicate
                        // names are possible, which is why the branches below pick one hub.
                        JArray hubJsonResponses = (JArray)hubsJSON["data"];
                        List<SkyScraperApiHub> hubResponses = new List<SkyScraperApiHub>();
                        foreach (JObject hubJSON in hubJsonResponses)
                        {
                            // A single match is returned straight from inside the loop, so only
                            // multi-hub responses reach the selection below.
                            if (hubJsonResponses.Count == 1)
                                return new SkyScraperApiHub(hubJSON["id"].ToString(), hubJSON["attributes"]["name"].ToString(),
                                    JSONUtils.LookupJSONValue(hubJSON, "attributes.region", true));

                            hubResponses.Add(new SkyScraperApiHub(hubJSON["id"].ToString(), hubJSON["attributes"]["name"].ToString(),
                                JSONUtils.LookupJSONValue(hubJSON, "attributes.region", true)));
                        }

                        // Among duplicates, the last hub whose id starts with "b." wins; if there
                        // is none, the last hub in response order wins. For example, ids ["a.1",
                        // "b.2", "b.3"] give "b.3".
                        if (hubResponses.Count > 1)
                        {
                            SkyScraperApiHub b360Hub = hubResponses.LastOrDefault(x => x.Id.StartsWith("b."));
                            if (b360Hub != null)
                            {
                                this._logExt.Warn(
                                    $"Found {hubJsonResponses.Count} hubs with the same name: {b360Hub.Name}. Defaulting to bim360docs hub {b360Hub.Id}!");
                                return b360Hub;
                            }
                            b360Hub = hubResponses.LastOrDefault();
                            this._logExt.Warn(
                                $"Found {hubJsonResponses.Count} hubs with the same name: {b360Hub.Name}. Defaulting to last created hub {b360Hub.Id}!");
                            return b360Hub;
                        }

                    }
                    this._logExt.Debug("Loading of hubs complete");
                }
                else
                    this._logExt.Warn(ResponseFormatter.FormatResponseShort("Loading all BIM360 Hubs returned error: ", l_requestResponse));
            }
            catch (Exception ex)
            {
                this._logExt.Error("Exception retrieving BIM360 Hubs from the api!", ex);
            }
            // Reached on a failed request, an unparsable body, zero matches or an exception, so
            // callers must handle null.
            return null;
        }

        //  From the hubname/id 
        public string GetHubRegion(string name, string id = "")
        {
            SkyScraperApiHub hub = null;
            // A non-empty id is tried first. A hub found by id wins even when its name differs
            // from name.
            if (!string.IsNullOrEmpty(id))
            {
                IList<SkyScraperApiHub> hubs = GetHubById(id);
                hub = hubs.Count > 0 ? hubs.FirstOrDefault() : null;
            }
            // If we did not find the hub via id, try name.
            if (hub is null)
            {
                // The name lookup runs when no id was given or the id matched nothing.
                hub = GetHubByName(name);
            }

            if (hub != null)
                return hub.Region;

            _logExt.Warn("Didn't find the hub: " + name + ". Using 'US' as the default region!");
            // When both lookups fail, the region falls back to "US" with a warning, and no
            // exception is raised.
            return "US";
        }

        public void GetAllProjects(IList<SkyScraperApiProject> projects, bool fullScan = true)
        {
            // These counters and lists stay outside the try blocks, so the summary at the end is
            // logged even after a failure.
            int totalHubsLoaded = 0;
            int totalProjectsLoaded = 0;
            List<string> detailedSummary = new List<string>();
            List<string> errorDetails = new List<string>();

            try
            {
                // This NullReferenceException is thrown inside the try, so it is caught below and
                // only shows up in the error summary; the method never throws it to the caller.
                if (projects == null)
                    throw new NullReferenceException("Invalid project list input in BIM360 sync function.");

                // The token is fetched early so that an authorization failure is recorded in the
                // error summary before any hub request is made.
                string accessToken = this.getAccessToken();
                _log.Debug($"Loading all BIM360 projects in all Hubs.");
                // GetHubs returns hubs sorted by id in descending order, which sets the numbering
                // order in the detailed summary.
                IList<SkyScraperApiHub> hubs = GetHubs();
                totalHubsLoaded = hubs.Count;

                int hubIndex = 0;
                foreach (SkyScraperApiHub hub in hubs)
                {
                    int projectsInHub = 0;
                    // Each hub has its own try block, so a failure in one hub is recorded and the
                    // loop moves on to the next. GetProjectsInHub also catches its own errors and
                    // returns an empty list.
                    try
                    {
                        IList<SkyScraperApiProject> hubProjects = GetProjectsInHub(hub.Id, hub.Name, hub.Region);
                        if (hubProjects != null)
                        {
                            foreach (SkyScraperApiProject project in hubProjects)
                            {
                                projects.Add(project);
                            }
                            projectsInHub = hubProjects.Count;
                            totalProjectsLoaded += projectsInHub;
                        }
                        // The per-hub numbering goes up only for hubs that finish without an
                        // exception, so hubs that fail leave no number in the summary.
                        if (projectsInHub > 0)
                        {
                            detailedSummary.Add($"{++hubIndex}. Hub '{hub.Name}' ({hub.Id}): {projectsInHub} projects");
                            detailedSummary.AddRange(hubProjects.Select(p => $"   - Project '{p.Name}' ({p.Id})"));
                        }
                        else
                        {
                            detailedSummary.Add($"{++hubIndex}. Hub '{hub.Name}' ({hub.Id}): No projects found");
                        }
                    }
                    catch (Exception ex)
                    {
                        string errorMsg = $"Error loading projects in Hub '{hub.Name}' ({hub.Id}): {ex.GetType().Name} - {ex.Message}";
                        errorDetails.Add(errorMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMsg = $"Exception retrieving BIM360 Projects from the API: {ex.GetType().Name} - {ex.Message}";
                errorDetails.Add(errorMsg);
            }

            _log.Info("========== BIM360 Project Load Summary ==========");
            _log.Info($"Total Hubs Processed: {totalHubsLoaded}");
            _log.Info($"Total Projects Found: {totalProjectsLoaded}");
            // The per-hub and per-project lines are logged only in Monitoring mode with fullScan
            // set. The totals and errors are always logged.
            if (this._connectionType == ConnectionType.Monitoring & fullScan)
            {
                foreach (string line in detailedSummary)
                {
                    _log.Info(line);
                }
            }

            if (errorDetails.Count > 0)
            {
                _log.Warn("========== Errors Encountered During Project Load ==========");
                foreach (string errorMsg in errorDetails)
                {
                    _log.Warn(errorMsg);
                }
            }
            _log.Info("===============================================");
        }

        public IList<SkyScraperApiProject> GetProjectsInHub(string hubId, string hubName, string hubRegion)
        {
            try
            {
                //  This method only loads all the projects in a hub searching by the name.
                //  The name & region isn't known so we need this method if we don't know those inputs.
                List<SkyScraperApiHub> hubResponses = new List<SkyScraperApiHub>();
                // With no hub id, the hub is looked up by name, compared without case over the
                // full hub list. With an id, the given name and region are used as they are, with
                // no request.
                if (string.IsNullOrEmpty(hubId))
                {
                    _logExt.Info($"Querying Hub {(string.IsNullOrEmpty(hubName) ? "NOHUBNAME" : hubName)}{(string.IsNullOrEmpty(hubId) ? "NOHUBID" : hubId)}");
                    hubResponses = getMatchingHubs(hubId, hubName);
                    if (hubResponses == null || hubResponses.Count == 0)
                        throw new ApplicationException($"Unable to find any hubs matching criteria {hubName}-{(string.IsNullOrEmpty(hubId) ? "NO ID INPUT" : hubId)}");
                }
                else
                {
                    hubResponses.Add(new SkyScraperApiHub(hubId, hubName, hubRegion));
                }

                string accessToken = this.getAccessToken();
                // A name that matches more than one hub throws here, and the catch turns that into
                // an empty list. Only a single hub goes on to the project paging loop.
                if (hubResponses == null || hubResponses.Count > 1)
                    throw new ApplicationException($"Unable to find any hubs matching criteria {hubName}-{(string.IsNullOrEmpty(hubId) ? "NO ID INPUT" : hubId)}");

                List<SkyScraperApiProject> projectResponses = new List<SkyScraperApiProject>();
                foreach (SkyScraperApiHub hub in hubResponses)
                {
                    int totalCount = 0;
                    // An empty nextHref means the first page is requested by the
                    // hubs/{id}/projects path. After that, the absolute next link from the
                    // response is sent instead.
                    string nextHref = string.Empty;
                    bool loadMore = true;

                    do
                    {
                        if (hubResponses.Count > 1)
                        {
                            _logExt.Info($"Querying Hub {hubName}{hub.Id}");
                        }
                        RestSharp.IRestResponse l_requestResponse = null;
                        // Each page uses the token fetched before the loop; it is not re-read
                        // between pages.
                        if (this._reqRespHelper.SendGETRequest(string.IsNullOrEmpty(nextHref) ? "/project/v1/hubs/" + hub.Id + "/projects" : nextHref, accessToken, null, ref l_requestResponse))
                        {

                            JObject projectsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                            if (projectsJSON == null)
                            {
                                if (hubResponses.Count > 1)
                                {
                                    _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response in hub " + hubName + hub.Id + ".", l_requestResponse));
                                }
                                else
                                {
                                    throw new ForgeApiException("Unable to parse response to get hubs: ", l_requestResponse);
                                }
                            }

                            // Note:  The data here is NOT the default report structure (hence one extra structure)
                            JArray dataTop = (JArray)projectsJSON["data"];
                            // getHREFNext writes the next link into nextHref and returns whether
                            // more pages exist.
                            loadMore = JSONUtils.getHREFNext(ref nextHref, projectsJSON, "next.href");

                            if (dataTop.Count <= 0 && !l_requestResponse.IsSuccessful)
                            {
                                if (hubResponses.Count > 1)
                                {
                                    _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to find any projects in hub " + hubName + " (" + hub.Id + ").", l_requestResponse));
                                }
                                else
                                {
                                    throw new ForgeApiException(
                                        ResponseFormatter.FormatResponseMinimum("Unable to find any projects in hub " + hubName + " (" + hub.Id + ").", l_requestResponse));
                                }
                            }


                            // Projects that cannot be read, such as ones without a root folder or
                            // extension type, are logged and skipped. The rest of the page is
                            // still used.
                            foreach (JObject projectJSON in ((JArray)projectsJSON["data"]))
                            {
                                try
                                {
                                    // The last argument of both lookups is false only for project
                                    // ids that start with "a.", and true for every other id.
                                    string projectType = JSONUtils.LookupJSONValue(projectJSON, "attributes.extension.data.projectType", !projectJSON["id"].ToString().StartsWith("a."));
                                    string scopes = JSONUtils.LookupJSONChildrenAsString(projectJSON, "attributes.scopes", !projectJSON["id"].ToString().StartsWith("a."));
                                    projectResponses.Add(new SkyScraperApiProject(projectJSON["id"].ToString(), hub.Id, hub.Name, hub.Region,
                                        projectJSON["attributes"]["name"].ToString(),
                                        projectJSON["relationships"]["rootFolder"]["data"]["id"].ToString(),
                                        projectJSON["attributes"]["extension"]["type"].ToString(),
                                        projectType, scopes));
                                }
                                catch
                                {
                                    //  Note: on AdHoc projects the above fails with null values for root folder and type no clue why.
                                    //  However, the hub details suffer from the same issue.
                                    this._logExt.Error("Error reading BIM360 project in Hub: " + hubName + Environment.NewLine + "     Details: " + projectJSON.ToString());
                                }
                            }
                        }
                        else
                        {
                            _logExt.Warn(ResponseFormatter.FormatResponseShort("Loading of BIM360 projects for Hub " + $"{hubId}-{hubName}" + " returned error: ", l_requestResponse));
                            // A failed page request stops paging for this hub. Projects collected
                            // from earlier pages are still returned.
                            break;
                        }

                        // The loop stops after at most 550 pages. For example, when a hub keeps
                        // returning next links, page 550 ends the loop with totalCount 550, and
                        // the warning below fires.
                        totalCount++;

                    } while (loadMore && totalCount < 550);

                    if (totalCount > 549)
                    {
                        _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                    }
                }
                return projectResponses;
            }
            catch (Exception ex)
            {
                this._logExt.Error($"Error while loading all BIM360 projects from Hub '{hubName}' {ex.GetType()} - {ex.Message}");
            }
            // Errors give an empty list, never null, so GetAllProjects can always read Count.
            return new List<SkyScraperApiProject>();
        }

        /// <summary>
        /// Picks the hubs for a lookup: by exact id through the filtered request, otherwise by name
        /// against the full hub list without case, otherwise an empty list.
        /// </summary>
        private List<SkyScraperApiHub> getMatchingHubs(string hubId, string hubName)
        {
            List<SkyScraperApiHub> foundHubs = new List<SkyScraperApiHub>();
            if (!string.IsNullOrEmpty(hubId))
            {
                return GetHubById(hubId).ToList();
            }

            if (!string.IsNullOrEmpty(hubName))
            {
                return GetHubs().Where(x => x.Name.ToLower() == hubName.ToLower()).ToList();
            }

            return foundHubs;
        }

        public SkyScraperApiProject GetOneProjectInHub(string hubId, string hubName, string region, string projName, string projectId = "")
        {
            try
            {
                //  This method only loads all the projects in a hub searching by the name.
                //  The name & region isn't known so we need this method if we don't know those inputs.
                string accessToken = this.getAccessToken();
                this._logExt.Debug("Loading one BIM360 project : " + projName + " for Hub " + hubName);
                // The name filter is used only when projectId is empty. With a project id, the
                // project is requested directly by its path.
                Dictionary<string, string> parameters = new Dictionary<string, string>() {
                    {"filter[name]", projName}
                };

                List<SkyScraperApiHub> hubResponses = new List<SkyScraperApiHub>();
                // Hub selection works as in GetProjectsInHub, except that several hubs with the
                // same name are allowed here and are tried in turn.
                if (string.IsNullOrEmpty(hubId))
                {
                    hubResponses = getMatchingHubs(hubId, hubName);
                    if (hubResponses == null || hubResponses.Count == 0)
                        throw new ApplicationException($"Unable to find any hubs matching criteria {hubName}-{(string.IsNullOrEmpty(hubId) ? "NO ID INPUT" : hubId)}");
                }
                else
                {
                    hubResponses.Add(new SkyScraperApiHub(hubId, hubName, region));
                }

                foreach (SkyScraperApiHub hub in hubResponses)
                {
                    RestSharp.IRestResponse l_requestResponse = null;
                    // A direct id lookup returns the first project that parses. A parse error is
                    // logged, and the loop moves on to the next hub.
                    if (!string.IsNullOrEmpty(projectId))
                    {
                        if (this._reqRespHelper.SendGETRequest("/project/v1/hubs/" + hub.Id + "/projects/" + projectId, accessToken, null, ref l_requestResponse))
                        {
                            // Note:  The data here is NOT the default report structure (hence one extra structure)
                            JObject projectJSON = (JObject)JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content)["data"];
                            try
                            {
                                string projectType = JSONUtils.LookupJSONValue(projectJSON, "attributes.extension.data.projectType", !projectJSON["id"].ToString().StartsWith("a."));
                                string scopes = JSONUtils.LookupJSONChildrenAsString(projectJSON, "attributes.scopes", !projectJSON["id"].ToString().StartsWith("a."));
                                return new SkyScraperApiProject(projectJSON["id"].ToString(), hub.Id, hub.Name, hub.Region,
                                    projectJSON["attributes"]["name"].ToString(),
                                    projectJSON["relationships"]["rootFolder"]["data"]["id"].ToString(),
                                    projectJSON["attributes"]["extension"]["type"].ToString(),
                                    projectType, scopes);
                            }
                            catch (Exception ex)
                            {
                                //  Note: on AdHoc projects the above fails with null values for root folder and type no clue why.
                                //  However, the hub details suffer from the same issue.
                                this._logExt.Error("Error reading BIM360 project in Hub: " + hubName + Environment.NewLine + "     Details: " + projectJSON.ToString(), ex);
                            }
                        }
                    }
                    else
                    {
                        // filter[name] is applied by the server, and the first result that parses
                        // is returned, even if more than one project shares the name.
                        if (this._reqRespHelper.SendGETRequest("/project/v1/hubs/" + hub.Id + "/projects", accessToken, parameters, ref l_requestResponse))
                        {

                            // Note:  The data here is NOT the default report structure (hence one extra structure)
                            JObject projectsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                            if (projectsJSON == null)
                            {
                                throw new ForgeApiException("Unable to parse response to get hubs: ", l_requestResponse);
                            }

                            foreach (JObject projectJSON in ((JArray)projectsJSON["data"]))
                            {
                                try
                                {
                                    string projectType = JSONUtils.LookupJSONValue(projectJSON, "attributes.extension.data.projectType", !projectJSON["id"].ToString().StartsWith("a."));
                                    string scopes = JSONUtils.LookupJSONChildrenAsString(projectJSON, "attributes.scopes", !projectJSON["id"].ToString().StartsWith("a."));
                                    return new SkyScraperApiProject(projectJSON["id"].ToString(), hub.Id, hub.Name, hub.Region,
                                        projectJSON["attributes"]["name"].ToString(),
                                        projectJSON["relationships"]["rootFolder"]["data"]["id"].ToString(),
                                        projectJSON["attributes"]["extension"]["type"].ToString(),
                                        projectType, scopes);
                                }
                                catch (Exception ex)
                                {
                                    //  Note: on AdHoc projects the above fails with null values for root folder and type no clue why.
                                    //  However, the hub details suffer from the same issue.
                                    this._logExt.Error("Error reading BIM360 project in Hub: " + hubName + Environment.NewLine + "     Details: " + projectJSON.ToString(), ex);
                                }
                            }
                            // When no result in this hub parses, the search moves on to the next
                            // candidate hub.
                            continue;
                        }
                        else
                            this._logExt.Warn(ResponseFormatter.FormatResponseShort("Loading of BIM360 projects for Hub " + hubName + " returned error: ", l_requestResponse));
                    }
                }

                // Null means no candidate hub returned a project that could be parsed. Request
                // failures are logged as warnings, not thrown.
                return null;
            }
            catch (Exception ex)
            {
                this._logExt.Error("Error while loading all BIM360 projects from Hub: " + hubName, ex);
            }
            return null;
        }

        /// <summary>
        /// Scans a project for "rvt" files using contents paging from depth 0 with an empty
        /// current-model set. Without a root folder it scans each top folder for this token's
        /// identifier; with one, it scans from the root. Errors are reported through
        /// errorsOccurred.
        /// </summary>
        public IList<SkyScraperApiModel> getRevitModelsInProject(SkyScraperApiProject a360Project, ref bool errorsOccurred)
        {
            //  This method is used from the legacy GetModelsInProjects.
            //  It is left around exclusively to support signing tools if/when they can handle pagination for large models.
            //  For Monitoring - use GetModelsInProject instead.

            BIM360Folders foldersUtils = GetFolderUtil();
            //  Load the full set of folders anyway just to keep our root folder details up to date & everything in 
            //  sync for intentional manual long syncs.
            if (string.IsNullOrEmpty(a360Project.RootFolder))
            {
                // Loading the top folders also fills a360Project.TopFolders, keyed by token
                // identifier, which the loop below reads.
                GetFolderUtil().EnsureTopFoldersLoaded(a360Project, true, true);
                IList<SkyScraperApiModel> subDocuments = new List<SkyScraperApiModel>();
                foreach (ForgeTopFolder folder in a360Project.TopFolders[_tokenDataAccess.TokenIdentifier])
                {
                    // Each top folder gets its own filter object. The scan type comes from
                    // SearchParameters defaults, because this path does not consult
                    // isSearchScanType.
                    SearchParameters searchParams = SearchParameters.getFilterByFileTypeContent(
                        "rvt",
                        new SearchParameters.SearchFolderDetails() { Id = folder.Id, Name = folder.Name });
                    foreach (var doc in GetModelsInProjectWithContents(a360Project, searchParams, foldersUtils, 0, new CurrentSkyscraperModels(), ref errorsOccurred))
                    {
                        subDocuments.Add(doc);
                    }
                }
                return subDocuments;
            }
            else
            {
                // Scanning from the root folder depends on the contents recursion (or a search
                // switch inside it) to reach every subfolder.
                SearchParameters searchParams = SearchParameters.getFilterByFileTypeContent(
                    "rvt",
                    new SearchParameters.SearchFolderDetails() { Id = a360Project.RootFolder, Name = "(root folder)" });
                IList<SkyScraperApiModel> documents = GetModelsInProjectWithContents(
                    a360Project, searchParams, foldersUtils, 0, new CurrentSkyscraperModels(), ref errorsOccurred);
                return documents;
            }
        }

        //  API Calls:  Models
        //  The task engine and the project utility call these without the current models.
        public bool GetModelsInProject(IList<SkyScraperApiModel> documents, SkyScraperApiProject project, ISearchParameters spIn) =>
            GetModelsInProject(documents, project, null, spIn);

        /// <summary>
        /// Overload without current models, so search scans build every model path the slow way
        /// instead of reusing known paths.
        /// </summary>
        public bool GetModelsInProjectWithPath(IList<SkyScraperApiModel> documents, SkyScraperApiProject project, ISearchParameters spIn, string[] folderPath) =>
            GetModelsInProjectWithPath(documents, project, spIn, folderPath, null);

        //  API Calls:  Models
        //  With integrated sync in the project that matches the GetModels from the base API class
        public bool GetModelsInProject(IList<SkyScraperApiModel> documents, SkyScraperApiProject project,
            CurrentSkyscraperModels currentModels, ISearchParameters spIn = null)
        {
            // Input checks throw before the try block, so these exceptions reach the caller
            // instead of being turned into a true return.
            if (project == null)
                throw new NullReferenceException($"Invalid project input in {project?.HubTypeFormatted()} get models function.");
            if (documents == null)
                throw new NullReferenceException($"Invalid project list input in {project.HubTypeFormatted()} get models function.");

            // Only the concrete SearchParameters type is accepted, because the scan below reads
            // and changes its folder fields.
            SearchParameters sp = spIn as SearchParameters;
            if (sp == null)
                throw new ApplicationException("Invalid search parameters for pathed scan!");

            // The depth limit is logged only for forced contents scans, where it decides when
            // subfolders switch to search.
            if (sp.ForceContentsSearch)
            {
                _logExt.Info(string.Format("Max Content Depth = {0}", _maxContentsDepthBeforeSearch));
            }
            bool errorsOccurred = false;

            try
            {
                BIM360Folders foldersUtils = GetFolderUtil();

                List<SkyScraperApiModel> documentsLoaded = null;
                SearchParameters searchParams = sp ?? SearchParameters.getDefaultScanTypes(project);
                // When a folder id or path is already set, only that folder is scanned. Otherwise
                // each top folder of the project is scanned in turn.
                if (!string.IsNullOrEmpty(searchParams.FolderId) || !string.IsNullOrEmpty(searchParams.FullFolderPath))
                {
                    if (this._connectionType == ConnectionType.Monitoring)
                        this._logExt.Info("INPUT FOLDER SCAN -- " + project.ToString());
                    //  scan the input folder for .rvt files ONLY
                    documentsLoaded = GetModelsInProjectWithContents(project, searchParams, foldersUtils, 0, currentModels, ref errorsOccurred);
                }
                else
                {
                    //  This information should already be set in the database monitoring store, so only
                    //  load it when it is missing.
                    foldersUtils.EnsureTopFoldersLoaded(project, true, true);

                    // TopFolders is read with this instance's token identifier, so each OAuth
                    // identity has its own list of top folders.
                    _logExt.Info(string.Format("Starting {0} scan of the the {1} top folders for oAuthId {2}: {3}",
                        project, project.TopFolders[_tokenDataAccess.TokenIdentifier].Count, _tokenDataAccess.PrintableInfo,
                        string.Join(",", project.TopFolders[_tokenDataAccess.TokenIdentifier].Select(x => x.Name))));

                    int topFolderIndex = 0;
                    // The first top folder's result list becomes documentsLoaded, and later
                    // folders are appended to it, so nothing is added to the caller's list until
                    // every folder has been scanned.
                    bool needsCreate = true;
                    //  scan all the top folders for .rvt files
                    foreach (var topFolder in project.TopFolders[_tokenDataAccess.TokenIdentifier])
                    {
                        topFolderIndex++;
                        // These assignments change the caller's search parameters object. After
                        // the loop it holds the values of the last top folder scanned.
                        searchParams.FolderId = topFolder.Id;
                        searchParams.FolderName = topFolder.Name;
                        searchParams.FullFolderPath = topFolder.Name;
                        var projectScanTime = DateTime.Now;
                        TimeSpan contentScanTime = TimeSpan.Zero;
                        _timeInSearch = TimeSpan.Zero;
                        // A top folder named "plans", in any letter case, is skipped entirely.
                        if (topFolder.Name.ToLower() == "plans")
                        {
                            this._logExt.Debug($"{topFolderIndex}/{project.TopFolders.Count} Skipping scan of plans folder.");
                            continue;
                        }
                        // The scan type is decided again for every top folder, so 429 responses
                        // seen on one folder can switch later folders to a different scan type.
                        searchParams.UseSearchApi = isSearchScanType(searchParams.FolderId, searchParams.ForceContentsSearch, searchParams.UseSearchApi);
                        if (this._connectionType == ConnectionType.Monitoring)
                            this._logExt.Info(string.Format("TOP FOLDER: {0}/{1} '{2}' {3} scan for Project '{4}' : FolderId '{5}'",
                                topFolderIndex, project.TopFolders.Count, topFolder.Name,
                                searchParams.UseSearchApi ? "SEARCH" : getContentsMessage(0, searchParams.ForceContentsSearch, true),
                                project, searchParams.FolderId));
                        int totalDocumentsFound = 0;
                        if (needsCreate)
                        {
                            documentsLoaded = GetModelsInProjectWithContents(
                                project, sp, foldersUtils, 0, currentModels, ref errorsOccurred);
                            needsCreate = false;
                            totalDocumentsFound = documentsLoaded.Count;
                        }
                        else
                        {
                            List<SkyScraperApiModel> newDocuments = GetModelsInProjectWithContents(
                                project, sp, foldersUtils, 0, currentModels, ref errorsOccurred);
                            totalDocumentsFound = newDocuments.Count;
                            documentsLoaded.AddRange(newDocuments);
                            // The count logged for a folder is the running total over all top
                            // folders scanned so far, not that folder's own count.
                            totalDocumentsFound = documentsLoaded.Count;
                        }

                        // Contents time is the total time minus the time spent in search. For
                        // example, 10 s in total with 4 s of search logs 6 s as contents time.
                        contentScanTime = (DateTime.Now - projectScanTime);
                        TimeSpan searchTime = contentScanTime - _timeInSearch;
                        if (this._connectionType == ConnectionType.Monitoring)
                            this._logExt.Info(string.Format("TOP FOLDER: {0}/{1} '{2}' Found {3} documents in project '{4}' scan. {5}  SCAN TIMES ContentsTime = {6}  SearchTime = {7} TotalTime = {8} SearchedPages = {9} LEVELS = {10}",
                                            topFolderIndex, project.TopFolders.Count, topFolder.Name, totalDocumentsFound, project, Environment.NewLine,
                                            DateTimeUtils.ToNiceString(searchTime), DateTimeUtils.ToNiceString(_timeInSearch), DateTimeUtils.ToNiceString(contentScanTime),
                                            _totalSearchedPages, _maxContentsDepthBeforeSearch));
                    }
                }

                // The caller's list gets documents only here. An exception during the scan skips
                // this step, so a failed call adds nothing and returns true.
                if (documentsLoaded != null)
                {
                    foreach (SkyScraperApiModel d in documentsLoaded)
                    {
                        documents.Add(d);
                    }
                }
                // The return value is true when errors occurred. Per-item and per-page failures
                // set it without stopping the scan.
                return errorsOccurred;
            }
            catch (Exception ex)
            {
                this._logExt.Error("Error getting " + project.HubTypeFormatted() + " models in project " + project, ex);
                return true;
            }
        }


        // Using Folder path 
        public bool GetModelsInProjectWithPath(IList<SkyScraperApiModel> documents,  SkyScraperApiProject project,
                                                ISearchParameters spIn, string[] folderPath, CurrentSkyscraperModels currentModels)
        {
            // These checks run before the try block, so bad input throws to the caller instead of
            // returning true.
            if (project == null)
                throw new NullReferenceException($"Invalid project input in {project?.HubTypeFormatted()} get models function.");
            if (documents == null)
                throw new NullReferenceException($"Invalid document list input in {project.HubTypeFormatted()} get models function.");
            if (spIn == null)
                throw new ApplicationException("NO inputted search parameters for pathed project scan!");

            SearchParameters sp = spIn as SearchParameters;
            if (sp == null)
                throw new ApplicationException("Invalid search parameters for pathed project scan!");

            bool errorsOccurred = false;
            int totalDocumentsFound = 0;
            // Becomes true only when the path resolves to a folder. If folderPath is null or
            // empty, nothing is scanned and the method returns false with documents unchanged.
            bool folderPathInfoSet = false;
            if (this._connectionType == ConnectionType.Monitoring)
                _logExt.Info($"Pathed scan:  {project.HubTypeFormatted()} models for project: {project} using path {folderPath.getPrintablePath()}");
            try
            {
                //  Get all the folder path info to search from.
                if (folderPath != null && folderPath.Length > 0)
                {
                    // The path lookup needs the root folder, so it is fetched from the project
                    // endpoint when missing. If it is still missing, only a debug line is logged
                    // and the lookup goes ahead anyway.
                    if (string.IsNullOrEmpty(project.RootFolder))
                    {
                        getProjectData(project);
                        if (string.IsNullOrEmpty(project.RootFolder))
                        {
                            _log.Debug("Unable to get root folder for project!");
                        }
                    }

                    // Item1 is the folder id and Item2 is its full path. A null tuple or empty id
                    // means the path was not found.
                    var findFolder = GetFolderUtil().FindFolderIdAndFullPathFromPath(project, folderPath);
                    if (String.IsNullOrEmpty(findFolder?.Item1))
                    {
                        _logExt.Warn($"Unable to find folder path: {folderPath.getPrintablePath()}.  Check permissions on the entire folder path then check that the full path is in the project. {Environment.NewLine}" +
                            $"  All accessible folders will be searched in the project {project}");
                        // When the path cannot be resolved, the whole project is scanned with the
                        // same parameters. Those documents go straight into the caller's list and
                        // keep their full paths, because no relative-path adjustment runs on them.
                        errorsOccurred = GetModelsInProject(documents, project, currentModels, sp);
                    }
                    else
                    {
                        //  NOTE URN is: p.a360://{projectid}/{matchedFolder}/ plus the downloaded model guid.
                        sp.SetFolder(findFolder.Item1, Path.GetFileName(findFolder.Item2), findFolder.Item2);
                        // The last segment of the resolved path becomes the folder name, and the
                        // whole path becomes FullFolderPath, which AdjustFullFolderPathToRelative
                        // later removes from each model's path.
                        folderPathInfoSet = true;
                    }
                }

                // Only a resolved path reaches this scan, so the fallback above and this block
                // never both run.
                if (folderPathInfoSet)
                {
                    //  Get contents instead of using search - typically the input will be very specific
                    //  so search isn't necessary.
                    var projectScanTime = DateTime.Now;
                    TimeSpan contentScanTime = TimeSpan.Zero;
                    _timeInSearch = TimeSpan.Zero;
                    // The scan type for the resolved folder is chosen through the shared switch
                    // helper, just as for top folders.
                    sp.UseSearchApi = isSearchScanType(sp.FolderId, sp.ForceContentsSearch, sp.UseSearchApi);
                    if (this._connectionType == ConnectionType.Monitoring)
                        this._logExt.Info($"PATHED {(sp.UseSearchApi ? "SEARCH" : "CONTENT")} scan for {project} starting from '{sp.FolderName}({sp.FolderId})'.");
                    // The pathed scan starts at depth 0 from the resolved folder, so the depth
                    // limit for forced contents scans counts from there.
                    var docs = GetModelsInProjectWithContents(project, sp, GetFolderUtil(), 0, currentModels, ref errorsOccurred);
                    contentScanTime = (DateTime.Now - projectScanTime);
                    TimeSpan searchTime = contentScanTime - _timeInSearch;
                    if (this._connectionType == ConnectionType.Monitoring)
                        this._logExt.Info($"PATHED {(sp.UseSearchApi ? "SEARCH" : "CONTENT")} scan: Found {docs.Count} documents in project '{project}' scan. {Environment.NewLine} " +
                            $"\tSCAN TIMES ContentsTime={DateTimeUtils.ToNiceString(searchTime)}  SearchTime={DateTimeUtils.ToNiceString(_timeInSearch)} TotalTime={DateTimeUtils.ToNiceString(contentScanTime)} SearchedPages={_totalSearchedPages} LEVELS={_maxContentsDepthBeforeSearch}");
                    foreach (SkyScraperApiModel doc in docs)
                    {
                        // Unless full paths were asked for, each model's folder path is made
                        // relative to the requested folder before it is added.
                        if (!sp.FullFolderPathScanning)
                            AdjustFullFolderPathToRelative(sp, doc);
                        documents.Add(doc);
                    }
                }



                _logExt.Debug($"Completed getting {project.HubTypeFormatted()} documents for {project}");
                // Pages and items that failed are reflected in errorsOccurred, so a normal return
                // can still report true.
                return errorsOccurred;
            }
            catch (Exception ex)
            {
                this._logExt.Error($"Uncaught error getting {project.HubTypeFormatted()} models for project for {project}", ex);
                return true;
            }
        }


        /// <summary>
        /// Recursive scan of one folder. It pages through the folder's contents, adds validated
        /// documents (the newer entry replaces a duplicate) and goes into subfolders at depth + 1
        /// when IncludeSubfolders is set. A folder flagged for search is handed to
        /// GetModelsInProjectWithSearch at once.
        /// </summary>
        private List<SkyScraperApiModel> GetModelsInProjectWithContents(
            SkyScraperApiProject a360Project,
            SearchParameters searchParams,
            BIM360Folders foldersFound,
            int depth,
            CurrentSkyscraperModels currentModels,
            ref bool errorsOccurred)
        {
            List<SkyScraperApiModel> documents = new List<SkyScraperApiModel>();

            // Validate folder details
            populateFolderDetails(a360Project, searchParams, foldersFound);
            // These values are read after populateFolderDetails has run the folder validator,
            // which may fill in missing folder details on searchParams.
            string currentFolderId = searchParams.FolderId;
            string currentFolderName = searchParams.FolderName;

            try
            {
                // Search mode returns the search result directly. Children created below with
                // UseSearchApi set therefore arrive here and leave the contents path.
                if (searchParams.UseSearchApi)
                {
                    return GetModelsInProjectWithSearch(a360Project, searchParams, foldersFound, currentModels, ref errorsOccurred);
                }

                string invalidSearchDetails = "Unknown";
                // An invalid filter gives an empty list for this folder without setting
                // errorsOccurred, and the filter's file types are logged.
                if (!searchParams.IsValidFilter(out invalidSearchDetails))
                {
                    _logExt.Warn("Invalid search parameters passed into BIM360 API.  Details: " + invalidSearchDetails);
                    searchParams.PrintFileTypes(_log.Info);
                    return documents;
                }

                if (this._connectionType == ConnectionType.Monitoring)
                    this._logExt.Info(string.Format("{0} Scan for {1} models in folder '{2}'.", getContentsMessage(depth, searchParams.ForceContentsSearch), a360Project, searchParams.FullFolderPath));

                bool loadMore = true;
                string nextHref = string.Empty;
                IRestResponse requestResponse = null;

                //  Must be in the loop to ensure access token is current
                string accessToken = "";	// This is not as needed but adding so I still get a ProtocolError response
                int totalCount = 0;
                // The token is fetched again for every page, so a long recursive scan refreshes a
                // token that expires partway through.
                do
                {
                    try
                    {
                        // A token failure stops this folder, returns the documents gathered so far
                        // and marks the scan as errored. Parent folders go on with their own
                        // loops.
                        accessToken = getAccessToken();
                    }
                    catch (Exception ex)
                    {
                        _log.Warn($"ACCESS TOKEN ERROR - {ex.GetType()} : {ex.Message}");
                        errorsOccurred = true;
                        return documents;
                    }

                    // The first page uses the folder's contents path. Later pages follow the next
                    // link taken from the previous response.
                    if (this._reqRespHelper.SendGETRequest(string.IsNullOrEmpty(nextHref) ? "/data/v1/projects/" + a360Project.Id + "/folders/" + currentFolderId + "/contents" : nextHref, accessToken, null, ref requestResponse))
                    {
                        JObject itemsJSON = JsonConvert.DeserializeObject<JObject>(requestResponse.Content);
                        if (itemsJSON == null)
                        {
                            throw new ForgeApiException("Unable to parse response to get folder contents: ", requestResponse);
                        }
                        // loadMore is decided before the items are processed, so an exception
                        // while reading items still leaves the paging state correct.
                        loadMore = JSONUtils.getHREFNext(ref nextHref, itemsJSON, "next.href");

                        JToken dataTop = itemsJSON["data"];
                        if (dataTop == null)
                        {
                            throw new ForgeApiException("Unable to parse 'data' returned from BIM360 search api");
                        }
                        else
                        {
                            _logExt.Debug($"{getContentsMessage(depth, searchParams.ForceContentsSearch)} Scan {totalCount} found {dataTop.Count()} items.");
                            ++this._counter;
                            // Each item on the page has its own try block, so one bad item is
                            // logged and skipped without losing the rest of the page.
                            foreach (JObject itemJSON in (JArray)itemsJSON["data"])
                            {
                                try
                                {
                                    // The item's tip version is looked up in the page's included
                                    // array and handed to the parser together with the item.
                                    JObject itemTipVersionJSON = BIM360JSONHelper.GetAssociateTipVersion(itemJSON, (JArray)itemsJSON["included"]);
                                    ItemJSONParser itemParser = new ItemJSONParserCreator(ItemJSONParserBuilder.GetBuilder(itemJSON, itemTipVersionJSON,
                                                                a360Project.IsBIM360Docs()).SetUseDetailsForModelName(UseDetailsForModelName)).GetParser();

                                    if (itemParser.IsDocument)
                                    {
                                        // Documents that fail contents validation are skipped
                                        // without marking an error.
                                        if (!JsonValidator.CanProcessContentsDocument(new ValidationDetails(itemParser, a360Project, searchParams), _logExt))
                                            continue;

                                        if (searchParams.PopulateProjectVersion)
                                        {
                                            GetRevitVersionLookupUtil().populateProjectRevitVersion(a360Project, itemParser);
                                        }

                                        // When a matching document is already in this folder's
                                        // list, the older entry is removed and the newly parsed
                                        // one is added. The item seen later wins, and the warning
                                        // shows both versions.
                                        FindExistingDoc existingMatchedDoc = new FindExistingDoc(itemParser.FindExisting(documents), itemParser, _logExt);
                                        if (existingMatchedDoc.ExistingDoc != null)
                                        {
                                            _logExt.Warn($"Found duplicated model Ids for '{itemParser.Name}' ({ItemJSONParser.GetMatchingItemsString(existingMatchedDoc.ExistingDocMatchingType)}) " +
                                                $"using the newest location one with a higher Version: {itemParser.VersionNumber} than existing version {existingMatchedDoc.ExistingDoc.Version}");
                                            documents.Remove(existingMatchedDoc.ExistingDoc);
                                        }

                                        // Models are built with the folder being scanned and its
                                        // FullFolderPath, so the path reflects where the contents
                                        // walk found the file.
                                        BIM360ModelCreator builder = new BIM360ModelCreator(itemParser.GetModelBuilder(
                                                            a360Project.Id, currentFolderId, searchParams.FullFolderPath));

                                        documents.Add(builder.GetModel());
                                    }
                                    else if (itemParser.IsFolder && searchParams.IncludeSubfolders)
                                    {
                                        // The child copies the current parameters and adds the
                                        // folder name to the path. It switches to search only when
                                        // the contents scan is forced and the current depth has
                                        // reached the limit: with a limit of 3, folders at depths
                                        // 0 to 3 are read by contents and their subfolders at
                                        // depth 4 are searched.
                                        SearchParameters newSearchParams = new SearchParameters(searchParams)
                                        {
                                            FullFolderPath = Path.Combine(searchParams.FullFolderPath, JSONUtils.LookupJSONValue(itemJSON, "attributes.name", true)),
                                            FolderId = itemJSON["id"].ToString(),
                                            FolderName = JSONUtils.LookupJSONValue(itemJSON, "attributes.name", true),
                                            UseSearchApi = (searchParams.ForceContentsSearch && !(depth < _maxContentsDepthBeforeSearch))
                                        };
                                        if ((depth >= _maxContentsDepthBeforeSearch) && searchParams.ForceContentsSearch)
                                        {
                                            _logExt.Info(string.Format("Max depth {0} reached, switching to search api for {1} in {2}.", depth, newSearchParams.FullFolderPath, a360Project));
                                        }
                                        // Child results are appended after the recursion returns.
                                        // A failure inside the child shows up only through
                                        // errorsOccurred.
                                        documents.AddRange(GetModelsInProjectWithContents(a360Project, newSearchParams, foldersFound, depth + 1, currentModels, ref errorsOccurred));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Item failures count as scan errors only in Monitoring mode.
                                    // In Tasks mode they are only logged.
                                    if (this._connectionType == ConnectionType.Monitoring)
                                        errorsOccurred = true;
                                    this._logExt.Warn($"Exception while reading item in folder: {currentFolderName}: {itemJSON.ToString()} skipping!", ex);
                                }
                            }
                        }

                    }
                    else
                    {
                        // A 429 response is recorded in the shared switch helper, which can change
                        // the scan type chosen for later folders.
                        if ((int)requestResponse.StatusCode == HTTPClientRequestConsts.HTTPStatusCode429 && _scanSwitchHelper != null)
                        {
                            _scanSwitchHelper.Add429Call();
                        }
                        errorsOccurred = true;
                        // Any failed page ends this folder's paging. Documents from earlier pages
                        // are still returned, and the error is flagged.
                        loadMore = false;
                    }
                    totalCount++;

                } while (loadMore);

                // Unlike the project loop, this loop has no page cap of its own; the count is only
                // compared against 549 afterwards for this warning.
                if (totalCount > 549)
                {
                    _log.Warn($"Page count {totalCount} is too large, something is wrong with BIM360 API.");
                }

            }
            catch (Exception ex)
            {
                // Unexpected failures, such as an unparsable response, end this folder with the
                // documents gathered so far and an error flag.
                errorsOccurred = true;

                this._logExt.Error("Error while getting " + a360Project.HubTypeFormatted() + " documents from Folder: " + currentFolderName, ex);
            }

            return documents;
        }

        private List<SkyScraperApiModel> GetModelsInProjectWithSearch(SkyScraperApiProject a360Project,
            SearchParameters searchParams, BIM360Folders foldersFound, CurrentSkyscraperModels currentModels, ref bool errorsOccurred)
        {
            // Documents gathered from every page of this search. The page-limit fallback below
            // replaces them with a contents scan result.
            List<SkyScraperApiModel> documents = new List<SkyScraperApiModel>();

            // Maps a folder id to its resolved full path for this search only, so items that share
            // a folder need just one full-path lookup.
            ConcurrentDictionary<string, string> idToFullPaths = new ConcurrentDictionary<string, string>();
            // Passed both to the full-path lookups and to GetSize as its response cache, and
            // shared by all items of this search.
            ConcurrentDictionary<string, string> b360FolderIdtoPaths = new ConcurrentDictionary<string, string>();

            IRestResponse requestResponse = null;
            int totalCount = 0;

            // Records deleted items and folders for this search only. Its summary is logged when
            // the method ends.
            BIM360ProjectSearchCache searchCache = new BIM360ProjectSearchCache();

            try
            {
                string folderName = searchParams.FolderName;
                string folderId = searchParams.FolderId;
                string accessToken = "";
                bool loadMore = true;
                string nextHref = "";
                // The search endpoint always covers subfolders, so this flag cannot be honoured
                // here and only a warning is logged.
                if (!searchParams.IncludeSubfolders)
                    _logExt.Warn($"Include subfolders is not set but BIM360 search api requires include subfolders!");
                string invalidSearchDetails = "Unknown";
                // An invalid filter returns an empty list without setting errorsOccurred.
                if (!searchParams.IsValidFilter(out invalidSearchDetails))
                {
                    _logExt.Warn($"Search parameters are invalid. Returning accumulated documents. Details: {invalidSearchDetails}");
                    return documents;
                }
                // The start message is logged only for full-property searches in Monitoring mode.
                if (searchParams.FullFieldPopulate)
                {
                    if (this._connectionType == ConnectionType.Monitoring)
                        _logExt.Info($"SEARCH Scan for {a360Project} models in folder '{searchParams.FullFolderPath}' with full property search ({_maxPageScanCount}).");
                    else
                    {
                        if (this._connectionType == ConnectionType.Monitoring)
                            _logExt.Info($"SEARCH Scan for {a360Project} models in folder '{searchParams.FullFolderPath}' ({_maxPageScanCount}).");
                    }

                }

                //  LOOP PAGES
                DateTime searchTime = DateTime.Now;
                // The token is fetched again on every page, so a long search refreshes an expired
                // token between pages.
                while (loadMore)
                {
                    try
                    {
                        accessToken = getAccessToken();
                    }
                    catch (Exception ex)
                    {
                        _log.Debug($"ACCESS TOKEN ERROR - {ex.GetType()} : {ex.Message}");
                        errorsOccurred = true;
                        return documents;
                    }

                    // Filters are sent only with the first request. Later pages use the next link,
                    // which is sent without extra query parameters.
                    if (!_reqRespHelper.SendGETRequest(
                            string.IsNullOrEmpty(nextHref) ?
                                    "/data/v1/projects/" + a360Project.Id + "/folders/" + folderId + "/search" :
                                    nextHref,
                            accessToken, string.IsNullOrEmpty(nextHref) ? searchParams.GetFilters() : null, ref requestResponse))
                    {
                        // A 429 is recorded before the exception is thrown. The outer catch then
                        // flags an error and returns the documents from earlier pages.
                        if ((int)requestResponse.StatusCode == HTTPClientRequestConsts.HTTPStatusCode429 && _scanSwitchHelper != null)
                        {
                            _logExt.Warn($"SEARCH Scan for {a360Project} models in folder '{searchParams.FullFolderPath}' added a 429 to our rolling count.");
                            _scanSwitchHelper.Add429Call();
                        }

                        throw new ForgeApiException("Unable to get " + a360Project.HubTypeFormatted() + " documents from Project: " + a360Project +
                                ResponseFormatter.FormatResponseMinimum("Response Details:", requestResponse));
                    }

                    // Increment counter for debugging purposes
                    ++this._counter;

                    // A body that does not parse throws into the outer catch, ending the search
                    // with the documents collected so far.
                    JObject itemsJSON = JsonConvert.DeserializeObject<JObject>(requestResponse.Content);
                    if (itemsJSON == null)
                    {
                        throw new ForgeApiException("Unable to parse response to search folder contents: ", requestResponse);
                    }

                    //Paging support https://forge.autodesk.com/blog/new-pagination-function-and-default-limit-data-api-endpoints

                    loadMore = JSONUtils.getHREFNext(ref nextHref, itemsJSON, "next.href");
                    // The next link is read before the page's items are processed. A log line for
                    // the last page appears only when the search ran past two pages.
                    if (!loadMore)
                    {
                        if (totalCount > 2)
                            ILogExtensions.DebugExt(_logExt, $"FOLDER '{searchParams.FullFolderPath}' SEARCH on page {totalCount} (LAST PAGE).");
                    }
                    else
                    {
                        ILogExtensions.DebugExt(_logExt, $"FOLDER '{searchParams.FullFolderPath}' SEARCH on page {totalCount} (NEXT PAGE={nextHref}).");
                    }


                    // Set the total search pages
                    long approximatePageCount;
                    // When the field is missing, the lookup default is 1; when parsing fails, the
                    // count becomes 0, which never meets the threshold.
                    long.TryParse(JSONUtils.LookupJSONValueNum(itemsJSON, "meta.approximateNumberOfPages", 1, false), out approximatePageCount);
                    // With _maxPageScanCount 49, this fires when page index 49 is reached, the
                    // reported page count is at least 48 and more pages remain. The documents from
                    // the earlier 49 pages are dropped, and the folder is rescanned by contents
                    // from depth 0.
                    if (approximatePageCount >= _maxPageScanCount - 1 && totalCount == _maxPageScanCount && loadMore)
                    {
                        _timeInSearch += (DateTime.Now - searchTime);
                        searchTime = DateTime.Now;
                        // The restart keeps the original folder and filters but forces a contents
                        // scan. Inside it, folders deeper than _maxContentsDepthBeforeSearch
                        // return to search.
                        SearchParameters modSearchParams = new SearchParameters(searchParams)
                        {
                            FullFolderPath = searchParams.FullFolderPath,
                            FolderId = folderId,
                            FolderName = folderName,
                            UseSearchApi = false,
                            ForceContentsSearch = true,
                        };
                        // The warning shows the reported page count when it reached the limit, or
                        // else the number of pages read.
                        if (approximatePageCount >= _maxPageScanCount)
                        {
                            _logExt.Warn(string.Format("!!! SEARCH results approximate Page Count ({0}) is greater than {1} for {2}",
                                approximatePageCount, _maxPageScanCount - 1, searchParams.FullFolderPath));
                        }
                        else
                        {
                            _logExt.Warn(String.Format("!!! SEARCH results Page Count ({0}) is greater than {1} for {2}",
                                totalCount, _maxPageScanCount, searchParams.FullFolderPath));
                        }

                        _logExt.Warn(String.Format("!!! Scan via search will miss the final documents so we will scan by folder content depth {0} instead.",
                            _maxContentsDepthBeforeSearch));

                        // Need to run the GetModelsInProjectWithContents
                        return GetModelsInProjectWithContents(a360Project, modSearchParams, foldersFound, 0, currentModels, ref errorsOccurred);
                    }

                    //  SEARCH RESULTS
                    foreach (JObject itemJSON in (JArray)itemsJSON["data"])
                    {
                        try
                        {
                            // Unlike the contents scan, the search result is the version and the
                            // item is found in included, so the two are passed to the parser
                            // builder in the opposite order.
                            JObject tipVersionJSON = BIM360JSONHelper.GetAssociateItem(itemJSON, (JArray)itemsJSON["included"]);
                            ItemJSONParser itemParser = new ItemJSONParserCreator(ItemJSONParserBuilder.GetBuilder(tipVersionJSON,
                                        itemJSON, a360Project.IsBIM360Docs()).SetUseDetailsForModelName(UseDetailsForModelName)).GetParser();
                            //  PreValidation to reduce the number of objects we will be parsing to validate
                            if (JsonValidator.IsDeletedOrInDeletedFolder(new ValidationDetails(itemParser, a360Project, searchParams), searchCache, _deletedItemsCache, _logExt))
                                continue;

                            // Acc allows sub files and folders so we need a more thorough check
                            // Monitoring adds additional restrictions
                            if ((this._connectionType == ConnectionType.Monitoring) && !JsonValidator.CanProcessUploadedDocument(new ValidationDetails(itemParser, a360Project, searchParams), _logExt))
                                continue;

                            //  Skip over any items that are newly uploaded to APS container and have not been processed for viewable
                            //  Or any error'd out svf outputs containing a viewable guid
                            if ((this._connectionType == ConnectionType.Monitoring) && itemParser.IsViewable)
                                continue;

                            // The three Monitoring-only filters skip documents that fail the
                            // upload validation, items still marked viewable, and Revit documents
                            // of another kind. Tasks-mode searches keep them all.
                            if ((this._connectionType == ConnectionType.Monitoring) && 
                                    JsonValidator.IsADifferentTypeOfRevitDocument(new ValidationDetails(itemParser, a360Project, searchParams), _logExt))
                                continue;

                            //  Add support for 1 duplicated sk model from object storage data
                            //  First type is lookup through the link to the TIP Version linked to the item
                            FindExistingDoc existingMatchedDoc = new FindExistingDoc(itemParser.FindExisting(documents), itemParser, _logExt);
                            // Items that match more than one document already collected are
                            // skipped, as are items whose existing match is already the latest.
                            if (existingMatchedDoc.HasTooManyExistingDoc())
                                continue;

                            if (existingMatchedDoc.ExistingDocIsLatest())
                                continue;

                            // A path known from the current models saves the slow full-path
                            // lookup. Without current models, or without a match, fullPath is
                            // null.
                            string fullPath = currentModels?.GetFullPath(itemParser);
                            // The slow path runs when full field population is requested or no
                            // path is known, and only after validation, so rejected items cost no
                            // extra requests.
                            bool populateSlow = searchParams.FullFieldPopulate || string.IsNullOrEmpty(fullPath);
                            //  Do the extra requests to populate the folder path AFTER the validation stuff above
                            //  This will save a lot of calls to the APIs (Sometimes) that help speed up the push down.
                            if (populateSlow)
                            {
                                // The full path is resolved once per folder id during this search
                                // and then reused for every other item in that folder.
                                if (!idToFullPaths.TryGetValue(itemParser.FolderId, out fullPath))
                                {
                                    fullPath = GetFullPathUtils().GetFullPath(new FullPathDetails(itemParser, a360Project, searchParams.FullFolderPath, b360FolderIdtoPaths), searchCache, _deletedItemsCache, GetFolderUtil(), fullFolderPathScanning: true);
                                    idToFullPaths[itemParser.FolderId] = fullPath;
                                    
                                }

                                // A path that still contains a GUID means some parent folder could
                                // not be resolved by name. The item is recorded as deleted and
                                // skipped.
                                if (fullPath.ContainsGuid())
                                {
                                    
                                    searchCache.AddDeleted($"{itemParser.Name}({itemParser.Id})", true);
                                    _logExt.Debug($"One of the parent folders {fullPath} is deleted for file : {itemParser.Name}.  Skipping...");
                                    continue;
                                }

                            }

                            // An existing match that is not the latest is removed, so the newer
                            // version found by this search takes its place.
                            if (existingMatchedDoc.ExistingDoc != null)
                            {
                                _logExt.Warn($"Found duplicated model Ids for '{itemParser.Name}' ({ItemJSONParser.GetMatchingItemsString(existingMatchedDoc.ExistingDocMatchingType)}) " +
                                    $"using the newest location one with a higher Version: {itemParser.VersionNumber} than existing version {existingMatchedDoc.ExistingDoc.Version}");
                                documents.Remove(existingMatchedDoc.ExistingDoc);
                            }

                            //  Add support for 2nd duplicated sk model from sk database data
                            SkyScraperApiModel matchedOldModel = currentModels?.GetMatchedModel(itemParser);
                            // The size of the matched stored model is carried over when there is
                            // one; otherwise the builder gets "0".
                            BIM360ModelCreator builder = new BIM360ModelCreator(itemParser.GetModelBuilder(
                                                a360Project.Id, itemParser.FolderId, fullPath, matchedOldModel != null ?  matchedOldModel.Size : "0"));

                            SkyScraperApiModel skyModel = builder.GetModel();
                            // A direct size lookup happens only when current models are given, the
                            // stored model has no size and the API item has no size either.
                            if (currentModels != null && currentModels.HasNoSize(itemParser) && string.IsNullOrEmpty(itemParser.Size))
                            {
                                _logExt.Info(string.Format("No size in the current model {0}.  Setting size from BIM360 API.", itemParser.Name));
                                skyModel.SetSizeL(GetSize(skyModel.Urn, skyModel.Name, skyModel.ProjectId, b360FolderIdtoPaths));
                            }

                            if (searchParams.PopulateProjectVersion)
                            {
                                GetRevitVersionLookupUtil().populateProjectRevitVersion(a360Project, itemParser);
                            }

                            documents.Add(skyModel);
                        }
                        catch
                        {
                            // Item failures count as errors only in Monitoring mode, and the item
                            // is skipped.
                            if (this._connectionType == ConnectionType.Monitoring)
                                errorsOccurred = true;
                            _logExt.Warn("Exception while reading item in  '{folderName}' : {tipVersionJSON.ToString()}. Details: {ex.GetType()} : {ex.Message}. Skipping!");
                        }
                    }

                    // Add to the total search page count
                    totalCount++;
                }
                // Search time and page count are added only when the loop ends normally. The early
                // restart adds its time before switching, and exceptions skip both updates.
                _timeInSearch += DateTime.Now - searchTime;
                _totalSearchedPages += totalCount;

            }
            catch (Exception ex)
            {
                errorsOccurred = true;
                _logExt.Error($"Uncaught error while getting '{a360Project.HubTypeFormatted()}' documents " +
                    $"from Project: {a360Project}. Details: {ex.GetType()} : {ex.Message}");
            }

            // The search summary is logged on every path except the early returns for invalid
            // filters, token failures and the switch to contents.
            searchCache?.LogSearchDetails($"Search Summary for {a360Project.Name} FOLDER '{searchParams.FullFolderPath}' (Total Pages = {totalCount})", searchParams.Filter);
            return documents;
        }
        /// <summary>
        /// Chooses between search and contents for a folder. The shared helper decides when it
        /// exists. Without it, a forced contents scan gives false, and otherwise the caller's
        /// original choice is kept.
        /// </summary>
        private bool isSearchScanType(string folderId, bool forceContentScan, bool originalScanType)
        {
            if (_scanSwitchHelper != null)
            {
                return _scanSwitchHelper.GetScanType(folderId, forceContentScan);
            }

            // fallback is to return original scan type if opposite
            if (!forceContentScan)
            {
                return originalScanType;
            }
            // Default to content scan
            return false;
        }

        private void populateFolderDetails(SkyScraperApiProject a360Project, SearchParameters searchParams, BIM360Folders foldersFound)
        {
            // Add some folder validation where the information is missing.  If we call the getProjectData the
            // problem is that we won't get the target folder if we don't already have the root folder.
            // That is the effect of the null folder id above
            var validator = new ValidationFolderDetails(a360Project, searchParams);
            // The token identifier picks which set of top folders the validator checks folder
            // details against.
            validator.Validate(_tokenDataAccess.TokenIdentifier, foldersFound);
        }

        /// <summary>
        /// Fills project.RootFolder from the project endpoint. It does nothing when the project or
        /// hub id is empty, and only logs failures, so callers must check RootFolder again
        /// afterwards.
        /// </summary>
        private void getProjectData(SkyScraperApiProject project)
        {
            try
            {
                if (string.IsNullOrEmpty(project.Id)) return;
                if (string.IsNullOrEmpty(project.HubId)) return;

                string accessToken = this.getAccessToken();

                RestSharp.IRestResponse l_requestResponse = null;
                if (this._reqRespHelper.SendGETRequest("/project/v1/hubs/" + project.HubId + "/projects/" + project.Id, accessToken, null, ref l_requestResponse))
                {
                    // Note:  The data here is NOT the default report structure (hence one extra structure)
                    JObject projectJson = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    // A missing rootFolder path sets RootFolder to whatever the lookup returns for
                    // a missing value; the caller checks it with IsNullOrEmpty.
                    project.RootFolder = JSONUtils.LookupJSONValue(projectJson, "data.relationships.rootFolder.data.id", false);
                }
                else
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting Project Data for BIM360 item " + project + " returned error: ", l_requestResponse));
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 item for PathInProject: " + project, ex);
            }
            return;
        }

        //  API Calls:  Models
        public bool GetModelsInProjects(IList<SkyScraperApiModel> documents, IList<SkyScraperApiProject> projects)
        {
            //  This method is no longer used by monitoring, but I left it in place to recreate the old
            //  version paginated versions of the code.
            if (projects == null)
                throw new NullReferenceException($"Invalid project list input in BIM360 get models function.");
            // Documents already in the list are kept; the warning only reports how many there
            // were.
            if (documents == null)
                throw new NullReferenceException($"Invalid document list input in BIM360 get models function.");
            if (documents.Count > 0)
                this._logExt.Warn(documents.Count.ToString() + " documents passed into the GetModelsInProjects function.");

            try
            {
                // A token failure before any project is scanned returns true with no requests
                // made.
                this.getAccessToken();
            }
            catch
            {
                return true;
            }

            bool errorsOccurred = false;
            for (int i = 0; i < projects.Count; i++)
            {
                _logExt.Info("Getting Models in Project (" + (i + 1) + "/" + projects.Count + "): " + projects[i]);
                try
                {
                    // getRevitModelsInProject shares errorsOccurred across all projects, so one
                    // failing project makes the overall result true.
                    foreach (SkyScraperApiModel d in getRevitModelsInProject(projects[i], ref errorsOccurred))
                    {
                        documents.Add(d);
                    }
                    _logExt.Debug("Completed getting BIM360 models in project " + projects[i]);
                }
                catch (Exception ex)
                {
                    _logExt.Error("Uncaught error while getting models in BIM360 project: " + projects[i], ex);
                    // An exception from one project stops the whole run. Documents from earlier
                    // projects stay in the caller's list.
                    return true;
                }
            }
            return errorsOccurred;
        }

        /// <summary>
        /// Finds the Revit version of a project by searching a folder for rvt items and returning
        /// the first non-empty version reported by the lookup helper. It returns an empty string
        /// when none is found or on error.
        /// </summary>
        internal string GetProjectVersion(string projectId, string folderId)
        {
            IRestResponse requestResponse = null;
            try
            {
                string accessToken = this.getAccessToken();
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"filter[fileType]", "rvt"}
                };
                // Only the first search page is read; no next links are followed.
                if (this._reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/folders/" + folderId + "/search", accessToken, parameters, ref requestResponse))
                {
                    JObject itemsJSON = JsonConvert.DeserializeObject<JObject>(requestResponse.Content);
                    if (itemsJSON == null)
                    {
                        throw new ForgeApiException("Unable to parse response to get folder contents: ", requestResponse);
                    }
                    JArray dataTop = (JArray)itemsJSON["data"];
                    if (dataTop == null)
                    {
                        throw new ForgeApiException(
                             ResponseFormatter.FormatResponseShort("Loading of models for project " + projectId + " returned error: ", requestResponse));
                    }
                    else
                    {
                        foreach (JObject itemJSON in dataTop)
                        {
                            string derivativeId = JSONUtils.LookupJSONValue(itemJSON, "relationships.derivatives.data.id", false);
                            string storageLocation = JSONUtils.LookupJSONValue(itemJSON, "relationships.storage.meta.link.href", false);
                            string name = JSONUtils.LookupJSONValue(itemJSON, "displayName", false);
                            // Items without a derivatives id are skipped, because the version
                            // lookup needs it.
                            if (!string.IsNullOrEmpty(derivativeId))
                            {
                                string version = GetRevitVersionLookupUtil().GetRevitVersionForDocument(derivativeId, storageLocation, name);
                                if (!string.IsNullOrEmpty(version))
                                    return version;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                _logExt.Error("Uncaught error while getting revit version for project: " + projectId, ex);
            }
            return "";
        }

        //  API Calls:  Models
        public long GetSize(string itemId, string itemName, string projectId, ConcurrentDictionary<string, string> itemIdToResponse)
        {
            // The size stays 0 unless a storage lookup produces one, so 0 is also the result on
            // any error.
            long storageSize = 0;
            string content = "";
            try
            {
                string accessToken = this.getAccessToken();
                BIM360Storage storageUtils = new BIM360Storage(new Func<string>(this.getAccessToken), this._reqRespHelper, this._logExt);

                // A response already cached for this item is used instead of a new request. Each
                // response fetched here is cached under the item id.
                if (!itemIdToResponse.TryGetValue(itemId, out content))
                {
                    IRestResponse requestResponse = null;
                    if (!this._reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/items/" + itemId, accessToken, null, ref requestResponse))
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting Size for BIM360 item " + itemName + " returned error: ", requestResponse));
                    // The body is kept even when the request failed, so the parse below works on
                    // the error body and the catch can log it.
                    content = requestResponse.Content;
                }

                JObject itemJson = JsonConvert.DeserializeObject<JObject>(content);
                itemIdToResponse[itemId] = content;

                JArray includedArray = itemJson.Value<JArray>("included");
                // Exactly one included entry is expected. For example, an item response whose
                // included array holds two versions throws here and ends with size 0.
                if (includedArray == null || includedArray.Count != 1)
                {
                    throw new ApplicationException("Unable to parse 'included' returned from BIM360 item api");
                }
                Tuple<string, long> storageInformation = null;
                JObject included = (JObject)includedArray.First;
                if (included == null)
                {
                    throw new ApplicationException("Unable to parse 'included' returned from BIM360 api");
                }
                string storageLocation = JSONUtils.LookupJSONValue(included, "relationships.storage.meta.link.href", false);
                storageInformation = new Tuple<string, long>(storageLocation, 0);
                // When the included entry has no storage link, the storage helper is asked to find
                // the location from the raw item response. It may also return a size.
                if (string.IsNullOrEmpty(storageLocation))
                {
                    storageInformation = storageUtils.GetStorageLocation(content, itemId, itemName, projectId);
                    storageLocation = storageInformation.Item1;
                }
                if (string.IsNullOrEmpty(storageLocation))
                {
                    throw new ForgeApiException("No storage location found in JSON for model : " + itemName);
                }

                // The storage location is normalised before it is used for the bucket size lookup.
                storageLocation = storageLocation.FormatStorageLocation();

                if (storageSize == 0)
                    storageSize = storageInformation.Item2;
                // The object storage bucket is asked only when no size came from the storage
                // lookup.
                if (storageSize == 0)
                {
                    _logExt.Warn("Getting MODEL size from BUCKET?");
                    storageSize = GetStorageUtil().GetModelSizeFromOSBucket(storageLocation);
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(content))
                {
                    _logExt.Error("Uncaught error while getting BIM360 storage item: " + itemName + ". Response: " + content, ex);
                }
                else
                    this._logExt.Error("Uncaught error while getting BIM360 storage item: " + itemName + ".", ex);
            }

            return storageSize;
        }

        // Delete BIM360 Document

        public bool DeleteItem(SkyScraperApiModel itemToDelete)
        {
            try
            {
                string accessToken = this.getAccessToken();
                // The token is fetched before the id check, so a token failure and a missing id
                // both end in the catch and return false.
                if (string.IsNullOrEmpty(itemToDelete.Id) || string.IsNullOrEmpty(itemToDelete.ProjectId))
                {
                    throw new ApplicationException("Unable to delete item with no id");
                }

                _logExt.Info("Deleting BIM360 document " + itemToDelete.Name);

                IRestResponse requestResponse = null;
                // Deletion is a POST to the project's versions endpoint with a body built by
                // CreateDeleteJSON, not an HTTP DELETE.
                string newStorageJSON = CreateJSONHelper.CreateDeleteJSON(itemToDelete);
                // True means the request was accepted; a failed response is logged and gives
                // false.
                if (!this._reqRespHelper.SendPostRequest("/data/v1/projects/" + itemToDelete.ProjectId + "/versions", accessToken, newStorageJSON, "application/vnd.api+json", ref requestResponse))
                {
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Deleting BIM360 item " + itemToDelete.Name + " returned error: ", requestResponse));
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 publish status for: " + itemToDelete.Name, ex);
            }
            return false;
        }

        public Dictionary<string, string> GetContainerIds(string projectId, string hubId)
        {
            // Only the ids that are present are added, under the keys "issues", "rfis" and
            // "checklists". Each missing one is logged as a warning.
            Dictionary<string, string> containerIds = new Dictionary<string, string>();
            try
            {
                // Empty project or hub ids give an empty dictionary without any request.
                if (string.IsNullOrEmpty(projectId)) return containerIds;
                if (string.IsNullOrEmpty(hubId)) return containerIds;

                string accessToken = this.getAccessToken();

                RestSharp.IRestResponse l_requestResponse = null;
                // One project request supplies all three container ids from the project's
                // relationships section.
                if (this._reqRespHelper.SendGETRequest("/project/v1/hubs/" + hubId + "/projects/" + projectId, accessToken, null, ref l_requestResponse))
                {
                    JObject projectJson = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    string issuesId = projectJson.SelectToken("data.relationships.issues.data.id")?.ToString();
                    string rfiId = projectJson.SelectToken("data.relationships.rfis.data.id")?.ToString();
                    string checklistId = projectJson.SelectToken("data.relationships.checklists.data.id")?.ToString();
                    if (!string.IsNullOrEmpty(issuesId))
                    {
                        containerIds.Add("issues", issuesId);
                    }
                    else
                    {
                        _logExt.Warn("Did not find issue container id for project id: " + projectId + ".");
                    }

                    if (!string.IsNullOrEmpty(rfiId))
                    {
                        containerIds.Add("rfis", rfiId);
                    }
                    else
                    {
                        _logExt.Warn("Did not find rfi container id for project id: " + projectId + ".");
                    }

                    if (!string.IsNullOrEmpty(checklistId))
                    {
                        containerIds.Add("checklists", checklistId);
                    }
                    else
                    {
                        _logExt.Warn("Did not find checklist container id for project id: " + projectId + ".");
                    }
                }
                else
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting project data for project id: " + projectId + " returned error: ", l_requestResponse));
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 project data: " + projectId, ex);
            }

            return containerIds;
        }
        public string GetProjectType(string projectId, string hubId)
        {
            try
            {
                // Missing ids, a missing type, a failed request and an exception all give null.
                if (string.IsNullOrEmpty(projectId)) return null;
                if (string.IsNullOrEmpty(hubId)) return null;

                string accessToken = this.getAccessToken();

                RestSharp.IRestResponse l_requestResponse = null;
                if (this._reqRespHelper.SendGETRequest("/project/v1/hubs/" + hubId + "/projects/" + projectId, accessToken, null, ref l_requestResponse))
                {
                    JObject projectJson = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    // The type is read from the project's extension data and returned as a string.
                    string projectType = projectJson.SelectToken("data.attributes.extension.data.projectType")?.ToString();
                    if (!string.IsNullOrEmpty(projectType))
                    {
                        return projectType;
                    }
                    else
                    {
                        _logExt.Warn("Did not find project type for project id: " + projectId + ".");
                    }
                }
                else
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting project data for project id: " + projectId + " returned error: ", l_requestResponse));
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 project data: " + projectId, ex);
            }

            return null;
        }

        public string GetProjectScopes(string projectId, string hubId)
        {
            try
            {
                if (string.IsNullOrEmpty(projectId)) return null;
                if (string.IsNullOrEmpty(hubId)) return null;

                string accessToken = this.getAccessToken();

                RestSharp.IRestResponse l_requestResponse = null;
                if (this._reqRespHelper.SendGETRequest("/project/v1/hubs/" + hubId + "/projects/" + projectId, accessToken, null, ref l_requestResponse))
                {
                    JObject projectJson = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    // Scopes are joined into one string by LookupJSONChildrenAsString. An empty
                    // result gives null with a warning.
                    string projectScopes = JSONUtils.LookupJSONChildrenAsString(projectJson, "data.attributes.scopes", false);
                    if (!string.IsNullOrEmpty(projectScopes))
                    {
                        return projectScopes;
                    }
                    else
                    {
                        _logExt.Warn("Did not find project scope for project id: " + projectId + ".");
                    }
                }
                else
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting project data for project id: " + projectId + " returned error: ", l_requestResponse));
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 project data: " + projectId, ex);
            }

            return null;
        }

        public string GetIssuesJSON(string containerId)
        {
            // Pages are merged into one array, and the method returns it as a JSON string; an
            // error returns the pages gathered before it.
            JArray allIssues = new JArray();
            try
            {
                // An empty container id gives null, unlike the empty "[]" array returned when
                // requests fail.
                if (string.IsNullOrEmpty(containerId)) return null;

                int totalCount = 0;
                string nextHref = string.Empty;
                bool loadMore = true;
                string accessToken = this.getAccessToken();

                do
                {
                    RestSharp.IRestResponse l_requestResponse = null;
                    // The first page uses the container path, and later pages use the links.next
                    // value from each response.
                    if (this._reqRespHelper.SendGETRequest((string.IsNullOrEmpty(nextHref) ? "/issues/v1/containers/" + containerId + "/quality-issues" : nextHref), accessToken, null, ref l_requestResponse))
                    {
                        JObject issuesJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                        if (issuesJSON == null)
                        {
                            if (allIssues.Count > 1)
                            {
                                _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issues.", l_requestResponse));
                            }
                            else
                            {
                                throw new ForgeApiException("Unable to parse response to get issues: ", l_requestResponse);
                            }
                        }
                        // Paging stops when links.next is missing or empty, and at most 550 pages
                        // are read.
                        var nextUrl = issuesJSON.SelectToken("links.next");
                        if (nextUrl != null && !string.IsNullOrEmpty(nextUrl.ToString()))
                        {
                            nextHref = nextUrl.ToString();
                            loadMore = true;
                        }
                        else
                        {
                            loadMore = false;
                        }
                        // Each page's data array is merged into the running array in page order.
                        allIssues.Merge(issuesJSON["data"]);
                    }
                    else
                    {
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting issue data with container id: " + containerId + " returned error: ", l_requestResponse));
                        loadMore = false;
                    }
                    totalCount++;
                } while (loadMore && totalCount < 550);
                if (totalCount > 549)
                {
                    _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                }
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 issue data with container id: " + containerId, ex);
            }
            return allIssues.ToString();
        }

        public string GetChecklistsJSON(string containerId)
        {
            JArray allChecklists = new JArray();
            // No-cache is turned off for this export, and the caller's setting is restored after
            // the loop.
            bool originalNoCache = _reqRespHelper.GetNoCacheOption();
            _reqRespHelper.SetNoCacheOption(false);
            try
            {
                if (string.IsNullOrEmpty(containerId)) return null;

                int totalCount = 0;
                string nextHref = string.Empty;
                bool loadMore = true;
                string accessToken = this.getAccessToken();

                do
                {
                    RestSharp.IRestResponse l_requestResponse = null;
                    if (this._reqRespHelper.SendGETRequest((string.IsNullOrEmpty(nextHref) ? "/bim360/checklists/v1/containers/" + containerId + "/instances" : nextHref), accessToken, null, ref l_requestResponse))
                    {
                        JObject checklistsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                        if (checklistsJSON == null)
                        {
                            if (allChecklists.Count > 1)
                            {
                                _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting checklists.", l_requestResponse));
                            }
                            else
                            {
                                throw new ForgeApiException("Unable to parse response to get checklists: ", l_requestResponse);
                            }
                        }
                        var nextUrl = checklistsJSON.SelectToken("links.next");
                        if (nextUrl != null && !string.IsNullOrEmpty(nextUrl.ToString()))
                        {
                            nextHref = nextUrl.ToString();
                            loadMore = true;
                        }
                        else
                        {
                            loadMore = false;
                        }
                        allChecklists.Merge(checklistsJSON["data"]);
                    }
                    else
                    {
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting checklist data with container id: " + containerId + " returned error: ", l_requestResponse));
                        loadMore = false;
                    }
                    totalCount++;
                } while (loadMore && totalCount < 550);
                if (totalCount > 549)
                {
                    _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                }
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 checklist data with container id: " + containerId, ex);
            }
            // The option is restored after both normal completion and a caught exception.
            _reqRespHelper.SetNoCacheOption(originalNoCache);
            return allChecklists.ToString();
        }

        public string GetRFIsJSON(string containerId)
        {
            JArray allRfis = new JArray();
            try
            {
                if (string.IsNullOrEmpty(containerId)) return null;

                int totalCount = 0;
                string nextHref = string.Empty;
                bool loadMore = true;
                string accessToken = this.getAccessToken();

                do
                {
                    RestSharp.IRestResponse l_requestResponse = null;
                    if (this._reqRespHelper.SendGETRequest((string.IsNullOrEmpty(nextHref) ? "/bim360/rfis/v2/containers/" + containerId + "/rfis" : nextHref), accessToken, null, ref l_requestResponse))
                    {
                        JObject rfisJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                        if (rfisJSON == null)
                        {
                            if (allRfis.Count > 1)
                            {
                                _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting rfis.", l_requestResponse));
                            }
                            else
                            {
                                throw new ForgeApiException("Unable to parse response to get rfis: ", l_requestResponse);
                            }
                        }
                        // RFI pages have no next link. The offset for the next request is computed
                        // from the number of RFIs collected, and an empty results page ends the
                        // loop.
                        JArray dataMountain = (JArray)rfisJSON["results"];
                        if (dataMountain.Count > 0)
                        {
                            // The offset is the number of RFIs collected so far, including this
                            // page. The first request has no offset.
                            nextHref = "/bim360/rfis/v2/containers/" + containerId + "/rfis?offset=" + (allRfis.Count + dataMountain.Count);
                            loadMore = true;
                        }
                        else
                        {
                            loadMore = false;
                        }
                        // The page is merged after the next offset is computed, which is why the
                        // offset adds the page count to the previous total.
                        allRfis.Merge(dataMountain);
                    }
                    else
                    {
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting rfi data with container id: " + containerId + " returned error: ", l_requestResponse));
                        loadMore = false;
                    }
                    totalCount++;
                } while (loadMore && totalCount < 550);
                if (totalCount > 549)
                {
                    _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                }
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 rfi data with container id: " + containerId, ex);
            }
            // The result is the JSON text of every RFI gathered; on error it holds the pages
            // gathered before the failure.
            return allRfis.ToString();
        }

        public string GetAssetsJSON(string projectId)
        {
            // As with checklists, no-cache is turned off while assets are fetched and restored
            // afterwards.
            bool originalNoCache = _reqRespHelper.GetNoCacheOption();
            _reqRespHelper.SetNoCacheOption(false);
            JArray allAssets = new JArray();
            try
            {
                if (string.IsNullOrEmpty(projectId)) return null;

                int totalCount = 0;
                string nextHref = string.Empty;
                bool loadMore = true;
                string accessToken = this.getAccessToken();

                do
                {
                    RestSharp.IRestResponse l_requestResponse = null;
                    if (this._reqRespHelper.SendGETRequest((string.IsNullOrEmpty(nextHref) ? "/bim360/assets/v2/projects/" + projectId + "/assets" : nextHref), accessToken, null, ref l_requestResponse))
                    {
                        JObject assetsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                        if (assetsJSON == null)
                        {
                            if (allAssets.Count > 1)
                            {
                                _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting assets.", l_requestResponse));
                            }
                            else
                            {
                                throw new ForgeApiException("Unable to parse response to get assets: ", l_requestResponse);
                            }
                        }
                        // Asset pages use pagination.nextUrl for the next request and a results
                        // array for the data.
                        var nextUrl = assetsJSON.SelectToken("pagination.nextUrl");
                        if (nextUrl != null && !string.IsNullOrEmpty(nextUrl.ToString()))
                        { nextHref = nextUrl.ToString(); loadMore = true; }
                        else { loadMore = false; }
                        allAssets.Merge(assetsJSON["results"]);
                    }
                    else
                    {
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting assets data with project id: " + projectId + " returned error: ", l_requestResponse));
                        loadMore = false;
                    }
                    totalCount++;
                } while (loadMore && totalCount < 550);
                if (totalCount > 549)
                {
                    _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                }
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 assets data with project id: " + projectId, ex);
            }
            _reqRespHelper.SetNoCacheOption(originalNoCache);
            return allAssets.ToString();
        }

        public string GetFormsJSON(string projectId)
        {
            bool originalNoCache = _reqRespHelper.GetNoCacheOption();
            _reqRespHelper.SetNoCacheOption(false);
            // Automatic pagination-limit query parameters are turned off for the forms endpoint
            // and turned back on, set to true, after the loop.
            _reqRespHelper.AddPaginationLimitQueryToRequests(false);

            JArray allForms = new JArray();
            try
            {
                if (string.IsNullOrEmpty(projectId)) return null;
                // The forms endpoint takes the project id without its "b." prefix, so the prefix
                // is removed before the path is built.
                if (projectId.StartsWith("b.")) projectId = projectId.Remove(0, 2);

                int totalCount = 0;
                string nextHref = string.Empty;
                bool loadMore = true;
                string accessToken = this.getAccessToken();

                do
                {
                    RestSharp.IRestResponse l_requestResponse = null;
                    if (this._reqRespHelper.SendGETRequest((string.IsNullOrEmpty(nextHref) ? "/construction/forms/v1/projects/" + projectId + "/forms" : nextHref), accessToken, null, ref l_requestResponse))
                    {
                        JObject formsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                        if (formsJSON == null)
                        {
                            if (allForms.Count > 1)
                            {
                                _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting forms.", l_requestResponse));
                            }
                            else
                            {
                                throw new ForgeApiException("Unable to parse response to get forms: ", l_requestResponse);
                            }
                        }
                        var nextUrl = formsJSON.SelectToken("pagination.nextUrl");
                        if (nextUrl != null && !string.IsNullOrEmpty(nextUrl.ToString()))
                        { nextHref = nextUrl.ToString(); loadMore = true; }
                        else { loadMore = false; }
                        allForms.Merge(formsJSON["data"]);
                    }
                    else
                    {
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting forms data with project id: " + projectId + " returned error: ", l_requestResponse));
                        loadMore = false;
                    }
                    totalCount++;
                } while (loadMore && totalCount < 550);
                if (totalCount > 549)
                {
                    _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                }
            }
            catch (Exception ex)
            {
                this._logExt.Error("Uncaught error while getting BIM360 forms data with project id: " + projectId, ex);
            }
            _reqRespHelper.SetNoCacheOption(originalNoCache);
            _reqRespHelper.AddPaginationLimitQueryToRequests(true);
            return allForms.ToString();
        }

        /// <summary>
        /// The new ACC Issues api doesnt support filtering by lastmodified, createdat, issuetype for a project id
        /// we just need to get them all for now.
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public string GetACCIssuesJSON(string projectId)
        {
            // There is no try block here, so token, request-parsing and count-parsing failures
            // propagate to the caller.
            string accessToken = this.getAccessToken();
            int totalCount = 0;
            bool loadMore = true;
            JArray allIssues = new JArray();

            do
            {

                // The project id is used without its "b." prefix; after the first pass the check
                // no longer finds a prefix.
                if (projectId.StartsWith("b."))
                    projectId = projectId.Remove(0, 2);

                IRestResponse l_requestResponse = null;
                //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                var queryUrl = $"/construction/issues/v1/projects/{projectId}/issues?limit=100&offset={allIssues.Count}";
                _reqRespHelper.SetNoCacheOption(false);
                _reqRespHelper.AddPaginationLimitQueryToRequests(false);
                if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                {
                    JObject issuesJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (issuesJSON == null)
                    {
                        if (allIssues.Count > 1)
                        {
                            _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issues.", l_requestResponse));
                        }
                        else
                        {
                            throw new ForgeApiException("Unable to parse response to get ACC issues: ", l_requestResponse);
                        }
                    }

                    // totalResults comes from the response's pagination block and sets when paging
                    // stops; a missing value throws.
                    int totalResults = int.Parse(issuesJSON.SelectToken("pagination.totalResults").ToString());

                    _logExt.Info($"Issues Page {totalCount} TotalCount: {totalResults}");

                    allIssues.Merge(issuesJSON["results"]);

                    // Paging goes by offset until the collected count reaches the reported total.
                    // For example, with 250 issues the offsets are 0, 100 and 200, and the loop
                    // stops once 250 are collected.
                    if (allIssues.Count < totalResults)
                    {
                        // continue the loop to get the next issues page;
                        // nope this is the first call and the APS model seems to have odd counts...
                        // no need to check the 'next' link either.
                    }
                    else
                    {
                        break;
                    }

                }
                else
                {
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting ACC issue data with project id: " + projectId + " returned error: ", l_requestResponse));
                    loadMore = false;
                }

                totalCount++;
            } while (loadMore && totalCount < 550);

            if (totalCount > 549)
            {
                _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
            }

            // The issues are returned as one JSON array string.
            return allIssues.ToString();
        }

        /// <summary>
        /// https://aps.autodesk.com/en/docs/bim360/v1/reference/http/v2/issues/containers/%7BcontainerId%7D/issues-GET/
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="containerId"></param>
        /// <returns></returns>
        public string GetBIM360v2IssuesJSON(string projectId, string containerId, IList<string> issueIds)
        {
            // Like the ACC issue export, failures propagate because there is no try block. This
            // one also fills the caller's issueIds list, which the comment and attachment exports
            // take as input.
            string accessToken = this.getAccessToken();
            int totalCount = 0;
            bool loadMore = true;
            JArray allIssues = new JArray();

            do
            {

                if (projectId.StartsWith("b."))
                    projectId = projectId.Remove(0, 2);

                IRestResponse l_requestResponse = null;
                //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                var queryUrl = $"/issues/v2/containers/{containerId}/issues?limit=100&offset={allIssues.Count}";
                _reqRespHelper.SetNoCacheOption(false);
                _reqRespHelper.AddPaginationLimitQueryToRequests(false);
                if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                {
                    JObject issuesJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (issuesJSON == null)
                    {
                        if (allIssues.Count > 1)
                        {
                            _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issues.", l_requestResponse));
                        }
                        else
                        {
                            throw new ForgeApiException("Unable to parse response to get BIM360v2 issues: ", l_requestResponse);
                        }
                    }

                    int totalResults = int.Parse(issuesJSON.SelectToken("pagination.totalResults").ToString());

                    _logExt.Info($"Issues Page {totalCount} TotalCount: {totalResults}");

                    // Every issue id on each page is appended to the caller's list before the page
                    // is merged, so ids appear in page order.
                    foreach (JObject item in issuesJSON["results"])
                    {
                        issueIds.Add(item["id"].ToString());
                    }

                    allIssues.Merge(issuesJSON["results"]);

                    if (allIssues.Count < totalResults)
                    {
                        // continue the loop to get the next issues page;
                        // nope this is the first call and the APS model seems to have odd counts...
                        // no need to check the 'next' link either.
                    }
                    else
                    {
                        break;
                    }

                }
                else
                {
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting BIM360 issue data with project id: " + projectId + " returned error: ", l_requestResponse));
                    loadMore = false;
                }

                totalCount++;
            } while (loadMore && totalCount < 550);

            if (totalCount > 549)
            {
                _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
            }

            return allIssues.ToString();
        }

        /// <summary>
        /// https://forge.autodesk.com/en/docs/bim360/v1/reference/http/v2/issues/containers/%7BcontainerId%7D/issue%20categories-GET/
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public string GetBIM360v2IssueTypesJSON(string projectId, string containerId)
        {
            string accessToken = this.getAccessToken();
            int totalCount = 0;
            bool loadMore = true;
            JArray allIssueTypes = new JArray();

            do
            {

                if (projectId.StartsWith("b."))
                    projectId = projectId.Remove(0, 2);

                IRestResponse l_requestResponse = null;
                //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                var queryUrl = $"/issues/v2/containers/{containerId}/issue-types?include=subtypes&limit=100&offset={allIssueTypes.Count}";
                // Issue types are requested with their subtypes included, using offset paging of
                // 100 per page.
                if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                {
                    JObject issueTypesJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (issueTypesJSON == null)
                    {
                        if (allIssueTypes.Count > 1)
                        {
                            _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issue types.", l_requestResponse));
                        }
                        else
                        {
                            throw new ForgeApiException("Unable to parse response to get BIM360v2 issue types: ", l_requestResponse);
                        }
                    }

                    int totalResults = int.Parse(issueTypesJSON.SelectToken("pagination.totalResults").ToString());

                    _logExt.Info($"Issues Page {totalCount} TotalCount: {totalResults}");

                    // Paging stops once the collected count reaches totalResults, or after a
                    // failed request.
                    allIssueTypes.Merge(issueTypesJSON["results"]);

                    if (allIssueTypes.Count < totalResults)
                    {
                        totalCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting BIM360 issuetype data with project id: " + projectId + " returned error: ", l_requestResponse));
                    loadMore = false;
                }

                totalCount++;
            } while (loadMore && totalCount < 550);

            if (totalCount > 549)
            {
                _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
            }

            return allIssueTypes.ToString();
        }

        public string GetBIM360v2IssueAttributesJSON(string projectId, string containerId)
        {
            string accessToken = this.getAccessToken();
            int totalCount = 0;
            bool loadMore = true;
            JArray allIssueAttributes = new JArray();

            do
            {

                if (projectId.StartsWith("b."))
                    projectId = projectId.Remove(0, 2);

                IRestResponse l_requestResponse = null;
                //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                var queryUrl = $"/issues/v2/containers/{containerId}/issue-attribute-definitions?limit=100&offset={allIssueAttributes.Count}";
                // Attribute definitions use the same offset paging of 100 and stop at the reported
                // total.
                if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                {
                    JObject issueAttributesJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (issueAttributesJSON == null)
                    {
                        if (allIssueAttributes.Count > 1)
                        {
                            _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issue attributes.", l_requestResponse));
                        }
                        else
                        {
                            throw new ForgeApiException("Unable to parse response to get BIM360v2 issue attributes: ", l_requestResponse);
                        }
                    }

                    int totalResults = int.Parse(issueAttributesJSON.SelectToken("pagination.totalResults").ToString());

                    _logExt.Info($"Issues Page {totalCount} TotalCount: {totalResults}");

                    allIssueAttributes.Merge(issueAttributesJSON["results"]);

                    if (allIssueAttributes.Count < totalResults)
                    {
                        totalCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting BIM360 issue attribute data with project id: " + projectId + " returned error: ", l_requestResponse));
                    loadMore = false;
                }

                totalCount++;
            } while (loadMore && totalCount < 550);

            if (totalCount > 549)
            {
                _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
            }

            return allIssueAttributes.ToString();
        }

        public string GetBIM360v2IssueAttributeMapsJSON(string projectId, string containerId)
        {
            string accessToken = this.getAccessToken();
            int totalCount = 0;
            bool loadMore = true;
            JArray allIssueAttributeMaps = new JArray();

            do
            {

                if (projectId.StartsWith("b."))
                    projectId = projectId.Remove(0, 2);

                IRestResponse l_requestResponse = null;
                //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                var queryUrl = $"/issues/v2/containers/{containerId}/issue-attribute-mappings?limit=100&offset={allIssueAttributeMaps.Count}";
                // Attribute mappings use the same offset paging of 100 and stop at the reported
                // total.
                if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                {
                    JObject issueAttributeMapsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (issueAttributeMapsJSON == null)
                    {
                        if (allIssueAttributeMaps.Count > 1)
                        {
                            _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issue attribute maps.", l_requestResponse));
                        }
                        else
                        {
                            throw new ForgeApiException("Unable to parse response to get BIM360v2 issue attribute maps: ", l_requestResponse);
                        }
                    }

                    int totalResults = int.Parse(issueAttributeMapsJSON.SelectToken("pagination.totalResults").ToString());

                    _logExt.Info($"Issues Page {totalCount} TotalCount: {totalResults}");

                    allIssueAttributeMaps.Merge(issueAttributeMapsJSON["results"]);

                    if (allIssueAttributeMaps.Count < totalResults)
                    {
                        totalCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting BIM360 issue attribute map data with project id: " + projectId + " returned error: ", l_requestResponse));
                    loadMore = false;
                }

                totalCount++;
            } while (loadMore && totalCount < 550);

            if (totalCount > 549)
            {
                _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
            }

            return allIssueAttributeMaps.ToString();
        }

        public string GetBIM360v2IssueRootCausesJSON(string projectId, string containerId)
        {
            string accessToken = this.getAccessToken();
            int totalCount = 0;
            bool loadMore = true;
            JArray allIssueRootCauses = new JArray();

            do
            {

                if (projectId.StartsWith("b."))
                    projectId = projectId.Remove(0, 2);

                IRestResponse l_requestResponse = null;
                //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                var queryUrl = $"/issues/v2/containers/{containerId}/issue-root-cause-categories?limit=100&offset={allIssueRootCauses.Count}";
                // Root cause categories use the same offset paging of 100 and stop at the reported
                // total.
                if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                {
                    JObject issueRootCausesJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                    if (issueRootCausesJSON == null)
                    {
                        if (allIssueRootCauses.Count > 1)
                        {
                            _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issue root causes.", l_requestResponse));
                        }
                        else
                        {
                            throw new ForgeApiException("Unable to parse response to get BIM360v2 issue root causes: ", l_requestResponse);
                        }
                    }

                    int totalResults = int.Parse(issueRootCausesJSON.SelectToken("pagination.totalResults").ToString());

                    _logExt.Info($"Issues Page {totalCount} TotalCount: {totalResults}");

                    allIssueRootCauses.Merge(issueRootCausesJSON["results"]);

                    if (allIssueRootCauses.Count < totalResults)
                    {
                        totalCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting BIM360 issue root causes data with project id: " + projectId + " returned error: ", l_requestResponse));
                    loadMore = false;
                }

                totalCount++;
            } while (loadMore && totalCount < 550);

            if (totalCount > 549)
            {
                _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
            }

            return allIssueRootCauses.ToString();
        }

        public string GetBIM360v2IssueComments(string projectId, string containerId, IList<string> issueIds)
        {
            string accessToken = this.getAccessToken();
            bool loadMore = true;
            JArray allResults = new JArray();

            // No ids gives an empty string rather than an empty JSON array.
            if (issueIds == null || issueIds.Count == 0)
            {
                return String.Empty;
            }

            // The prefix is removed once here; the trimmed id appears only in warning messages.
            if (projectId.StartsWith("b."))
                projectId = projectId.Remove(0, 2);

            var itemIndex = 0;
            foreach (var issueId in issueIds)
            {
                itemIndex++;
                // Paging counters start again for each issue, so every issue is read from offset
                // 0.
                var totalCount = 0;
                var issueResultCount = 0;
                do
                {

                    IRestResponse l_requestResponse = null;
                    //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                    var queryUrl = $"/issues/v2/containers/{containerId}/issues/{issueId}/comments?limit=100&offset={issueResultCount}";
                    // Comments are requested per issue with the offset this issue has reached so
                    // far.
                    if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                    {
                        JObject resultsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                        if (resultsJSON == null)
                        {
                            if (allResults.Count > 1)
                            {
                                _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issue comments.", l_requestResponse));
                            }
                            else
                            {
                                throw new ForgeApiException("Unable to parse response to get BIM360v2 issue comments: ", l_requestResponse);
                            }
                        }

                        int totalResults = int.Parse(resultsJSON.SelectToken("pagination.totalResults").ToString());

                        _logExt.Debug($"Issues Page {totalCount} TotalCount: {totalResults}");

                        allResults.Merge(resultsJSON["results"]);
                        // For example, an issue with 150 comments is read at offsets 0 and 100,
                        // and then stops because 150 reaches its total.
                        issueResultCount += ((JArray)resultsJSON["results"]).Count;

                        // The comparison uses the count collected for this issue against this
                        // issue's own total.
                        if (issueResultCount < totalResults)
                        {
                            // continue the loop to get the next issues page;
                            // nope this is the first call and the APS model seems to have odd counts...
                            // no need to check the 'next' link either.
                            totalCount++;
                        }
                        else
                        {
                            break;
                        }

                    }
                    else
                    {
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting BIM360 issuetype data with project id: " + projectId + " returned error: ", l_requestResponse));
                        loadMore = false;
                    }

                    totalCount++;
                } while (loadMore && totalCount < 550);

                // Progress is logged every tenth issue, for example at 10, 20 and 30 of the list.
                if (itemIndex % 10 == 0)
                {
                    log4net.Util.ILogExtensions.InfoExt(_logExt, $"Retrieved comments for issues: {itemIndex} of {issueIds.Count}");
                }

                if (totalCount > 549)
                {
                    _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                }
            }

            // Comments from all issues are merged into one array, with no field added to tell
            // which issue each came from.
            return allResults.ToString();
        }

        public string GetBIM360v2IssueAttachments(string projectId, string containerId, IList<string> issueIds)
        {
            string accessToken = this.getAccessToken();

            bool loadMore = true;
            JArray allResults = new JArray();

            if (issueIds == null || issueIds.Count == 0)
            {
                return String.Empty;
            }

            if (projectId.StartsWith("b."))
                projectId = projectId.Remove(0, 2);

            foreach (var issueId in issueIds)
            {
                var totalCount = 0;
                // Each issue starts again at offset 0 with its own page counter.
                var issueResultCount = 0;
                do
                {

                    IRestResponse l_requestResponse = null;
                    //limit needs to be 100: last hour - 100 items had some missing on the monitored date as well
                    var queryUrl = $"/issues/v2/containers/{containerId}/issues/{issueId}/attachments?limit=100&offset={issueResultCount}";
                    if (this._reqRespHelper.SendGETRequest(queryUrl, accessToken, null, ref l_requestResponse))
                    {
                        JObject resultsJSON = JsonConvert.DeserializeObject<JObject>(l_requestResponse.Content);
                        if (resultsJSON == null)
                        {
                            if (allResults.Count > 1)
                            {
                                _logExt.Info(ResponseFormatter.FormatResponseMinimum("Unable to parse response getting issue attachments.", l_requestResponse));
                            }
                            else
                            {
                                throw new ForgeApiException("Unable to parse response to get BIM360v2 issue attachments: ", l_requestResponse);
                            }
                        }

                        int totalResults = int.Parse(resultsJSON.SelectToken("pagination.totalResults").ToString());

                        _logExt.Info($"Issues Page {totalCount} TotalCount: {totalResults}");

                        allResults.Merge(resultsJSON["results"]);
                        // The running count for this issue decides when it stops. For example, 100
                        // attachments read on the first page against a total of 100 ends that
                        // issue after one request.
                        issueResultCount += ((JArray)resultsJSON["results"]).Count;

                        if (issueResultCount < totalResults)
                        {
                            // continue the loop to get the next issues page;
                            // nope this is the first call and the APS model seems to have odd counts...
                            // no need to check the 'next' link either.
                            totalCount++;
                        }
                        else
                        {
                            break;
                        }

                    }
                    else
                    {
                        _logExt.Warn(ResponseFormatter.FormatResponseShort("Getting BIM360 issuetype data with project id: " + projectId + " returned error: ", l_requestResponse));
                        loadMore = false;
                    }

                    totalCount++;
                } while (loadMore && totalCount < 550);

                if (totalCount > 549)
                {
                    _logExt.Warn("Page count is too large, something is wrong with BIM360 Forge API.");
                }
            }

            return allResults.ToString();
        }

        public RevitLinkData GetAccRevitLinks(string projectId, string versionId)
        {
            // A null project or version id is logged and gives null without any request.
            if (projectId == null) 
            {
                _logExt.Info("ProjectId was null in GetAccRevitLinks");
                return null;
            }

            if (versionId == null)
            {
                _logExt.Info("VersionId was null in GetAccRevitLinks");
                return null;
            }

            string accessToken = this.getAccessToken();

            // Every "b." in the project id is removed, not just a leading one.
            var projectIdForUrl = projectId.Replace("b.", "");

            // The version id is URL-encoded because it is placed in a path segment. The host model
            // is left out of the linked-file list.
            var queryUrl = $"/construction/rcm/v1/projects/{projectIdForUrl}/published-versions/{HttpUtility.UrlEncode(versionId)}/linked-files?includeHost=false";
            

            var data = new RevitLinkData();

            // This loop has no page cap; it ends only when a response has no next URL or an
            // exception is thrown.
            while(true)
            {
                RestResponse<RevitLinkDataResponse> response = _reqRespHelper.SendGETRequest<RevitLinkDataResponse>(queryUrl, accessToken);
            
                if(!response.IsSuccessful)
                {
                    throw new ApplicationException($"An error occurred retrieving ACC Links from APS -- ERROR: {response.Content}");
                }
            
                // The host file is taken from the first page only; later pages add only linked
                // models.
                if(data.HostModel == null)
                {
                    data.HostModel = response.Data.hostFile;
                }

                // A response without the linkedFiles block throws rather than returning partial
                // data.
                if (response.Data.linkedFiles == null)
                {
                    throw new ApplicationException("Weird response, no pagination/links?");
                }

                if(response.Data.linkedFiles.results != null)
                {
                    data.LinkedModels.AddRange(response.Data.linkedFiles.results);
                }
                
                // A next URL from the response is requested as is, with the same token.
                if(response.Data.linkedFiles.pagination != null && 
                    !string.IsNullOrEmpty(response.Data.linkedFiles.pagination.nextUrl))
                {
                    queryUrl = response.Data.linkedFiles.pagination.nextUrl;
                    this._logExt.Info("Loading all linked files: next page");
                    continue;
                } 

                // pagination is null or nextUrl is null or empty, either way we stop
                break;
            }    
        

            return data;
        }


        public Dalrafen.SkyScraperMonitor.Models.ItemTipModel GetItemTip(string projectId, string modelUrn)
        {

            if (projectId == null)
            {
                _logExt.Info("ProjectId was null in GetItemTip");
                return null;
            }

            if (modelUrn == null)
            {
                _logExt.Info("ModelUrn was null in GetItemTip");
                return null;
            }

            string accessToken = this.getAccessToken();

            var projectIdForUrl = projectId.Replace("b.", "");
            // The project id is used exactly as given, including any "b." prefix.
            string queryUrl = $"/data/v1/projects/{projectId}/items/{modelUrn}/tip";

            // The typed request deserializes the tip response into ItemTipModel; a failed response
            // throws with the response body in the message.
            RestResponse<Dalrafen.SkyScraperMonitor.Models.ItemTipModel> response = _reqRespHelper.SendGETRequest<Dalrafen.SkyScraperMonitor.Models.ItemTipModel>(queryUrl, accessToken);

            if (!response.IsSuccessful)
            {
                throw new ApplicationException($"An error occurred retrieving item tip data -- ERROR: {response.Content}");
            }

            return response.Data;
        }

        private void AdjustFullFolderPathToRelative(SearchParameters sp, SkyScraperApiModel document)
        {
            // With full-path scanning the model keeps its full folder path.
            if (sp.FullFolderPathScanning) return;

            try
            {
                //  Remove the forward part of the path here to set everything to relative.
                var docPath = document.FolderPath.Replace('\\', '/');
                // Both paths use forward slashes before they are compared. For example, a
                // requested path "Project Files\Design" and a model path "Project
                // Files/Design/Sub" leave "Sub".
                var spPath = sp.FullFolderPath.Replace('\\', '/');
                // The prefix is matched without case. Paths that do not start with the requested
                // folder stay unchanged.
                if (docPath.StartsWith(spPath, StringComparison.OrdinalIgnoreCase))
                {
                    var removedPath = docPath.Substring(spPath.Length);
                    document.FolderPath = removedPath.TrimStart(new char[] { '/' });
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // A failed substring is logged and the model keeps its original path.
                this._logExt.Warn($"Failed to remove folder path prefix from {document.FolderPath}");
            }
        }

        /// <summary>
        /// This is used in hub editor to check if the model has been published and its status.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="modelUrn"></param>
        /// <returns></returns>
        /// <exception cref="ApplicationException"></exception>
        public Dalrafen.SkyScraperMonitor.Models.JobResultModel GetItemPublishStatus(string projectId, string modelUrn)
        {

            if (projectId == null)
            {
                _logExt.Info("ProjectId was null in GetItemPublishStatus");
                return null;
            }

            if (modelUrn == null)
            {
                _logExt.Info("ModelUrn was null in GetItemPublishStatus");
                return null;
            }

            string accessToken = this.getAccessToken();

            // The status is fetched by posting a command body built by CreateCommandJSON for the
            // model to the project's commands endpoint.
            string newStorageJSON = CreateJSONHelper.CreateCommandJSON("commands:autodesk.bim360:C4RModelGetPublishJob", modelUrn);
            var projectIdForUrl = projectId.Replace("b.", "");
            string queryUrl = $"/data/v1/projects/{projectId}/commands";

            // The project id is used as given in the commands path, and the response is
            // deserialized as JobResultModel.
            RestResponse<Dalrafen.SkyScraperMonitor.Models.JobResultModel> response = _reqRespHelper.SendPostRequest<Dalrafen.SkyScraperMonitor.Models.JobResultModel>(queryUrl, accessToken, newStorageJSON, "application/vnd.api+json");

            // A failed response throws with its body in the message. Only the null checks above
            // return null.
            if (!response.IsSuccessful)
            {
                throw new ApplicationException($"An error occurred retrieving item publish data -- ERROR: {response.Content}");
            }

            return response.Data;
        }
    }
}
