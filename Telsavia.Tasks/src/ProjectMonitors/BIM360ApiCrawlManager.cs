/*
 * Crawls the BIM360 API: it caches every hub project reachable through the stored OAuth tokens,
 * picks out the projects linked to Dalrafen projects that need a model scan, scans their models,
 * and writes the results to the database through BIM360SyncProjectTables. SkyScraperApiCrawl
 * drives a model scan: it checks the primary token, refreshes the project cache through
 * queryForAvailableProjects, selects projects with getProjectsInUse, then calls scanOneProject for
 * each one. CheckAndAddDataAndSyncWebHooks registers file and sync webhooks for linked projects
 * and records the projects it could not cover in _apiProjectsNoWebHooks; a later webhook-only scan
 * adds those projects to its scan list. BIM360SyncWebhooksCrawl asks the change service for model
 * sync-to-central dates since _lastScan and stores each date against its model. The project cache
 * is built on the first call to queryForAvailableProjects, and BIM360SyncWebhooksCrawl returns
 * false until that call has happened.
 */
using Dalrafen.OAuth;
using Dalrafen.SkyScraperApiProxy;
using Dalrafen.SkyScraperMonitor.Models;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.DataServices;
using Telsavia.Tasks.Debug;
using Telsavia.Tasks.Helpers;
using Telsavia.Tasks.HostApi;
using Telsavia.Tasks.ProjectServices;
using Telsavia.Tasks.Services;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// Several pieces of state persist between calls and carry over only while the same instance is
    /// reused: the project and webhook caches, the project-list rescan timer, the last model-sync
    /// query time and the list of projects without webhooks.
    /// </summary>
    class BIM360ApiCrawlManager
    {
        /// <summary>
        /// One entry of the JSON array returned by the change service's model updates endpoint,
        /// filled by Json.NET by matching property names. LastUpdated stays a string and is parsed
        /// per entry in BIM360SyncWebhooksCrawl, so one bad date skips only that model.
        /// </summary>
        internal class ModelDates
        {
            public string ProjectId { get; set; }
            public string ModelId { get; set; }
            public int ModelVersion { get; set; }
            public string LastUpdated { get; set; }
        }

        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Client bound to the primary token. Projects with their own token get a copy of it from
        /// getBIM360ApiForProject, and the project cache and the new-project creation use this
        /// primary client.
        /// </summary>
        private BIM360Api _bim360API;
        private readonly bool _enableVerboseLoggingOfRequestApis;
        private readonly bool _useDetailsForModelName;
        /// <summary>
        /// Minutes between full project-list rescans, read only by
        /// rescanBIM360ProjectListBasedOnTime.
        /// </summary>
        private double _bim360ProjectListCrawlTimeInMinutes;
        private bool _useNameForFolderName;
        private string _connectionString;
        /// <summary>
        /// Hours after a project's last query time before getProjectsNeedingScanBecauseExpiredTime
        /// selects it again; passed to TimeSpan.FromHours, so fractions such as 0.5 mean thirty
        /// minutes.
        /// </summary>
        private double _bim360FullRescan;

        ProjectSettingsService _projectSettingsService;
        ServerProcessService _serverProcessService;
        /// <summary>
        /// Stays null until the first queryForAvailableProjects call creates it in
        /// initProjectCache; later calls reuse the same instance and only re-run Init.
        /// </summary>
        BIM360CachedProjects _cachedProjects;
        /// <summary>
        /// Cached webhook registrations per BIM360 project id. checkWebHooksForProject and
        /// validateRightFolder read it and keep it in step with hooks they add or delete.
        /// </summary>
        BIM360CachedWebHooks _cachedWebHooks;

        RequestCounter _bim360RequestCounter;
        List<OAuthTokenDataAccess> _allOAuthTokenAccess;
        OAuthService _oAuthService;
        ProjectService _projectService;
        /// <summary>
        /// Client for the change service; GetProjectsNeedingWebHookScan queries its project updates
        /// endpoint and GetModelsWithALaterSyncToCentral its model updates endpoint.
        /// </summary>
        BIM360SyncToCentralChanges _syncChangedProjects;
        BIM360SyncWebHooks _bim360SyncWebHooks;

        /// <summary>
        /// Starts at construction time, so the first rescanBIM360ProjectListBasedOnTime call finds
        /// the time reached and forces a full project-list scan.
        /// </summary>
        private DateTime _dateOfLastBIM360ProjectScan = DateTime.Now;
        /// <summary>
        /// Cleared and refilled by each CheckAndAddDataAndSyncWebHooks run and read by
        /// getProjectsWithNoWebHooks; it is empty until the first webhook check, so webhook-only
        /// scans add nothing from it before then.
        /// </summary>
        IList<SkyScraperApiProject> _apiProjectsNoWebHooks = new List<SkyScraperApiProject>();

        private MonitoringSessionIsolatedStorage _scanIsolatedStorage;
        private Settings _settings;
        private readonly string _defaultRevitVersion;
        /// <summary>
        /// Null until the first successful model-sync query; afterwards each query passes it as the
        /// time to report changes since, then moves it to the current UTC time.
        /// </summary>
        private DateTime? _lastScan;

        /// <summary>
        /// Models already stored in the database, replaced by getCurrentModelsInUse each time a
        /// project's API client is resolved and passed into the model searches in scanOneProject.
        /// </summary>
        private CurrentSkyscraperModels _currentModels = new CurrentSkyscraperModels();

        /// <summary>
        /// The same counter instance is assigned to _bim360API.Requests in the constructor, so
        /// reading it shows the requests made through that client.
        /// </summary>
        public RequestCounter RequestCounter { get { return _bim360RequestCounter; } }

        /// <summary>
        /// Model searches report each model's full folder path.
        /// </summary>
        public bool FullPathScanning { get; set; }

        public bool UseNewModelScanAlgorithm { get; set; }

        /// <summary>
        /// Folder names whose contents are listed instead of searched.
        /// </summary>
        public List<string> FolderContentScan { get; set; } = new List<string>();

        /// <summary>
        /// Stores the settings, creates the database services on the connection string, builds the
        /// primary API client with the request counter, and loads the webhook cache for all tokens.
        /// The project cache is not built here; it waits for the first crawl.
        /// </summary>
        public BIM360ApiCrawlManager(string connectionString,
            bool enableVerboseLoggingOfRequestApis,
            bool useDetailsForModelName,
            bool useNameForFolderName,
            List<OAuthTokenDataAccess> oAuthTokenDataAccess,
            double bim360FullRescan,
            double bim360ProjectListCrawlTime,
            int maxContentDepthBeforeSearch,
            MonitoringSessionIsolatedStorage scanIsolatedStorage,
            string defaultRevitVersion)
        {
            _connectionString = connectionString;
            _enableVerboseLoggingOfRequestApis = enableVerboseLoggingOfRequestApis;
            _useDetailsForModelName = useDetailsForModelName;
            _useNameForFolderName = useNameForFolderName;
            // Kept by reference; ResetTokens swaps it, and HasA360ApiSetup, setOAuthInvalid and
            // getBIM360ApiForProject all read this field.
            _allOAuthTokenAccess = oAuthTokenDataAccess;
            _bim360FullRescan = bim360FullRescan;
            _bim360ProjectListCrawlTimeInMinutes = bim360ProjectListCrawlTime;
            _scanIsolatedStorage = scanIsolatedStorage;

            _log.InfoFormat("Timed full scan set for {0} hours", _bim360FullRescan);
            _log.Info("Initializing API Sync Monitor");

            _projectSettingsService = new ProjectSettingsService(_connectionString);
            _serverProcessService = new ServerProcessService(_connectionString);
            _projectService = new ProjectService(_connectionString);
            _oAuthService = new OAuthService(_connectionString);

            // Passed to BIM360CreateProjects when new Dalrafen projects are created from the
            // project list.
            _settings = new Settings(_connectionString, false);

            // set up connection to api
            _bim360API = new BIM360Api(BIM360OAuthCollection.GetPrimary(_allOAuthTokenAccess), _enableVerboseLoggingOfRequestApis, _useDetailsForModelName, _useNameForFolderName, maxContentDepthBeforeSearch);

            // request counter keeps track of how many requests we are making so we can limit speed within confines of API
            _log.Info("Initializing API Request Counter");

            _bim360RequestCounter = new RequestCounter();
            // Must follow the client creation so that all requests through _bim360API are counted
            // from the start.
            _bim360API.Requests = _bim360RequestCounter;

            // init change detection queue
            _syncChangedProjects = new BIM360SyncToCentralChanges(enableVerboseLoggingOfRequestApis);

            _cachedWebHooks = new BIM360CachedWebHooks(_bim360API, connectionString);
            // Loads existing webhook registrations for every token, not just the primary, because
            // projects may be authorized by different tokens.
            _cachedWebHooks.Init(_allOAuthTokenAccess.Cast<ITokenDataAccess>().ToList());

            // The sync webhook helper comes from the primary client, so checkAllWebHooks registers
            // sync webhooks through it for every project whatever token the project uses.
            _bim360SyncWebHooks = _bim360API.GetSyncWebHooksUtil();
            _defaultRevitVersion = defaultRevitVersion;
        }

        /// <summary>
        /// Runs one model scan of the given type. When projects are passed in, or pending rescans
        /// exist, only those are scanned; otherwise getProjectsInUse picks them. An
        /// AccessTokenException marks the current primary token invalid and is rethrown; any other
        /// exception marks pending rescans completed and is rethrown.
        /// </summary>
        internal void SkyScraperApiCrawl(BIM360Helper.BIM360ScanType scanType, List<Project> dalrafenInputtedProjects = null)
        {
            // Read before the token check; when no projects are passed in, any pending rescan
            // record switches the run to the projects returned by GetAllExternalProjects.
            IList<ServerProcess> rescanActiveList = _serverProcessService.GetAllRescanActive();

            try
            {
                // Stops quietly when there are no tokens, more than one primary, no primary, or
                // the primary cannot acquire a token.
                if (!HasA360ApiSetup())
                {
                    _log.Debug("No BIM360 api setup to crawl...");
                    return;
                }

                // verify that the token is valid and max refresh failures is below threshold
                CheckPrimaryOAuthDA();

                // start timing
                DateTime start = DateTime.Now;

                if (dalrafenInputtedProjects == null && rescanActiveList.Count > 0)
                {
                    _log.Info("Found project rescans pending but not finished. Will try to scan.");
                    dalrafenInputtedProjects = _serverProcessService.GetAllExternalProjects();
                }

                {
                    // The project list is fully reloaded when the list timer has run out or the
                    // scan type is FullScan or ProjectsList. Calling
                    // rescanBIM360ProjectListBasedOnTime also moves the timer forward.
                    bool fullScanProjectsList = rescanBIM360ProjectListBasedOnTime() || scanType == BIM360Helper.BIM360ScanType.FullScan || scanType == BIM360Helper.BIM360ScanType.ProjectsList;
                    _log.InfoFormat("Checking {0} BIM360 projects (SCANTYPE={1})...", (dalrafenInputtedProjects != null && dalrafenInputtedProjects.Count > 0 ? dalrafenInputtedProjects.Count.ToString() : "all"), BIM360Helper.GetScanDescription(scanType).ToUpper());
                    // Builds or refreshes _cachedProjects; every later use of _cachedProjects in
                    // this method depends on this call.
                    queryForAvailableProjects(fullScanProjectsList);

                    // This second timer call follows the first by moments; with a crawl time of
                    // several minutes it returns false once the first returned true, so in
                    // practice only the ProjectsList scan type ends the run here.
                    if (rescanBIM360ProjectListBasedOnTime() || scanType == BIM360Helper.BIM360ScanType.ProjectsList)
                    {
                        _log.Info("Project list scan only finished.");
                        return;
                    }

                    _log.Info("Found " + _cachedProjects.AllCachedProjects.Count.ToString() + " total BIM360 projects in all Hubs.");
                }

                // FullScan takes every active in-use project from the cache; otherwise the
                // passed-in ids or the webhook, expiry and invalid-time checks decide.
                IList<SkyScraperApiProject> projectsInUse = getProjectsInUse(BIM360DataConverter.ConvertProjectToSkyscraperIdList(dalrafenInputtedProjects), scanType == BIM360Helper.BIM360ScanType.FullScan);
                if (projectsInUse.Count == 0)
                {
                    _log.Debug("No BIM360 projects need rescanning.");
                    return;
                }


                _log.Info("Found " + projectsInUse.Count.ToString() + " BIM360 projects connected to Dalrafen projects.");
                _log.Info("Checking BIM360 models (" + BIM360Helper.GetScanDescription(scanType) + ")");

                // One cache per run is shared by all projects: once a token throws
                // AccessTokenException in scanOneProject, later projects on the same token are
                // skipped instead of retried.
                BIM360TokenFailedCache tokenFailedCache = new BIM360TokenFailedCache();
                // Explicitly requested projects are scanned one by one with full field population,
                // looked up in the selected list by external id.
                if (dalrafenInputtedProjects != null && dalrafenInputtedProjects.Count > 0)
                {
                    foreach (var p in dalrafenInputtedProjects)
                    {
                        // Several Dalrafen projects can share one BIM360 project id; when they do,
                        // the scan starts at the root instead of one project's folder path.
                        var allProjs = _projectService.GetAllByExternalId(p.ExternalProjectId);
                        if (allProjs.Count > 1)
                        {
                            _log.Info(allProjs.Count.ToString() + " Dalrafen projects point to a BIM360 project, scanning from the root.");
                        }
                        // A project that is not in projectsInUse has no ssProj from FirstOrDefault.
                        // It is skipped, so the remaining projects are still scanned.
                        var ssProj = projectsInUse.FirstOrDefault(x => x.Id == p.ExternalProjectId);
                        if (ssProj == null)
                        {
                            _log.Info("Skipping project " + p.Name + " because its BIM360 project is not in use or not found.");
                            continue;
                        }
                        scanOneProject(p, ssProj, tokenFailedCache, true, allProjs.Count > 1);
                    }
                }
                else
                {
                    // Without an explicit list, each selected BIM360 project is matched back to
                    // its Dalrafen projects, and full field population is used only for a
                    // FullScan.
                    foreach (var p in projectsInUse)
                    {
                        var dalrafenProj = _projectService.GetAllByExternalId(p.Id);
                        if (dalrafenProj.Count > 1)
                        {
                            _log.Info(dalrafenProj.Count.ToString() + " Dalrafen projects point to a BIM360 project " + p.Name + ", scanning from the root.");
                        }
                        // When several Dalrafen projects share one external id, only the first is
                        // passed in, and the scan starts from the root so that every project's
                        // folders are covered.
                        scanOneProject(dalrafenProj.FirstOrDefault(), p, tokenFailedCache, scanType == BIM360Helper.BIM360ScanType.FullScan, dalrafenProj.Count > 1);
                    }
                }

                // Clears the pending rescan records of all BIM360 types once the loop ends; the
                // general catch below does the same, so a failing run does not leave them pending
                // for the next run's check at the top.
                _serverProcessService.MarkAllCompleted(BIM360Helper.AllBIM360Types());

                TimeSpan duration = DateTime.Now - start;

                // Only a FullScan records the full scan date in isolated storage; partial and
                // project-list runs leave it unchanged.
                if (scanType == BIM360Helper.BIM360ScanType.FullScan)
                    _scanIsolatedStorage.SetBIM360LastDateFullScan();

                _log.Info(string.Format("BIM360 Api project scan completed for {0} BIM360 projects({1} in Dalrafen). {2}",
                    _cachedProjects.AllCachedProjects.Count, projectsInUse.Count, TimeElapsed.DurationInMinutes(duration.TotalMinutes)));
            }
            catch (AccessTokenException)
            {
                // _bim360API still holds the primary token here, so that token is the one marked
                // invalid. Pending rescans are not marked completed on this path.
                setOAuthInvalid(_bim360API.GetTokenDataAccess());
                _log.WarnMExt("AcquiringBIM30 token failed in crawl! Invalid token: " + _bim360API.GetTokenDataAccess().PrintableInfo + " Please reset this in the Dalrafen host server oAuth settings.");
                throw;
            }
            catch (Exception ex)
            {
                _serverProcessService.MarkAllCompleted(BIM360Helper.AllBIM360Types());
                _log.Info("Uncaught error while crawling BIM360 Hubs.  Trying again in a few minutes..." + ex);
                throw;
            }
        }

        /// <summary>
        /// Scans the models of one BIM360 project for one Dalrafen project and writes them to the
        /// database. It returns true after a sync or when the token has already failed this run,
        /// and false when no API client or token is found or the token throws AccessTokenException.
        /// </summary>
        internal bool scanOneProject(Project project, SkyScraperApiProject ssProj, BIM360TokenFailedCache tokenFailedCache, bool fullFieldPopulate = false, bool useRootFolder = false)
        {
            // Dalrafen folder path split into parts; empty when the project has no path, in which
            // case the whole project is searched.
            var folders = project.GetSplitFoldersPath();
            ssProj.RevitVersion = project.ExternalProjectRevitVersion;

            ssProj.SetSettings(_projectSettingsService.GetProjectSettingsForScan(project));

            // The supported extensions are joined with commas for the search filter, so a list of
            // "rvt" and "nwd" becomes "rvt,nwd".
            IList<string> extentions = _projectSettingsService.GetSupportedExtensions(project);
            string supportedExtentions = string.Join(",", extentions);

            bool someErrorsOccured = false;

            IList<SkyScraperApiModel> projModels = new List<SkyScraperApiModel>();

            _log.Debug("BIM360 API Scan Valid Extensions: " + supportedExtentions + " for project " + project.Name);
            // The file type filter limits the search to these extensions; fullFieldPopulate asks
            // for all model fields to be filled.
            SearchParameters searchParameters = SearchParameters.getFilterByFileTypeSearch(supportedExtentions, null, fullFieldPopulate);
            searchParameters.FullFolderPathScanning = FullPathScanning;
            BIM360Api bim360Api = null;
            try
            {
                // Chooses the project's own token if one is mapped, otherwise the primary client,
                // and reloads _currentModels from the database as a side step.
                bim360Api = getBIM360ApiForProject(project.Id, project.Name);

                if (bim360Api == null)
                {
                    _log.Error(string.Format("Unable to find API Project for {0}({1})", project.Name, project.Id));
                    return false;
                }

                if (bim360Api.GetTokenDataAccess() == null)
                {
                    _log.Error(string.Format("Unable to find Token access on API Project for {0}({1})", project.Name, project.Id));
                    return false;
                }
                // A token already recorded as failed this run skips the project with true, so the
                // skip is not logged as an error for every project sharing that token.
                if (tokenFailedCache.FailedAlready(bim360Api.GetTokenDataAccess().TokenIdentifier, true))
                {
                    return true;
                }
                _log.Debug(string.Format(" => Project OAuth Token {0}", bim360Api.GetTokenDataAccess().PrintableInfo));
                // Searches only the configured folder path when one exists and the BIM360 project
                // is not shared; shared projects and projects without a path are searched from the
                // root.
                if (folders.Length > 0 && !useRootFolder)
                    someErrorsOccured = bim360Api.GetModelsInProjectWithPath(projModels, ssProj, searchParameters, folders, _currentModels);
                else
                    someErrorsOccured = bim360Api.GetModelsInProject(projModels, ssProj, _currentModels, searchParameters);

                // The search returns true when something went wrong; the found models are still
                // synced, and the flag is passed to the sync.
                if (someErrorsOccured)
                {
                    _log.Warn(string.Format(" => Errors occured in document search with Project OAuth Token {0}", bim360Api.GetTokenDataAccess().PrintableInfo));
                }

                if (projModels.Count > 0)
                {
                    _log.Debug(" => Found " + projModels.Count.ToString() + " models for " + ssProj.Name);
                }
                else
                {
                    _log.Debug(" => No models found for " + ssProj.Name);
                }
                // Writes this project and its models; the third argument stays true until the
                // first new-project scan has been recorded in isolated storage, and the token id
                // is stored with the results.
                BIM360SyncProjectTables.sync(_connectionString, new List<Dalrafen.SkyScraperApiProxy.SkyScraperApiProject>() { ssProj }, !_scanIsolatedStorage.GetBIM360InitalNewProjectScanOccurred(), projModels, someErrorsOccured, bim360Api.GetTokenDataAccess().TokenIdentifier);

                return true;
            }
            catch (AccessTokenException)
            {
                // bim360Api is still null when the exception came from resolving the project's
                // client, so there is no token to mark invalid or add to the failed cache.
                if (bim360Api != null)
                {
                    setOAuthInvalid(bim360Api.GetTokenDataAccess());
                    tokenFailedCache.AddFailed(bim360Api.GetTokenDataAccess().TokenIdentifier);

                    _log.WarnMExt(" => Refresh token failed! The BIM360 oAuth authorization token is invalid for " + bim360Api.GetTokenDataAccess().PrintableInfo + "  Please reset in the Dalrafen host server oAuth settings.");
                }
                else
                {
                    _log.WarnMExt(" => Unable to find valid api token for project " + project.Name + ".  Please check the Host oAuth settings.");
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the token list and points the primary client at the new primary token. The
        /// checks afterwards only log; they do not undo the swap.
        /// </summary>
        internal void ResetTokens(List<OAuthTokenDataAccess> oAuthTokenDataAccess)
        {
            _allOAuthTokenAccess = oAuthTokenDataAccess;
            // Set runs before the null check on the list below, so the call to GetPrimary receives
            // whatever list was passed in.
            _bim360API.Set(BIM360OAuthCollection.GetPrimary(_allOAuthTokenAccess));
            if (_bim360API.Token == null)
            {
                _log.WarnMExt("No Skyscraper API token initialized!");
                return;
            }
            if (_allOAuthTokenAccess == null)
            {
                _log.WarnMExt("No oAuth token database access object initialized!");
                return;
            }
        }


        private void queryForAvailableProjects(bool fullScanProjectsList)
        {
            // get the initial cached project list size, in initProjectCache it will be the same handle
            int originalCount = _cachedProjects != null && _cachedProjects.AllCachedProjects != null ? _cachedProjects.AllCachedProjects.Count : -1;

            initProjectCache(fullScanProjectsList);

            // Debug helpers; they check that the cache list exists and flag an empty one.
            DebugTestingUtil.QualifyNotNull(_cachedProjects.AllCachedProjects, "_cachedProjects.AllCachedProjects");
            if (_cachedProjects.AllCachedProjects.Count <= 0)
            {
                DebugTestingUtil.ThrowDebugTest("No cached projects!!");
            }

            // must repopulate after init
            if (fullScanProjectsList)
            {
                // save project information in sql server
                BIM360SyncProjectTables.sync(_connectionString, _cachedProjects.AllCachedProjects, !_scanIsolatedStorage.GetBIM360InitalNewProjectScanOccurred());

                DebugTestingUtil.QualifyNotNull(_oAuthService, "_oAuthService");
                DebugTestingUtil.QualifyNotNull(_cachedProjects.AllCachedProjectsMapToOAuth, "_cachedProjects.AllCachedProjectsMapToOAuth");
                // Replaces every project-to-token mapping with the one found by the cache, so
                // getBIM360ApiForProject resolves per-project tokens from fresh data.
                if (!_oAuthService.ReplaceAll(_cachedProjects.AllCachedProjectsMapToOAuth))
                {
                    _log.ErrorMExt("Unable to add the project specific oAuth options to the database!");
                }

                _log.Debug($"ReInitialize Project Cache found {_cachedProjects.AllCachedProjects.Count} projects. Prior count: {originalCount}");

                // if this is the first project list query, or we are going to reload, or the count has changed do this part
                if (fullScanProjectsList || (_cachedProjects.AllCachedProjects != null && _cachedProjects.AllCachedProjects.Count != originalCount || originalCount < 0))
                {
                    // Project creation runs inside its own try so a failure here is only logged
                    // and the crawl continues with the refreshed list.
                    try
                    {
                        BIM360CreateProjects createNewProjectsInDalrafen = new BIM360CreateProjects(_connectionString, _cachedProjects, _settings, _bim360API, _scanIsolatedStorage, _defaultRevitVersion);
                        // The first full list scan only records that the initial scan happened and
                        // creates nothing, so projects already in the hubs at that point are not
                        // created in Dalrafen; later full scans call CreateNewProjects.
                        if (!_scanIsolatedStorage.GetBIM360InitalNewProjectScanOccurred())
                        {
                            _log.Info("Inital scan for 'NEW' Dalrafen projects");
                            _scanIsolatedStorage.SetBIM360InitalNewProjectScanOccurred();
                        }
                        else
                        {
                            _log.Info("Looking for new dalrafen projects to create from BIM360");
                            int createdCount = createNewProjectsInDalrafen.CreateNewProjects();
                            if (createdCount > 0)
                            {
                                _log.Info(string.Format("Automatically created {0} new BIM360 projects", createdCount));
                            }
                        }
                    }
                    catch (Exception exCreate)
                    {
                        _log.Warn("Unable to create 'NEW' Dalrafen Projects: " + exCreate.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Creates the cache on first use, re-runs Init on a full list scan or when the cache is
        /// missing or empty, and otherwise keeps the cached list as it is.
        /// </summary>
        private void initProjectCache(bool fullScanProjectsList)
        {
            if (_cachedProjects == null)
            {
                _log.Info("Creating Project Cache");
                DebugTestingUtil.QualifyNotNull(_allOAuthTokenAccess, "_allOAuthTokenAccess");
                _cachedProjects = new BIM360CachedProjects(_bim360API);
                // Init receives every stored token, so the cache covers projects visible to any of
                // them, not only to the primary.
                _cachedProjects.Init(_allOAuthTokenAccess.Cast<ITokenDataAccess>().ToList());
            }
            else if (fullScanProjectsList || _cachedProjects.AllCachedProjects == null || _cachedProjects.AllCachedProjects.Count == 0)
            {
                _log.Info("ReInitialize Project Cache" + (fullScanProjectsList ? ". (Full scan project list)" : "."));
                // Init on the existing instance keeps the same object, which is why
                // queryForAvailableProjects reads its count before this call.
                _cachedProjects.Init(_allOAuthTokenAccess.Cast<ITokenDataAccess>().ToList());
            }
            else
            {
                _log.Info("Loading all BIM360 projects from the cache.");
            }
        }

        /// <summary>
        /// Full list scan should happen at startup (set prior to start) and then only on time scan.
        /// The reason this is different than the model rescan time is that the model scan will
        /// be run for partial scans as well.
        /// </summary>
        private bool rescanBIM360ProjectListBasedOnTime()
        {
            // Time gate for full project-list scans. With 60 minutes, a call at 10:00 returns true
            // and sets 11:00; a call at 10:30 returns false; a call at 11:05 returns true and sets
            // 12:05. Each true result moves the time forward.
            if (_dateOfLastBIM360ProjectScan > DateTime.Now)
            {
                _log.DebugFormat("Not ready for scan now: " + DateTime.Now.ToString("G") + ". Next full BIM360 project list scan on : " + _dateOfLastBIM360ProjectScan.ToString("G"));
                return false;
            }

            _dateOfLastBIM360ProjectScan = DateTime.Now.AddMinutes(_bim360ProjectListCrawlTimeInMinutes);
            _log.DebugFormat("Rescan project list time has arrived. Next full BIM360 project list scan on : " + _dateOfLastBIM360ProjectScan.ToString("G"));

            return true;
        }


        /// <summary>
        /// Gets the BIM360 projects that are in use by dalrafen projects
        /// </summary>
        /// <returns></returns>
        private IList<SkyScraperApiProject> getProjectsInUse(IList<string> filteredProjectList, bool fullScan = false)
        {
            // Reads the Dalrafen-linked projects from the database; only their ids are kept for
            // the webhook branch, ordered by name.
            SkyscraperProjectService serviceProject = new SkyscraperProjectService(_connectionString);
            IList<SkyscraperProject> skyscraperProjectsInUse = serviceProject.GetAllUsedSkyscraperProjects();
            IList<string> projectsInUseIds = skyscraperProjectsInUse
                .OrderBy(p => p.Name)
                .Select(x => x.SkyscraperId)
                .ToList();

            // The log text reports which of the three branches below will decide the list.
            _log.InfoFormat("Filtering BIM360 projects {0}...", filteredProjectList != null && filteredProjectList.Count > 0 ? filteredProjectList.Count.ToString() : (fullScan ? "fullscan" : "webhook only scan"));

            // a full scan where a filtered project list does not apply
            if (fullScan)
            {
                // Full scan: each linked project found in the cache is kept unless its Dalrafen
                // project is inactive; any filter list is ignored in this branch.
                IList<SkyScraperApiProject> projectListFull = new List<SkyScraperApiProject>();
                foreach (SkyscraperProject sp in skyscraperProjectsInUse)
                {
                    var proj = _cachedProjects.AllCachedProjects.Where(y => y.Id == sp.SkyscraperId).FirstOrDefault();
                    if (proj != null)
                    {
                        if (!_projectService.IsActiveByExternalId(proj.Id))
                        {
                            _log.Info("Ignoring inactive BIM360 project " + proj.Name + " in full scan.");
                        }
                        else
                        {
                            projectListFull.Add(proj);
                        }
                    }
                }
                _log.Info(string.Format("Filtered {0} projects to scan (fullscan).", projectListFull.Count));
                return projectListFull;
            }

            // With a filter list, cached projects with matching ids are returned as they are,
            // without checking that they are linked or active.
            if (filteredProjectList != null && filteredProjectList.Count > 0)
            {
                var result = _cachedProjects.AllCachedProjects.Where(p => filteredProjectList.Contains(p.Id)).ToList();
                _log.Info(string.Format("Filtered {0} projects to scan (filteredProjectList).", result.Count));
                return result;
            }
            else
            {
                // Webhook-only branch: start from the cached projects linked to Dalrafen projects
                // and collect those whose webhook change time is later than their last query time.
                IList<SkyScraperApiProject> filteredCachedProjects = _cachedProjects.AllCachedProjects
                    .Where(p => projectsInUseIds.Contains(p.Id)).ToList();

                _log.Info("Checking webhooks for rescan on " + filteredCachedProjects.Count + " projects");

                HashSet<SkyScraperApiProject> projectList = GetProjectsNeedingWebHookScan(filteredCachedProjects, serviceProject.GetAllUsedLastQueried());
                if (projectList.Count > 0)
                    _log.Info("Adding " + projectList.Count + " projects needing rescan because webhooks were triggered.");

                // Adds projects without webhooks, projects not queried within _bim360FullRescan
                // hours, and projects with missing or future query times; duplicates collapse as
                // HashSet equality of SkyScraperApiProject decides.
                projectList.UnionWith(getProjectsWithNoWebHooks());
                projectList.UnionWith(getProjectsNeedingScanBecauseExpiredTime(skyscraperProjectsInUse));
                projectList.UnionWith(getProjectsNeedingScanBecauseInvalidTimes(skyscraperProjectsInUse));

                _log.Info($"Filtered {projectList.Count} projects to scan (webhookscan).");
                return projectList.ToList();
            }
        }

        private HashSet<SkyScraperApiProject> getProjectsNeedingScanBecauseExpiredTime(IList<SkyscraperProject> skyscraperProjectsInUse)
        {
            // Projects with a null LastQueried are left out here; null dates are handled by the
            // invalid-times check, which has its own try. With _bim360FullRescan at 24, a project
            // last queried 25 hours ago (UTC) is selected.
            IList<SkyscraperProject> filteredSkyscraperProjectsTime = skyscraperProjectsInUse.Where(x => x.LastQueried.HasValue && ((DateTime.UtcNow - x.LastQueried.Value) > TimeSpan.FromHours(_bim360FullRescan))).ToList();
            // Logs the names of all expired projects before they are matched to the cache;
            // projects missing from the cache are logged here but not added below.
            if (filteredSkyscraperProjectsTime.Count > 0)
            {
                _log.Info("Adding " + string.Join(",", filteredSkyscraperProjectsTime.Select(x => x.Name)) + " expired time projects to scan.");
            }

            HashSet<SkyScraperApiProject> projectList = new HashSet<SkyScraperApiProject>();
            foreach (var sp in filteredSkyscraperProjectsTime)
            {
                // Only projects present in the current cache are returned, since the scan needs
                // the cached API project object.
                var proj = _cachedProjects.AllCachedProjects.Where(y => y.Id == sp.SkyscraperId).FirstOrDefault();
                if (proj != null)
                {
                    _log.InfoFormat("Adding {0} project to scan because it has not been scanned in {1} hours.", sp.Name, _bim360FullRescan);
                    projectList.Add(proj);
                }
            }
            if (projectList.Count > 0)
            {
                _log.Info("Adding " + projectList.Count + " projects needing rescan because time expired");
            }

            return projectList;
        }

        /// <summary>
        /// Selects linked projects whose last query time is null or later than the current UTC
        /// time, since neither can be compared with the expiry rule. A LastQueried one hour ahead
        /// of now is selected here.
        /// </summary>
        private HashSet<SkyScraperApiProject> getProjectsNeedingScanBecauseInvalidTimes(IList<SkyscraperProject> skyscraperProjectsInUse)
        {
            HashSet<SkyScraperApiProject> projectList = new HashSet<SkyScraperApiProject>();

            IList<SkyscraperProject> filteredSkyscraperProjectsTime = new List<SkyscraperProject>();
            // Errors while filtering are caught and the method returns an empty set, so this check
            // can never stop a webhook scan.
            try
            {
                filteredSkyscraperProjectsTime = skyscraperProjectsInUse.Where(x => (!x.LastQueried.HasValue || DateTime.UtcNow < x.LastQueried.Value)).ToList();
                if (filteredSkyscraperProjectsTime.Count > 0)
                {
                    _log.Info("Invalid last query times found for projects " + string.Format("{0} = {1} ", string.Join(",", filteredSkyscraperProjectsTime.Select(x => x.Name)), string.Join(",", filteredSkyscraperProjectsTime.Select(x => x.LastQueried.HasValue ? x.LastQueried.Value.ToString() : "null"))) + " expired time projects to scan.");
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Unable to check that last query dates are valid for {0}. Error: {1}", string.Join(",", skyscraperProjectsInUse.Select(x => x.Name)), ex));
                return projectList;
            }

            // As in the expiry check, only projects found in the cache are added.
            foreach (var sp in filteredSkyscraperProjectsTime)
            {
                var proj = _cachedProjects.AllCachedProjects.Where(y => y.Id == sp.SkyscraperId).FirstOrDefault();
                if (proj != null)
                {
                    _log.InfoFormat("Adding {0} project to scan because the query time {1} cannot be compared.", sp.Name, sp.LastQueried.HasValue ? sp.LastQueried.Value.ToString() : "NO VALUE");
                    projectList.Add(proj);
                }
            }
            if (projectList.Count > 0)
            {
                _log.Info("Adding " + projectList.Count + " projects needing rescan because invalid query times in database");
            }

            return projectList;
        }

        /// <summary>
        /// Gets the live projects.
        /// </summary>
        /// <param name="filterToProjectIdList">if null then get all user counts</param>
        /// <returns></returns>
        private IList<SkyScraperApiProject> getLiveProjectsInUse(
            IList<string> filterToProjectIdList,
            IList<SkyScraperApiProject> skyscraperProjects)
        {
            // A null list is rejected with an exception; BIM360SyncWebhooksCrawl passes the cached
            // project list after checking that it is not null.
            if (skyscraperProjects == null)
            {
                throw new ApplicationException("No inputted cached BIM360 Projects!");
            }

            // get all that we have to check, next the data store will be checked
            SkyscraperProjectService serviceProject = new SkyscraperProjectService(_connectionString);
            // The service takes the cached projects and returns the subset it treats as live; the
            // optional id filter is applied after.
            IList<SkyScraperApiProject> projectList = serviceProject.GetBIM360LiveProjects(skyscraperProjects);

            // filter out list if inputted
            if (filterToProjectIdList != null && filterToProjectIdList.Count > 0)
            {
                return projectList.Where(p => filterToProjectIdList.Contains(p.Id)).ToList();
            }

            return projectList;
        }
        /// <summary>
        /// Checks the token list in order: not empty, at most one primary, one primary present, and
        /// the primary able to acquire a token. Each failure logs a warning and returns false.
        /// </summary>
        internal bool HasA360ApiSetup()
        {
            if (null == _allOAuthTokenAccess || _allOAuthTokenAccess.Count == 0)
            {
                _log.WarnMExt("Invalid BIM360 OAuth data access count.  Please reauthorize from the Dalrafen host settings.");
                return false;
            }
            // Two or more primaries fail here before FirstOrDefault below could pick one of them.
            if (_allOAuthTokenAccess.Where(o => o.IsPrimary).ToList().Count > 1)
            {
                _log.WarnMExt("Invalid BIM360 OAuth data access.  Too many primary tokens!");
                return false;
            }

            var primary = _allOAuthTokenAccess.Where(o => o.IsPrimary).FirstOrDefault();
            if (primary == null)
            {
                _log.WarnMExt("Invalid BIM360 OAuth primary data access: No primary oAuth.  Please reauthorize from the Dalrafen host settings.");
                return false;
            }

            // Acquiring a token must succeed; the token's validity flags are checked separately in
            // CheckPrimaryOAuthDA.
            if (!primary.GetAuthToken().Success)
            {
                _log.WarnMExt("Invalid BIM360 OAuth token: Unable to acquire token.  Please reauthorize from the Dalrafen host settings.");
                return false;
            }


            return true;
        }

        /// <summary>
        /// Re-reads the primary from the current token list and sets it on the main client, without
        /// the checks ResetTokens logs.
        /// </summary>
        internal void RefreshPrimaryToken()
        {
            _bim360API.Set(BIM360OAuthCollection.GetPrimary(_allOAuthTokenAccess));
        }

        /// <summary>
        /// Finds the stored token with the same TokenIdentifier and marks it invalid; a token not
        /// in _allOAuthTokenAccess is only logged.
        /// </summary>
        private void setOAuthInvalid(ITokenDataAccess da)
        {
            var cached = _allOAuthTokenAccess.Where(o => o.TokenIdentifier == da.TokenIdentifier).FirstOrDefault();
            if (cached == null)
            {
                _log.Error("Unable to set oAuth invalid for " + da.PrintableInfo);
                return;
            }
            cached.SetOAuthIdentifierValid(false, true);
        }

        /// <summary>
        /// Throws AccessTokenException when the primary token is missing, has reached its refresh
        /// failure limit, cannot be acquired, is not valid, or is flagged invalid; otherwise
        /// returns true.
        /// </summary>
        internal bool CheckPrimaryOAuthDA()
        {
            OAuthTokenDataAccess primaryToken = BIM360OAuthCollection.GetPrimary(_allOAuthTokenAccess);
            if (primaryToken == null)
            {
                throw new AccessTokenException("Unable to get oAuth for primary token. Is the token deleted?");
            }

            if (primaryToken.MaxRefreshFailures)
            {
                throw new AccessTokenException("Max OAuth failures for " + primaryToken.PrintableInfo);
            }

            // Success of the request and IsValid are checked first; Invalid is a separate flag
            // tested after, and either one failing throws.
            ITokenResult requestToken = primaryToken.GetAuthToken();
            if (!requestToken.Success || !requestToken.Token.IsValid)
            {
                throw new AccessTokenException("Unable to find valid token for " + primaryToken.PrintableInfo);
            }
            if (requestToken.Token.Invalid)
            {
                throw new AccessTokenException("Token is marked as invalid " + primaryToken.PrintableInfo);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds _currentModels from every model stored in the database, keyed by model id.
        /// </summary>
        private void getCurrentModelsInUse(BIM360Api _apiToSet)
        {
            SkyscraperProjectService serviceProject = new SkyscraperProjectService(_connectionString);
            IList<SkyscraperProjectModel> modelsInUse = serviceProject.GetAllSkyscraperProjectModels();

            Dictionary<string, SkyScraperApiModel> inUseModels = new Dictionary<string, SkyScraperApiModel>();
            try
            {
                foreach (var pm in modelsInUse)
                {
                    // The first record for a model id wins; later records with the same id are
                    // ignored.
                    if (!inUseModels.ContainsKey(pm.ModelId))
                        inUseModels.Add(pm.ModelId, new BIM360ModelCreator(pm.GetModelBuilder()).GetModel());
                }

                // Assigned only after every model converts; if one throws, the empty catch keeps
                // the previous _currentModels.
                _currentModels = new CurrentSkyscraperModels(inUseModels);
            }
            catch
            {
                // bad data with model possible gets us here - worst case we cannot set
            }
        }

        /// <summary>
        /// Starts from the primary client and switches to a copy bound to the project's own token
        /// when GetProjectOAuthDA finds one. Callers pass -1 and "UNKNOWN" when no Dalrafen project
        /// exists.
        /// </summary>
        private BIM360Api getBIM360ApiForProject(int projectId, string projName)
        {
            var bim360Api = _bim360API;
            OAuthTokenDataAccess projectOAuthToken = _oAuthService.GetProjectOAuthDA(projectId, projName, _allOAuthTokenAccess);
            if (projectOAuthToken != null)
            {
                bim360Api = BIM360Api.Copy(projectOAuthToken, _bim360API);
            }
            // Each client lookup reloads the stored models from the database, so every project
            // scan compares against current data.
            getCurrentModelsInUse(bim360Api);
            return bim360Api;
        }

        /// <summary>
        /// Wrapper that logs and swallows any exception from BIM360SyncWebhooksCrawl and returns
        /// false in that case.
        /// </summary>
        internal bool CheckSyncWebTimes()
        {
            try
            {
                return BIM360SyncWebhooksCrawl();
            }
            catch (Exception ex)
            {
                _log.Info("Uncaught error while crawling BIM360 model sync changes.  Trying again in a few minutes..." + ex);
            }
            return false;
        }


        /// <summary>
        /// Asks the change service for the last update time of each given project and returns those
        /// updated after their last query time in the database. A failed request returns an empty
        /// set.
        /// </summary>
        internal HashSet<SkyScraperApiProject> GetProjectsNeedingWebHookScan(IList<SkyScraperApiProject> apiProjectsInUse, Dictionary<string, DateTime> projectsInUseLastQueried)
        {
            _log.Debug("Checking webhooks for rescan response");
            IRestResponse response = null;
            if (!_syncChangedProjects.Get(CreateJSONHelper.GetProjectJSONForDataManagementChanges(apiProjectsInUse), "/Updates/Index", null, ref response))
            {
                _log.Error("Error retrieving BIM360 Web Hooks Project modification dates from the api! Will scan all projects");
                return new HashSet<SkyScraperApiProject>();
            }
            else
            {
                _log.Debug("Checking webhooks for rescan response " + response.Content);
            }

            HashSet<SkyScraperApiProject> deliveryLoadNeeded = new HashSet<SkyScraperApiProject>();
            // The response body is a JSON array; each object carries a ProjectId and a LastUpdated
            // value.
            foreach (JObject webhook in JsonConvert.DeserializeObject<JArray>(response.Content))
            {
                string pId = JSONUtils.LookupJSONValue(webhook, "ProjectId");

                // Entries for projects not in the given list are ignored.
                SkyScraperApiProject foundProj = apiProjectsInUse.Where(x => x.Id == pId).FirstOrDefault();

                if (foundProj != null)
                {
                    DateTime hubLastUpdated = SkyScraperApiProject.GetLastUpdated(JSONUtils.LookupJSONValue(webhook, "LastUpdated"), (msg) => { _log.Debug(msg); });

                    DateTime lastMetaModified = DateTime.UtcNow;
                    // Projects with no stored query time are skipped rather than scanned. Example:
                    // a project queried at 09:00 whose hub update is at 09:30 is added; one
                    // queried at 09:30 with an update at 09:00 is not.
                    if (!projectsInUseLastQueried.TryGetValue(foundProj.Id, out lastMetaModified))
                    {
                        _log.Info("No date queried information found in " + foundProj.Name + " : " + foundProj.Id + "   Skipping...");
                    }
                    // see if we need to reload this index (data stored in etag)
                    else if (lastMetaModified < hubLastUpdated)
                    {
                        _log.Info("Web hooks indicate a re-scan needed for: " + foundProj.Name);
                        deliveryLoadNeeded.Add(foundProj);
                    }
                }
            }

            _log.Debug("Loading of modification dates complete");
            return deliveryLoadNeeded;
        }

        /// <summary>
        /// Reads model sync-to-central changes for live projects and stores each model's new
        /// version and date. Returns false when there is no cache, no live project or no change,
        /// and true after processing changes even if some models failed.
        /// </summary>
        internal bool BIM360SyncWebhooksCrawl(IList<string> projectIdList = null)
        {
            try
            {

                // start timing
                DateTime start = DateTime.Now;

                // The project cache exists only after a crawl or webhook check has called
                // queryForAvailableProjects, so until then this returns false without calling the
                // API.
                if (_cachedProjects == null || _cachedProjects.AllCachedProjects == null)
                {
                    return false;
                }

                _log.InfoFormat("Checking {0} BIM360 projects {1} for Synch to Central activity...", (projectIdList != null && projectIdList.Count > 0 ? projectIdList.Count.ToString() : "all"), BIM360Helper.GetScanDescription(BIM360Helper.BIM360ScanType.LiveProjectsScan));

                IList<SkyScraperApiProject> liveProjectsInUse = getLiveProjectsInUse(projectIdList, _cachedProjects.AllCachedProjects);
                if (liveProjectsInUse == null || liveProjectsInUse.Count == 0)
                {
                    _log.Debug("No BIM360 projects need model webhook rescanning.");
                    return false;
                }

                _log.Info("Found " + liveProjectsInUse.Count.ToString() + " BIM360 projects connected to Dalrafen projects. Checking for model sync changes.");
                _log.Info("Checking BIM360 models (" + BIM360Helper.GetScanDescription(BIM360Helper.BIM360ScanType.LiveProjectsScan) + ")");
                // Null (request or parse failure) and empty are both treated as nothing to update.
                var verify_later_sync_change_dates = GetModelsWithALaterSyncToCentral(liveProjectsInUse);
                if (verify_later_sync_change_dates == null || verify_later_sync_change_dates.Count == 0)
                {
                    _log.Info("No model sync changes since last scan. Update is not needed.");
                    return false;
                }

                SkyscraperProjectService serviceProject = new SkyscraperProjectService(_connectionString);
                _log.Info("Found " + verify_later_sync_change_dates.Count.ToString() + " model sync changes");
                List<string> failedModels = new List<string>();
                int i = 0;
                foreach (var m in verify_later_sync_change_dates)
                {
                    _log.Debug(string.Format("Reading synced models for BIM360 {0}/{1}-{2}", ++i, verify_later_sync_change_dates.Count, m.ModelId));
                    DateTime syncedLastUpdated;
                    try
                    {
                        // Parsed with the invariant culture; RoundtripKind keeps the kind from the
                        // text, so a value ending in Z becomes a UTC time.
                        syncedLastUpdated = DateTime.Parse(m.LastUpdated, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    }
                    catch (Exception ex)
                    {
                        _log.Warn("Unable to parse modelLastUpdated (" + m.LastUpdated + ") to date. Skipping model sync update. Details: " + ex.Message);
                        continue;
                    }
                    // A null result counts as a failure and is reported by model and project name,
                    // or by project id when the project is not found.
                    if (serviceProject.SyncSkyscraperModelDates(
                        m.ProjectId,
                        m.ModelId,
                        m.ModelVersion,
                        syncedLastUpdated) == null)
                    {
                        SkyscraperProject proj = serviceProject.GetSkyscraperProject(m.ProjectId);
                        failedModels.Add(string.Format("Model {0} in Project {1}", m.ModelId, proj != null ? proj.Name : m.ProjectId));
                    }
                }
                if (failedModels.Count > 0)
                {
                    // Failures are logged at debug level only and do not change the return value.
                    _log.DebugFormat("{0} models in active projects failed to sync: {1} Model might be hidden/removed from the project but web hooks still exist.", failedModels.Count, string.Join(",", failedModels));
                }
                TimeSpan duration = DateTime.Now - start;

                _log.Info("BIM360 scan for model synch changes completed for " + liveProjectsInUse.Count.ToString() +
                    " Dalrafen BIM360 projects");

                return true;

            }
            catch (Exception ex)
            {
                _log.Warn("Uncaught error while crawling BIM360 model sync changes.  Trying again in a few minutes..." + ex);
                throw;
            }
        }


        /// <summary>
        /// Refreshes the project list when its timer has run out, then makes sure every linked
        /// project has file webhooks and that sync webhooks are registered. Any exception is logged
        /// and swallowed, so the caller never sees it.
        /// </summary>
        internal void CheckAndAddDataAndSyncWebHooks()
        {
            try
            {
                if (!HasA360ApiSetup())
                {
                    _log.Debug("No BIM360 api setup to crawl...");
                    return;
                }

                // start timing
                var start = System.DateTime.Now;

                // Uses the same timer as the model crawl, so a project-list reload here also
                // postpones the next one there.
                bool fullScanProjectsList = rescanBIM360ProjectListBasedOnTime();
                _log.InfoFormat("Checking {0} BIM360 projects for webhooks ({1})...", ("all"), ((fullScanProjectsList) ? "full project list scan" : "webhooks only scan"));
                queryForAvailableProjects(fullScanProjectsList);

                // After the list refresh, a token flagged invalid stops the run before any webhook
                // calls are made.
                if (_bim360API.Token.Invalid)
                    return;

                _log.Info("Found " + _cachedProjects.AllCachedProjects.Count.ToString() + " total BIM360 projects in all Hubs.");

                SkyscraperProjectService serviceProject = new SkyscraperProjectService(_connectionString);
                IList<string> projectsInUseIds = serviceProject.GetAllUsedSkyscraperProjectsIds();
                // Only cached projects linked to Dalrafen projects are checked for webhooks.
                IList<SkyScraperApiProject> apiProjectsInUse = _cachedProjects.AllCachedProjects
                    .Where(p => projectsInUseIds.Contains(p.Id)).ToList();

                _log.Info("Found " + apiProjectsInUse.Count.ToString() + " BIM360 projects connected to Dalrafen projects.");
                _log.Info("Checking WebHooks...");
                // Cleared before the check so the list holds only projects that failed in this
                // run; getProjectsWithNoWebHooks then adds them to each webhook-only scan until a
                // later run succeeds for them.
                _apiProjectsNoWebHooks.Clear();
                if (checkAllWebHooks(apiProjectsInUse, _apiProjectsNoWebHooks))
                {
                    _log.Info("WebHooks look good...");
                }
                else
                {
                    _log.InfoFormat("{0}/{1} projects failed to create webhooks!  Will always scan.", _apiProjectsNoWebHooks.Count, apiProjectsInUse.Count);
                    _log.InfoFormat("Projects without WebHooks: ");
                    for (int j = 0; j < _apiProjectsNoWebHooks.Count; j++)
                    {
                        _log.InfoFormat(string.Format("{0} - {1}({2}", j + 1, _apiProjectsNoWebHooks[j].Name, _apiProjectsNoWebHooks[j].Id));
                    }
                }

                System.TimeSpan messageSpacing = System.DateTime.Now - start;

                _log.Info("BIM360 WebHooks scan completed for " + _cachedProjects.AllCachedProjects.Count.ToString() +
                    " BIM360 projects(" + apiProjectsInUse.Count.ToString() + " in Dalrafen). " + TimeElapsed.DurationInMinutes(messageSpacing.TotalMinutes));
            }
            catch (Exception ex)
            {
                _log.Info("Uncaught error while crawling BIM360 Projects for webhooks.  Trying again tomorrow." + ex.ToString());
            }
        }

        /// <summary>
        /// Having the issue where models are not updated on the BIM360 person side.  At least once delivery
        /// so why not?
        /// </summary>
        /// <param name="apiProjectsInUse"></param>
        public IList<ModelDates> GetModelsWithALaterSyncToCentral(IList<SkyScraperApiProject> apiProjectsInUse)
        {
            _log.Debug("Checking webhooks for rescan response");
            IRestResponse response = null;
            if (!_syncChangedProjects.Get(CreateJSONHelper.GetProjectJSONForDataManagementChanges(apiProjectsInUse), "/ModelUpdates/Index", _lastScan, ref response))
            {
                _log.Error("Error retrieving BIM360 Web Hooks Project modification dates from the api! Will scan all projects.  Details: " + CreateJSONHelper.GetProjectJSONForDataManagementChanges(apiProjectsInUse));
                return null;
            }
            try
            {
                // _lastScan moves to now as soon as the request succeeds, before the body is
                // parsed, so the next query starts from this point.
                _lastScan = DateTime.UtcNow;
                return JsonConvert.DeserializeObject<List<ModelDates>>(response.Content);
            }
            catch (Exception)
            {
                _log.Error("Unable to parse the response selected folder sync data");
            }

            _log.Debug("Loading of modification dates complete");
            return null;
        }

        /// <summary>
        /// All webhooks to watch must be checked on a per tokenid basis -- we dont know what tokens the projects have.
        /// </summary>
        /// <param name="projectsToWatch"></param>
        /// <returns>true if the projects already exist, else add the ones that do not</returns>
        private bool checkAllWebHooks(IList<SkyScraperApiProject> projectsToWatch, IList<SkyScraperApiProject> apiProjectsNoWebHook)
        {
            try
            {
                ProjectService serviceProjects = new ProjectService(_connectionString);

                _log.Debug("Starting load of Web Hooks.");
                int noHooks = 0;
                int projectCount = 0;

                foreach (SkyScraperApiProject projectToWatch in projectsToWatch)
                {
                    try
                    {
                        // p is null when no Dalrafen project has this external id; the client
                        // lookup below then uses -1 and "UNKNOWN".
                        Project p = serviceProjects.GetByExternalId(projectToWatch.Id);


                        var supportedExtensions = _projectSettingsService.GetSupportedExtensions(p);
                        var tokenApi = getBIM360ApiForProject(p != null ? p.Id : -1, p != null ? p.Name : "UNKNOWN");
                        _log.DebugFormat("Checking Data WebHooks for BIM360 project {0}/{1} - {2} - {3} OAuth Token",
                            ++projectCount,
                            projectsToWatch.Count,
                            projectToWatch.Name,
                            tokenApi.GetTokenDataAccess().PrintableInfo);

                        // Each failing project is added at most once to the no-webhook list and
                        // counted.
                        if (!checkWebHooksForProject(tokenApi, projectToWatch, supportedExtensions))
                        {
                            if (!_apiProjectsNoWebHooks.Contains(projectToWatch))
                                _apiProjectsNoWebHooks.Add(projectToWatch);
                            noHooks++;
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.WarnMExt("Adding all BIM360 Data WebHooks for project:" + projectToWatch.Name + " returned error. Exception: " + exc.Message);
                        if (!_apiProjectsNoWebHooks.Contains(projectToWatch))
                            _apiProjectsNoWebHooks.Add(projectToWatch);
                        noHooks++;
                    }
                }

                IDictionary<string, List<string>> foldersToWatchForSync = getFoldersToWatchForSync(projectsToWatch);

                // Sync webhooks are registered for every project in the list, including those
                // whose file webhooks failed above.
                _bim360SyncWebHooks.AddSyncWebHooks(projectsToWatch, foldersToWatchForSync);

                return noHooks == 0;
            }
            catch (Exception ex)
            {
                _log.Error("Exception retrieving BIM360 Web Hooks from the api!", ex);
                foreach (SkyScraperApiProject p in projectsToWatch)
                {
                    if (!apiProjectsNoWebHook.Contains(p))
                        apiProjectsNoWebHook.Add(p);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the top folders of each project to watch for sync to central changes, skipping the plans folder.
        /// When a project has no top folders, its working root folders are used instead.
        /// </summary>
        private IDictionary<string, List<string>> getFoldersToWatchForSync(IList<SkyScraperApiProject> projectsToWatch)
        {
            // create the list to watch for BIM360
            IDictionary<string, List<string>> allFoldersToWatchForSync = new Dictionary<string, List<string>>();

            foreach (SkyScraperApiProject projectToWatch in projectsToWatch)
            {
                try
                {
                    Project p = _projectService.GetByExternalId(projectToWatch.Id);
                    // Each project's folders are listed with the client for its own token, since
                    // the primary token may not see them.
                    var tokenApi = getBIM360ApiForProject(p != null ? p.Id : -1, p != null ? p.Name : "UNKNOWN");
                    List<ForgeTopFolder> topFolders = null;
                    {
                        _log.Debug("Loading Top Folders.");
                        // populate the top level folders (thus making other 'check with subfolders true' meaningless)
                        topFolders = tokenApi.GetFolderUtil().GetTopFolders(projectToWatch);

                        if (topFolders == null || topFolders.Count == 0)
                        {
                            _log.Info("No Top folders Found for " + projectToWatch.Name + ".");
                        }
                        else
                        {
                            _log.Debug(string.Format("{0} Top folders Found for {1} : {2}", topFolders.Count, projectToWatch.Name, string.Join(",", topFolders.Select(f => f.Name))));
                        }
                    }

                    if (topFolders != null && topFolders.Count > 0)
                    {
                        List<string> folders = new List<string>();
                        foreach (ForgeTopFolder s in topFolders)
                        {
                            // ToLower makes the match case-insensitive, so "Plans" and "PLANS" are
                            // skipped too.
                            if (s.Name.ToLower() == ("plans"))
                            {
                                continue;
                            }

                            folders.Add(s.Id);
                        }
                        // Dictionary.Add throws on a repeated project id; the catch below then
                        // logs it and skips that project.
                        allFoldersToWatchForSync.Add(projectToWatch.Id, folders);
                    }
                    else
                    {
                        _log.Info("No Top folders Found for " + projectToWatch.Name + ". Getting working folders.");
                        allFoldersToWatchForSync.Add(projectToWatch.Id, _projectService.GetRootsByExternalId(projectToWatch.Id));
                    }

                }
                catch (Exception exc)
                {
                    _log.WarnMExt("Unable to populate sync web hook folders for project:" + projectToWatch.Name + " returned error. Exception: " + exc.Message);
                    continue;
                }
            }

            return allFoldersToWatchForSync;
        }

        /// <summary>
        /// Makes sure the project has one file webhook per folder and event type for the token in
        /// use. Returns true when the hooks are valid or all add calls returned, and false when no
        /// folders are visible or an exception occurs.
        /// </summary>
        private bool checkWebHooksForProject(BIM360Api bim360Api, SkyScraperApiProject projectToWatch, IList<string> extensionsToSupport)
        {
            try
            {
                try
                {
                    // what existing webhooks i can see - of the tokens
                    BIM360WebHooks webHookUtil = bim360Api.GetWebHooksUtil();
                    if (webHookUtil == null)
                    {
                        throw new ApplicationException("No Access to web hooks utilities!");
                    }


                    // Target folders are the ones visible to this client's token; with none, no
                    // hooks can be added and the project counts as lacking webhooks.
                    IList<string> targetWebHookFolderIds = BIM360WebHookUtils.GetTargetFolders(bim360Api, projectToWatch);
                    if (targetWebHookFolderIds == null || targetWebHookFolderIds.Count == 0)
                    {
                        _log.Warn("No Top folders are exposed to the authorized user for project " + projectToWatch.Name + ". Any new web hooks can not be added.");
                        return false;
                    }

                    _log.Debug("Starting load of Web Hooks for project: " + projectToWatch.Name + string.Format(". {0} top folders to watch for file changes.", targetWebHookFolderIds.Count));

                    IList<WebHookDetails> existingHooks = _cachedWebHooks.Get(projectToWatch.Id);

                    if (existingHooks != null && existingHooks.Count > 0)
                    {
                        _log.Debug(string.Format("Validating {0} web hooks {1}", existingHooks.Count, projectToWatch.Name));
                        // Full match for this token skips adding. Validation also deletes hooks on
                        // folders that are no longer targets and removes them from the cache.
                        if (validateRightFolder(webHookUtil, targetWebHookFolderIds, existingHooks, bim360Api.GetTokenDataAccess().TokenIdentifier))
                        {
                            _log.Debug(string.Format("The correct Web hooks already exist for project {0}. Skipping initialization.", projectToWatch.Name));
                            return true;
                        }
                    }

                    // Re-read because validateRightFolder may have removed stale hooks from the
                    // cache.
                    existingHooks = _cachedWebHooks.Get(projectToWatch.Id);

                    // add any needed hook
                    foreach (var folderUrn in targetWebHookFolderIds)
                    {
                        int added = 0;
                        int total = 0;
                        // One hook per folder and event type. An existing cached hook counts only
                        // when folder, event and the callback URL in the condition all match;
                        // anything else is added.
                        foreach (string hookEventType in BIM360WebHooks.HookEvents)
                        {
                            // do I already have this event type filtered with this extension?
                            if (existingHooks.FirstOrDefault(x => folderUrn == x.FolderUrn && hookEventType == x.Event && x.CallbackUrl == "https://auth.vendor.example/Updates/Index") != null)
                            {
                                _log.Debug(string.Format("The correct Web hooks already exist for project {0}. Skipping initialization.", projectToWatch.Name));
                                continue;
                            }
                            else
                            {
                                WebHookDetails.AddedResultType added_result = webHookUtil.AddFileDataWebHook(hookEventType,
                                    folderUrn, projectToWatch.Id, projectToWatch.Name,
                                    WebHookDetails.DefaultExtensionFilter, bim360Api.GetTokenDataAccess().TokenIdentifier);
                                if (added_result == WebHookDetails.AddedResultType.Created)
                                    _log.Info("Added Web hooks for project " + projectToWatch.Name + ". Details: " + hookEventType + " : " + folderUrn);
                                else if (added_result == WebHookDetails.AddedResultType.Failure)
                                    _log.Info("Failed to add Web hooks for project " + projectToWatch.Name + ". Details: " + hookEventType + " : " + folderUrn);

                                // The attempt is cached with its result even on failure, so the
                                // cache records every attempted folder and event pair.
                                _cachedWebHooks.Add(WebHookDetails.CreateInternal(folderUrn, projectToWatch.Id, hookEventType, WebHookDetails.DefaultExtensionFilter,
                                    bim360Api.GetTokenDataAccess().TokenIdentifier, added_result));

                                if (added_result == WebHookDetails.AddedResultType.Created)
                                    added++;

                                total++;
                            }
                        }

                        // A partial count is only logged at debug level; the method still returns
                        // true.
                        if (added != total)
                        {
                            _log.Debug(string.Format("{0}/{1} web hooks were created for project {2}", added, total, projectToWatch.Name));
                        }
                    }

                    existingHooks = _cachedWebHooks.Get(projectToWatch.Id);
                }
                catch (Exception exc)
                {
                    _log.Warn("Adding all BIM360 WebHooks for project: " + projectToWatch.Name + " returned error. Exception: " + exc.Message);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Exception retrieving BIM360 Web Hooks from the api!", ex);
                return false;
            }
        }

        /// <summary>
        /// Counts this token's cached hooks whose folder is a target and deletes the rest, removing
        /// each from the cache only if the delete succeeds. Returns true only when the count equals
        /// the number of event types.
        /// </summary>
        private bool validateRightFolder(BIM360WebHooks webHookUtil, IList<string> targetWebHookFolderIds, IList<WebHookDetails> existingHooks, int currentTokenId)
        {
            int found = 0;
            // what is the count of folder/event combos i got
            List<string> foundHooks = new List<string>();
            // Hooks made under other tokens are left alone, since this token cannot manage them.
            foreach (WebHookDetails jHook in existingHooks.Where(x => x.TokenId == currentTokenId))
            {
                // supports this hook (folder, event)
                if (targetWebHookFolderIds.Contains(jHook.FolderUrn))
                {
                    foundHooks.Add("Folder=" + jHook.FolderUrn + "--Event=" + jHook.Event);
                    found++;
                }
                else
                {
                    _log.Warn("My Web hook is not on the correct top folder, removing.");
                    if (webHookUtil.DeleteDataWebHook(jHook))
                    {
                        _cachedWebHooks.Remove(jHook);
                    }

                }
            }


            // then time for a full init?
            if (found > 0 && found < BIM360WebHooks.HookEvents.Count)
            {
                _log.Warn(string.Format("{0} Web hooks are missing. We will try to add. Found: {1}.", BIM360WebHooks.HookEvents.Count - found, string.Join(",", foundHooks)));
                return false;
            }

            return found == BIM360WebHooks.HookEvents.Count;
        }

        /// <summary>
        /// Returns a set copy of the projects the last webhook check recorded as lacking webhooks;
        /// empty before any check or after a fully successful one.
        /// </summary>
        internal HashSet<SkyScraperApiProject> getProjectsWithNoWebHooks()
        {
            if (_apiProjectsNoWebHooks == null || _apiProjectsNoWebHooks.Count == 0)
            {
                return new HashSet<SkyScraperApiProject>();
            }

            _log.InfoFormat("Adding {0} projects to scan because they do not have web hooks.", _apiProjectsNoWebHooks.Count);

            HashSet<SkyScraperApiProject> list = new HashSet<SkyScraperApiProject>();
            foreach (SkyScraperApiProject p in _apiProjectsNoWebHooks)
            {
                if (!list.Contains(p))
                    list.Add(p);
            }

            _log.Info("Adding " + list.Count + " projects needing rescan because webhooks were never added.");
            return list;
        }
    }
}
