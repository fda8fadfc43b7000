/*
 * Manages stored hub projects and their models against the project lists returned by the API
 * proxy. It looks up, inserts and updates project rows, and syncs model rows per project and OAuth
 * token, reporting whether each was inserted or updated. It removes models that no longer appear
 * and refreshes model dates by project and model guid. It also maps used projects to their latest
 * query time. Live projects are filtered by usage and by settings loaded for the matching local
 * projects. One instance-level flag is shared between the two used-project queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telsavia.Tasks.DataAccess;
using Dalrafen.SkyScraperApiProxy; 


namespace Telsavia.Tasks.Services
{
    internal class SkyscraperProjectService
    {
        private BIM360ProjectDataAccess _skyscraperProjectDataAccess;
        private BIM360ProjectModelDataAccess _skyscraperProjectModelDataAccess;
        private DataServices.ProjectSettingsService _projectSettingsService;
        private ProjectsDataAccess _projectsDataAccess;
        /// <summary>
        /// Only the first used-project query on an instance passes true to the data access. Both
        /// GetAllUsed wrappers clear the flag after their call, so later queries pass false.
        /// </summary>
        private bool _testDuplicateUsedProjects = true;

        public SkyscraperProjectService(string connectionString)
        {
            _skyscraperProjectDataAccess = new BIM360ProjectDataAccess(connectionString);
            _skyscraperProjectModelDataAccess = new BIM360ProjectModelDataAccess(connectionString);
            _projectSettingsService = new DataServices.ProjectSettingsService(connectionString);
            _projectsDataAccess = new ProjectsDataAccess(connectionString);
        }

        public bool TestAccess()
        {
            return _skyscraperProjectDataAccess.TestAccess();
        }

        public IList<SkyscraperProject> GetAllUsedSkyscraperProjects()
        {
            // ToList materializes the result before the flag is cleared, so the query has run with
            // the current flag value.
            var retval = _skyscraperProjectDataAccess.GetAllUsed(_testDuplicateUsedProjects).ToList();
            _testDuplicateUsedProjects = false;

            return retval.OrderBy(p =>  p.Name).ToList();
        }

        public IList<string> GetAllUsedSkyscraperProjectsIds()
        {
            var retval = _skyscraperProjectDataAccess.GetAllUsed(_testDuplicateUsedProjects).ToList();
            _testDuplicateUsedProjects = false;

            // Returns the ids in project-name order.
            return retval.OrderBy(p =>  p.Name).Select(x => x.SkyscraperId).ToList();
        }

        public SkyscraperProject GetSkyscraperProject(string skyscraperId)
        {
            return _skyscraperProjectDataAccess.GetBySkyscraperId(skyscraperId);
        }

        internal SkyscraperProject InsertSkyscraperProject(string skyscraperId, string hostname, string name, string hubId, string type, string region, bool initial)
        {
            // LastQueried is always set to the current UTC time. An initial project gets the value
            // from DateTimeUtils.MinInitalScan as its InitialScanDate instead of now.
            var skysProject = new SkyscraperProject
            {
                SkyscraperId = skyscraperId,
                HostName = hostname,
                Name = name,
                LastQueried = DateTime.UtcNow,
                HubType = type,
                HubId = hubId,
                HubRegion = region,
                InitialScanDate = initial ? DateTimeUtils.MinInitalScan() : DateTime.UtcNow
            };

            return _skyscraperProjectDataAccess.Insert(skysProject);
        }

        internal void UpdateSkyscraperProject(int id, string skyscraperId, string hostname, string name, string hubId, string type, string region, string projectType)
        {
            _skyscraperProjectDataAccess.Update(id, skyscraperId, hostname, name, hubId, type, region, projectType);
        }
        internal void UpdateSkyscraperProjectInitialDate(int id, string skyscraperId, string hostname, string name, string hubId, string type, string region, string projectType, DateTime initialDate)
        {
            _skyscraperProjectDataAccess.UpdateInitialDate(id, skyscraperId, hostname, name, hubId, type, region, projectType, initialDate);
        }

        /// <summary>
        /// The first value, DE_UNKNOWN, is -1, so DE_NEWMODEL is 0 and DE_UPDATEMODEL is 1.
        /// SyncSkyscraperProject returns only the latter two.
        /// </summary>
        public enum DatabaseUpdateType {DE_UNKNOWN = -1, DE_NEWMODEL, DE_UPDATEMODEL};
        public Tuple<SkyscraperProjectModel,DatabaseUpdateType> SyncSkyscraperProject(int projectId, int tokenId, string modelId, string modelName, long modelSize, int modelVersion, DateTime modelCreated, DateTime modelLastUpdated, string guid, string projGuid, string fullPath, string modelType, string folderId)
        {
            // A model row is keyed by project, model id and token together. The same model seen
            // under another token is therefore not found here and is inserted as a new row.
            var skysProject = _skyscraperProjectModelDataAccess.Get(projectId, modelId, tokenId);
            if (skysProject == null)
            {
                skysProject = new SkyscraperProjectModel
                {
                    SkyscraperProjectId = projectId,
                    ModelId = modelId,
                    Name = modelName,
                    Size = modelSize,
                    Version = modelVersion,
                    Created = modelCreated,
                    LastUpdated = modelLastUpdated,
                    Guid = guid,
                    ProjectGuid = projGuid,
                    FullPath = fullPath,
                    ModelType = modelType,
                    FolderId = folderId,
                    LastPublished = modelLastUpdated,
                    OauthTokenId = tokenId //this is only set on new...  The old ones we can patch :)
                };

                // New rows start with LastPublished equal to the last-updated time and record the
                // token used to find them.
                var row = _skyscraperProjectModelDataAccess.Insert(skysProject);
                return new Tuple<SkyscraperProjectModel, DatabaseUpdateType>(row, DatabaseUpdateType.DE_NEWMODEL);
            }


            // Existing rows are updated through the data access. The tuple carries whatever row
            // that update returns, paired with DE_UPDATEMODEL.
            var updateRow = _skyscraperProjectModelDataAccess.Update(projectId, tokenId, modelId, modelName, modelSize, modelVersion, modelCreated, modelLastUpdated, guid, projGuid, fullPath, modelType, folderId);
            return new Tuple<SkyscraperProjectModel, DatabaseUpdateType>(updateRow, DatabaseUpdateType.DE_UPDATEMODEL);
        }

        public int RemoveDeletedProjectModels(Dictionary<int, List<string>> projectModelIds)
        {
            int count = 0;
            // Each dictionary key is a project id whose model id list goes to the data access. The
            // removal counts it reports are summed.
            foreach (var pmi in projectModelIds)
            {
                count += _skyscraperProjectModelDataAccess.RemoveDeleted(pmi.Key, pmi.Value);
            }
            return count;
        }

        public int RemoveDeletedProjectModels(int projectId, IList<SkyScraperApiModel> projectDocs, int tokenIdentifier)
        {
            //This only happens if a model is removed from the checked it should no longer be exposed in the UI
            //This is needed for the per oauth token because special cases where a file is removed from a folder will now be 
            //marked as deleted in the internal tracking but in the other projects still has not been marked as deleted... 
            //so this ensures we have the correct number of unscanned projects...
            
            var pmis = _skyscraperProjectModelDataAccess.Get(projectId);
            bool exists = false;
            int theCount = 0;
            // Every stored model of the project is checked against the documents returned under
            // the given token.
            foreach (var pmi in pmis)
            {
                exists = false;
                foreach (var pDoc in projectDocs)
                {
                    if (pmi.ModelId == pDoc.Id)
                    {
                        // A model is kept only when its id appears in the documents and its stored
                        // token equals the one passed in. A model stored under token 5, checked
                        // with token 7, counts as not found even if its id is listed.
                        if (pmi.OauthTokenId.HasValue && pmi.OauthTokenId == tokenIdentifier)
                        {
                            //we definately know where these are and don't need to delete
                            exists = true;
                            break;
                        }
                    }
                }
                if (!exists)
                {
                    // Models with no stored token are never removed here. They are only logged and
                    // skipped.
                    if (pmi.OauthTokenId == null || !pmi.OauthTokenId.HasValue)
                    {
                        _log.Info("Unable to delete the model '" + pmi.Name + "' because it we aren't sure if it is still in an unscanned project because oAuth token is not set");
                        continue;
                    }
                    _log.Info(string.Format("Can delete the model '{0}' because it is no longer used in our project '{1}' with token {2}", pmi.Name, projectId, tokenIdentifier));
                    // Removal goes one row at a time, and the count reports only these removals.
                    _skyscraperProjectModelDataAccess.RemoveDeleted(pmi);
                    ++theCount;
                }
            }
            return theCount;
        }

        public List<SkyscraperProjectModel> SyncSkyscraperModelDates(string projectId, string modelGuid, int modelVersion, DateTime modelLastUpdated)
        {
            // An unknown project id returns null before any model is read.
            var skysProject = _skyscraperProjectDataAccess.GetBySkyscraperId(projectId);
            if (skysProject == null)
            {
                return null;
            }

            //we are getting a list of models because we can have a 1 to many relationship to project and model guid
            var models = _skyscraperProjectModelDataAccess.GetByModelGuid(skysProject.Id, modelGuid);
            if (models == null || models.Count == 0)
            {
                return null;
            }

            foreach (var model in models)
            {
                // The first failed update stops the loop and returns null. Models earlier in the
                // list keep their new version and date.
                if (_skyscraperProjectModelDataAccess.Update(skysProject.Id, model.ModelId, modelVersion, modelLastUpdated) == null)
                {
                    _log.WarnFormat("Error updating synch date to {0} on model : {1} ({2}) in project {3} ({4})!", modelLastUpdated.ToString(), model.Name, modelGuid, skysProject.Name, skysProject.SkyscraperId);
                    return null; //fail to update
                }
                _log.DebugFormat("Updated synch date to {0} on model : {1} ({2}) in project {3} ({4}) in order to update the last updated sync date!", modelLastUpdated.ToString(), model.Name, modelGuid, skysProject.Name, skysProject.SkyscraperId);
            }

            // Returns the list read before the updates, not the rows the updates returned.
            return models;
        }

        internal bool CleanupSkyscraperProjectsUnusedInDays(int numDays)
        {
            return _skyscraperProjectDataAccess.CleanupProjectsUnusedInDays(numDays);
        }

        internal bool CleanupSkyscraperModelsUnused()
        {
            return _skyscraperProjectDataAccess.CleanupModelsUnused();
        }

        internal IList<SkyscraperProjectModel> GetAllSkyscraperProjectModels()
        {
            return _skyscraperProjectModelDataAccess.GetAllSkyscraperProjectModels();
        }

        internal Dictionary<string, DateTime> GetAllUsedLastQueried()
        {
            var allUsed = GetAllUsedSkyscraperProjects();
            Dictionary<string, DateTime> retval = new Dictionary<string, DateTime>();

            // Several used rows can share one SkyscraperId. The dictionary keeps the latest
            // LastQueried among them; for example, values of 3 and 5 hours ago leave the
            // 3-hours-ago time.
            foreach (var usedDate in allUsed)
            {
                if (!retval.ContainsKey(usedDate.SkyscraperId))
                {
                    retval.Add(usedDate.SkyscraperId, usedDate.LastQueried.Value);
                }
                else
                {
                    //if it exists only update the date if it is later then what we found before
                    if (retval[usedDate.SkyscraperId] < usedDate.LastQueried.Value)
                    {
                        retval[usedDate.SkyscraperId] = usedDate.LastQueried.Value;
                    }
                }
            }
            return retval;
        }

        //gets projects from the list of all BIM360 Projects that are in use and have a working copy project setting
        internal IList<SkyScraperApiProject> GetBIM360LiveProjects(IList<SkyScraperApiProject> skyscraperProjects)
        {
            var projectsInUseIds = GetAllUsedSkyscraperProjectsIds();

            //get all the Projects that are in use
            var projectUsed = skyscraperProjects.Where(p => projectsInUseIds.Contains(p.Id)).ToList();

            //populate all the settings 
            //this is needed because we need the checksum settings at issue and file level as well as the data resolution provider
            //we can clean up the data resolution provider and just set things manually if needed here backgorundwise
            List<SkyScraperApiProject> projects = new List<SkyScraperApiProject>();

            foreach (var project in projectUsed)
            {
                // One API project can match several local projects by external id. Settings are
                // loaded for each of them in turn.
                var ourProjects = _projectsDataAccess.GetProjectsByExternalId(project.Id);
                foreach (var ourProject in ourProjects)
                {
                    // SetSettings is called once per matching local project, so an API project
                    // with no local match gets no settings call.
                    project.SetSettings(_projectSettingsService.GetProjectSettingsForScan(ourProject));
                }

                // Only projects whose settings enable the next-gen working copy are returned,
                // after the settings above have been applied.
                if (project.UseNextGenWorkingCopy())
                {
                    projects.Add(project);
                }
            }
            return projects;
        }

        internal IList<SkyscraperProject> GetAllUsedSkyscraperProjectsNotInAPI(IList<SkyScraperApiProject> allCachedProjects, IList<SkyscraperProject> AllUsed)
        {
            IList<SkyscraperProject> retval = new List<SkyscraperProject>();
            foreach (var sp in AllUsed)
            {
                // A used project is reported when no cached API project has its SkyscraperId. Each
                // one is logged individually and added to the result.
                if (allCachedProjects.FirstOrDefault(p => p.Id == sp.SkyscraperId) == null)
                {
                    _log.Info("Dalrafen Project " + sp.Name + " in Hub " + sp.HostName + " is not available in the returned projects from the Forge API.  This project will become stale unless reconnected. Check for valid Project OAuth credentials.");
                    retval.Add(sp);
                }
            }
            return retval;
        }
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
