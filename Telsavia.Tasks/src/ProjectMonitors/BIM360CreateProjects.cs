/*
 * Creates new Dalrafen projects for BIM360 projects found in the cached project list, then syncs
 * their models into the project tables and sends a notification. CreateNewProjects first filters
 * every cached project through needsProjectCreation, which checks settings, hub, the session list,
 * token ownership, existing projects and age since first scan. It then calls createNewProject for
 * each survivor. Project ids created in a session are kept in _createdThisSession and written to
 * the monitoring session's isolated storage, so a later scan in the same session does not create
 * the same project twice.
 */
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.DataServices;
using Telsavia.Tasks.Debug;
using Telsavia.Tasks.Helpers;
using Telsavia.Tasks.HostApi;
using Telsavia.Tasks.Services;

using Dalrafen.SkyScraperApiProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// This class handles auto-creation of projects.
    /// This creates new Dalrafen projects, then synchs the BIM360 Models and the SkyscraperProjectModel table.
    /// </summary>
    internal class BIM360CreateProjects
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string _defaultRevitVersion;
        /// <summary>
        /// Source of the projects to consider and of the check that a project came from a given
        /// token.
        /// </summary>
        private BIM360CachedProjects _cachedProjects;
        private MonitoringSessionIsolatedStorage _scanIsolatedStorage;
        /// <summary>
        /// External BIM360 project ids already created; loaded from isolated storage in the
        /// constructor and saved again after each successful creation.
        /// </summary>
        private IList<string> _createdThisSession;
        private string _connectionString;
        private Settings _settings;
        private BIM360Api _bim360API;
        private Notifications _notifications;
        private ProjectService _projectService;

        /// <summary>
        /// defaultRevitVersion is the fallback used when a BIM360 project reports no Revit version;
        /// an empty value means such projects cannot be created.
        /// </summary>
        public BIM360CreateProjects(string connStr, BIM360CachedProjects cachedProjects, Settings settings, BIM360Api defaultAPI, MonitoringSessionIsolatedStorage scanIsolatedStorage, string defaultRevitVersion = @"")
        {
            DebugTestingUtil.QualifyNotNull(defaultAPI, @"defaultAPI");
            DebugTestingUtil.QualifyNotNull(scanIsolatedStorage, @"scanIsolatedStorage");
            DebugTestingUtil.QualifyNotNull(cachedProjects, @"cachedProjects");
            DebugTestingUtil.QualifyNotNull(settings, @"settings");

            _cachedProjects = cachedProjects;
            _settings = settings;
            _bim360API = defaultAPI;
            _connectionString = connStr;
            _defaultRevitVersion = defaultRevitVersion;
            if (!string.IsNullOrEmpty(_defaultRevitVersion))
            {
                _log.InfoFormat($@"Default Revit version for new projects: {_defaultRevitVersion} ");
            }
            // Reloads ids created earlier in the same monitoring session, so a restarted scan does
            // not create them again.
            if (scanIsolatedStorage != null)
            {
                _scanIsolatedStorage = scanIsolatedStorage;
                _createdThisSession = scanIsolatedStorage.GetBIM360NewProjectsCreated();
            }
            else
            {
                _log.Info("No isolated storage to write new projects.");
            }
            if (_createdThisSession == null)
            {
                _createdThisSession = new List<string>();
            }
            else
            {
                var i = 0;
                foreach (var createdAlready in _createdThisSession)
                {
                    _log.Info($@"{++i}/{_createdThisSession.Count} Created this session : {createdAlready}");
                }
            }
            // The sender address and template folder come from settings, with built-in defaults
            // used when the settings are absent.
            _notifications = new Notifications(connStr, _settings, _settings.Get(@"Smtp From Email", @"dalrafen@notify.example"), _settings.Get(@"Email Template Folder", @"C:\inetpub\wwwroot\CentralAdministrator\EmailTemplates\"));
            DebugTestingUtil.QualifyNotNull(_notifications, @"_notifications");
            _projectService = new ProjectService(_connectionString);
        }

        /// <summary>
        /// Runs the two passes separately, so every eligibility check finishes before any project
        /// is created. Returns only the number of successful creations; failures are logged and
        /// retried on a later scan because they are never added to the session list.
        /// </summary>
        internal int CreateNewProjects()
        {
            var newProjects = new List<SkyScraperApiProject>();
            foreach (var project in _cachedProjects.AllCachedProjects)
            {
                if (needsProjectCreation(project))
                {
                    newProjects.Add(project);
                }
            }
            var created = new List<SkyScraperApiProject>();
            if (newProjects.Count > 0)
            {
                _log.Info($@"Found {newProjects.Count} BIM360 projects to create");
                foreach (var projectToCreate in newProjects)
                {
                    if (createNewProject(projectToCreate, created.Count)) { _log.Info($@"New Dalrafen Project created for {projectToCreate} BIM360 project."); created.Add(projectToCreate); }
                    else { _log.Warn($@"New Dalrafen Project FAILED to create for {projectToCreate} BIM360 project."); }
                }
            }
            return created.Count;
        }

        /// <summary>
        /// Each check returns false at the first failure, so the cheap settings checks run before
        /// the database lookups.
        /// </summary>
        private bool needsProjectCreation(SkyScraperApiProject sp)
        {
            var pid = sp.Id;
            // only running in auto-creation mode?
            if (!_settings.GetBool(@"Auto-Create Newly Found Projects", false))
            {
                return false;
            }
            var bim360HubToLook = _settings.Get(@"Default BIM360 Hub", @"");
            // does there need to be a specific hub to look at?
            if (string.IsNullOrEmpty(bim360HubToLook))
            {
                return false;
            }
            // is this project on the hub that needs to be looked at?
            if (bim360HubToLook.ToLower() != sp.HubName.ToLower())
            {
                return false;
            }
            if (_createdThisSession == null)
            {
                _createdThisSession = new List<string>();
            }
            if (_createdThisSession.Contains(sp.Id))
            {
                _log.Debug($"NEW Dalrafen project already created in this session for {sp}");
                return false;
            }

            if (_cachedProjects == null)
            {
                return false;
            }

            // Only projects visible through the primary token of the default API are created, so
            // projects found only under other tokens are skipped.
            if (!_cachedProjects.IsFromOAuth(_bim360API.GetTokenDataAccess().TokenIdentifier, pid))
            {
                _log.Debug($"NEW Dalrafen project can not be created because {sp} was not part of the primary oAuth  {_bim360API.GetTokenDataAccess().TokenIdentifier}");
                return false;
            }

            // make sure there isn't a Dalrafen project already associated
            var ps = new ProjectService(_connectionString);

            // Any existing Dalrafen project with this external id blocks creation, and no date
            // check or log follows.
            var sameId = ps.GetAllByExternalId(pid);

            if (sameId == null || sameId.Count == 0)
            {
                _log.Debug($"Found potential new project: {sp}, checking dates.");
                SkyscraperProjectService skyScraperService = new SkyscraperProjectService(_connectionString);

                var spp = skyScraperService.GetSkyscraperProject(pid);

                // Age is measured from the first time the project was scanned. Example: 3 days
                // returns true; 10 days logs at Info level and returns false; 45 days logs only at
                // Debug level and returns false.
                var difference = DateTime.UtcNow - spp.InitialScanDate;
                if (difference < TimeSpan.FromDays(7))//only do this if it's under a week old....
                {
                    _log.Debug($"Dalrafen project for {spp.Name} ({spp.SkyscraperId}) needs auto-creation.");
                    return true;
                }
                else if (difference < TimeSpan.FromDays(30))
                {
                    _log.Info($"Dalrafen project for {spp.Name} ({spp.SkyscraperId}) can not be created because the time ({TimeElapsed.InDays(difference.TotalDays)}) is over a week since inital scan!");
                }
                else
                {
                    _log.Debug($"Dalrafen project for {spp.Name} ({spp.SkyscraperId}) can not be created because the time ({TimeElapsed.InDays(difference.TotalDays)}) is over a week since inital scan!");
                }
            }
            return false;
        }

        private bool createNewProject(SkyScraperApiProject ssProj, int numberCreated)
        {
            var col404 = false;
            var defaultProjectTemplate = _settings.GetProjectTemplate();
            var docList = new List<SkyScraperApiModel>();
            // Limits the model search to the default supported file extensions and asks for
            // version data.
            var searchParams = SearchParameters.getFilterByFileTypeSearch(string.Join(@",", ProjectSettingsService.GetDefaultSupportedExtensions()));
            searchParams.PopulateProjectVersion = true;
            // The returned flag marks that errors occurred in the document search. It is passed on
            // to the sync so that models are not removed from the table based on a partial list.
            col404 = _bim360API.GetModelsInProject(docList, ssProj, searchParams);
            if (col404)
            {
                _log.Warn($@" => Errors occured in document search with Project OAuth Token {_bim360API.GetTokenDataAccess().PrintableInfo}");
            }
            // The project's own Revit version wins; the configured default is used only when it is
            // empty.
            var autocreateRevit = string.IsNullOrEmpty(ssProj.RevitVersion) ? _defaultRevitVersion : ssProj.RevitVersion;
            if (string.IsNullOrEmpty(autocreateRevit))
            {
                _log.Error($"Unable to create new Dalrafen project from {ssProj.Id} because the Revit version wasn't found. Will try again next scan");
                return false;
            }

            var cp = new CreateNewProject(_connectionString, _settings);
            var name = ssProj.Name;
            // Replaces each invalid path character in the name with '_'; the lookup after creation
            // uses this cleaned name.
            foreach (var ic in System.IO.Path.GetInvalidPathChars())
            {
                name = name.Replace(ic, '_');
            }
            var create = new NewBIM360Project(name, ssProj.Id, autocreateRevit, defaultProjectTemplate);
            _log.Info($@"Creating NEW Dalrafen Project referencing BIM360 data management:  {ssProj}, Revit version {autocreateRevit}." + (string.IsNullOrEmpty(defaultProjectTemplate) ? @"" : @"Using template " + defaultProjectTemplate));
            var createResult = cp.CreateProject(create);
            if (createResult)
            {
                try
                {
                    // Records and saves the id before syncing, and in its own try block, so a
                    // storage failure is only logged and does not stop the sync or the
                    // notification.
                    if (_createdThisSession == null)
                    {
                        _createdThisSession = new List<string>();
                    }
                    if (!_createdThisSession.Contains(ssProj.Id))
                    {
                        _createdThisSession.Add(ssProj.Id);
                    }
                    if (_scanIsolatedStorage == null)
                    {
                        _log.Info("No isolated storage to write new projects.");
                    }
                    else
                    {
                        _scanIsolatedStorage.SetBIM360NewProjectsCreated(_createdThisSession);
                    }
                }
                catch(Exception isoExc)
                {
                    _log.Error(@"Unable to add new project to isolated storage " + isoExc.ToString());
                }
                // Syncs just this project with the models found above under the primary token id.
                BIM360SyncProjectTables.sync(_connectionString, new List<SkyScraperApiProject>() { ssProj }, false, docList, col404, _bim360API.GetTokenDataAccess().TokenIdentifier);
            }
            else
            {
                return false;
            }
            // Looks the project up by the cleaned name. A missing match is logged and skips the
            // email, but the method still returns true because creation succeeded.
            var dp = _projectService.GetProjectByName(create.Name);
            if (dp == null)
            {
                _log.Error($@"ODD: Project says it was created via API, but no matching database project was found with name: {create.Name}");
            }
            else
            {
                _log.Info($@"Sending Email notifications about autocreate of project {dp.Name}");
                _notifications.SendAutoCreatedBIM360(dp);
            }
            return true;
        }
    }
}
