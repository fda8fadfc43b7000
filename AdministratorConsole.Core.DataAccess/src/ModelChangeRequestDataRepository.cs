/*
 * Reads and writes change-request rows through one data context, and decides which requests count
 * as active for a project, a model, a model item or a set of tables. Active means a status of
 * created or accepted, compared after trimming and lowercasing, plus committed requests whose
 * LastUpdateDate is later than a last-export time. A request points at a model file through
 * ModelRefId, the string hash code of the file's last path segment.
 * GetAllActiveModelChangeRequests and updateRequestsWithModelNames both rebuild that hash from
 * stored paths to pair requests with models. Insert, UpdateStatus and Delete only queue changes on
 * the context, and each then calls Save to submit them. Most failures are logged and returned as
 * an empty list, null, 0 or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Every method works through _dbContext, so callers that share one context through the second
    /// constructor also share its pending changes.
    /// </summary>
    public class ModelChangeRequestDataRepository : IModelChangeRequestDataRepository
    {
        /// <summary>
        /// One logger for the class, named after the declaring type and shared by all instances.
        /// </summary>
        private readonly static ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set once by a constructor; every query, the inner RevitServerModelDataRepository and
        /// Save all use this same context.
        /// </summary>
        private IRevitDataContext _dbContext = null;

        #region Constructors
        /// <summary>
        /// Builds a context from the connection string, owned by this instance.
        /// </summary>
        public ModelChangeRequestDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        /// <summary>
        /// Uses the caller's context as it is, so work queued on it by other code is submitted by
        /// this class's Save, and the reverse.
        /// </summary>
        public ModelChangeRequestDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region Interface Methods
        /// <summary>
        /// Returns the next available group id. If one is not available, the first is returned.
        /// </summary>
        /// <returns>Next group id, or 1 for the first</returns>
        public Int32 GetNextGroupId()
        {
            // Starts at 0, so an empty table yields 1.
            Int32 groupId = 0;

            // Group ids are text, so each one is parsed and compared as a number; compared as
            // text, "10" would rank below "9".
            foreach (ModelChangeRequest mcr in _dbContext.ModelChangeRequests)
            {
                try
                {
                    // Int32.Parse throws on null, empty, non-numeric or out-of-range text, and the
                    // catch turns that into -1.
                    Int32 id = Int32.Parse(mcr.GroupId);
                    if (id > groupId) groupId = id;
                }
                catch (Exception e)
                {
                    _Log.Error("GetNextGroupId(): Unable to parse group id", e);
                    // A single unparsable row makes the whole call return -1, which the normal
                    // path can't produce because it returns at least 1, so callers can test for
                    // it.
                    return -1;
                }
            }

            // Example: group ids "3", "7" and "5" give a maximum of 7, so 8 is returned.
            return ++groupId;
        }
        /// <summary>
        /// Returns the number of the requested project's active change requests.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <returns>Number of change requests active against the requested project</returns>
        public int GetAllActiveProjectChangeRequestsCount(Int32 projectId, IList<Model> lastExportDates)
        {
            // The list method returns an empty list on error, so this count is 0 on failure as
            // well as when nothing matches.
            IList<ModelChangeRequest> mcrList = GetAllActiveProjectChangeRequests(projectId, lastExportDates);
            return mcrList.Count;
        }
        /// <summary>
        /// Returns the number of the requested model item's active change requests.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <returns>Number of change requests active against the requested model item</returns>
        public int GetAllActiveModelItemChangeRequestsCount(Int32 projectId, string uniqueId, DateTime? lastExportDate)
        {
            try
            {
                // With an export time, committed requests count only when updated after it;
                // without one, committed requests never count.
                if (lastExportDate != null)
                {
                    // The comparison is strict: a committed request last updated after
                    // lastExportDate counts, while one updated at or before it does not.
                    return this._dbContext.ModelChangeRequests
                        .Where(mcr => mcr.ProjectId == projectId && mcr.UniqueId == uniqueId && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted" || (mcr.Status.Trim().ToLower() == "committed" && mcr.LastUpdateDate > lastExportDate)))
                        .Count();
                }
                else
                {
                    return this._dbContext.ModelChangeRequests
                        .Where(mcr => mcr.ProjectId == projectId && mcr.UniqueId == uniqueId && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted"))
                        .Count();
                }
            }
            catch (Exception e)
            {
                _Log.Error("GetAllActiveModelChangeRequestsCount(" + uniqueId + "): Error retrieving project change requests", e);
                // 0 is also the answer for no matches, so a failure can only be told apart through
                // the log.
                return 0;
            }
        }
        /// <summary>
        /// Returns all the requested project's change requests.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <returns>Collection of change requests against the requested project</returns>
        public IList<ModelChangeRequest> GetAllProjectChangeRequests(Int32 projectId)
        {
            try
            {
                // Unlike the active queries, this keeps requests of every status.
                var output = this._dbContext.ModelChangeRequests
                    .Where(mcr => mcr.ProjectId == projectId)
                    .ToList();
                // Fills ModelName in place on the fetched entities, using the project's server
                // model paths.
                return updateRequestsWithModelNames(output, projectId);
            }
            catch (Exception e)
            {
                _Log.Error("getAllActiveProjectChangeRequests(" + projectId + "): Error retrieving project change requests", e);
                return new List<ModelChangeRequest>();
            }

        }

        /// <summary>
        /// Same active rule as the model item count, but limited to requests whose TableName is
        /// exactly one of tableNames; an empty tableNames list matches nothing.
        /// </summary>
        public IList<ModelChangeRequest> GetModelChangeRequestForTables(Int32 projectId, List<String> tableNames, DateTime? lastExportDate)
        {
            try
            {
                if (lastExportDate != null)
                {
                    return this._dbContext.ModelChangeRequests
                        .Where(mcr => mcr.ProjectId == projectId && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted" || (mcr.Status.Trim().ToLower() == "committed" && mcr.LastUpdateDate > lastExportDate)) && tableNames.Contains(mcr.TableName))
                        .ToList();
                }
                else
                {
                    return this._dbContext.ModelChangeRequests
                        .Where(mcr => mcr.ProjectId == projectId && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted") && tableNames.Contains(mcr.TableName))
                        .ToList();
                }
            }
            catch (Exception e)
            {
                _Log.Error("GetModelChangeRequestForTables(" + string.Join(",", tableNames) + "): Error retrieving project change requests", e);
                return new List<ModelChangeRequest>();
            }
        }

        /// <summary>
        /// Returns all the requested project's active change requests.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <returns>Collection of change requests active against the requested project</returns>
        public IList<ModelChangeRequest> GetAllActiveProjectChangeRequests(Int32 projectId, IList<Model> lastExportDates)
        {
                    // Committed requests here are judged against the last export time of their own
                    // model, looked up per request in lastExportDates, rather than against one
                    // date for the whole query.
                    try
                    {
                        List<ModelChangeRequest> output = new List<ModelChangeRequest>();
                        // The query fetches all three statuses; committed ones are filtered
                        // afterwards in memory, because their cut-off depends on each request's
                        // model.
                        foreach (ModelChangeRequest request in this._dbContext.ModelChangeRequests
                        .Where(mcr => mcr.ProjectId == projectId && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted" || mcr.Status.Trim().ToLower() == "committed")))
                        {
                            if (request.Status.Trim().ToLower() == "committed")
                            {
                                // A committed request is kept only when exactly one Model in
                                // lastExportDates has an Id equal to its ModelRefId; none or
                                // duplicates drop it, and this check also keeps SingleOrDefault on
                                // the next line from returning null or throwing.
                                if (lastExportDates.Where(m => m.Id == request.ModelRefId).Count() != 1) continue;
                                // Strict comparison: if model 42's LastExported is equal to or
                                // later than the request's LastUpdateDate, the request is skipped;
                                // one updated after that export is kept.
                                if (!(request.LastUpdateDate > lastExportDates.SingleOrDefault(m => m.Id == request.ModelRefId).LastExported)) continue;
                            }
                            // Created and accepted requests reach here without any date check.
                            output.Add(request);
                        }
                        return output;
                    }
                    catch (Exception e)
                    {
                        _Log.Error("getAllActiveProjectChangeRequests(" + projectId + "): Error retrieving project change requests", e);
                        // An exception while iterating discards any partial results and returns an
                        // empty list.
                        return new List<ModelChangeRequest>();
                    }
        }

        /// <summary>
        /// Returns all the requested model item's active change requests.
        /// </summary>
        /// <param name="uniqueId">Unique id of the model item.</param>
        /// <returns>Collection of change requests active against the requested model item</returns>
        public IList<ModelChangeRequest> GetAllActiveModelItemChangeRequests(String uniqueId, DateTime? lastExportDate)
        {
            // Matches on UniqueId alone, so requests for that item in every project are returned,
            // under the same created, accepted and committed-after-export rule as the count
            // method.
            try
            {
                if (lastExportDate != null)
                {
                    return this._dbContext.ModelChangeRequests
                        .Where(mcr => mcr.UniqueId == uniqueId && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted" || (mcr.Status.Trim().ToLower() == "committed" && mcr.LastUpdateDate > lastExportDate)))
                        .ToList();
                }
                else
                {
                    return this._dbContext.ModelChangeRequests
                        .Where(mcr => mcr.UniqueId == uniqueId && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted"))
                        .ToList();
                }
            }
            catch (Exception e)
            {
                _Log.Error("GetAllActiveModelItemChangeRequests(" + uniqueId + "): Error retrieving project change requests", e);
                return new List<ModelChangeRequest>();
            }
        }

        /// <summary>
        /// Returns all the requested model's active change requests.
        /// </summary>
        /// <param name="projectIdentifier">External model id, or model file path.</param>
        /// <returns>Collection of change requests active against the requested model</returns>
        public IList<ModelChangeRequest> GetAllActiveModelChangeRequests(String projectIdentifier)
        {
            // The identifier is resolved to at most one model, first by exact ExternalId and then
            // by the path form it takes; the chosen model's last path segment is then hashed to
            // find its requests.
            RevitServerModel revitServerModel = null;
            ExternalRevitModel externalModel = null;

            try
            {
                // SingleOrDefault throws if two rows share the ExternalId, and the catch then
                // returns an empty list without trying the path forms.
                revitServerModel = _dbContext.RevitServerModels.SingleOrDefault(rsm => rsm.ExternalId == projectIdentifier);
            }
            catch (Exception e)
            {
                _Log.Error("Error retrieving revit server model by external id",e);
                return new List<ModelChangeRequest>();
            }

            // No model found with a matching "external id"; try finding a model by path.
            if (revitServerModel == null)
            {
                try
                {
                    // Cloud-style identifiers are recognised here by substring, ignoring case,
                    // before the regex below splits them up.
                    if (projectIdentifier.ToUpper().Contains("360://") || projectIdentifier.ToLower().Contains("autodeskdocs:") || projectIdentifier.ToLower().Contains("autodesk docs:"))
                    {
                        Regex a360Regex = new Regex(@"(A360|BIM360|BIM 360|autodeskdocs|autodesk docs)://([^/]+)/(.+)", RegexOptions.IgnoreCase);
                        Match a360Match = a360Regex.Match(projectIdentifier);
                        if (a360Match.Success)
                        {
                            string project = a360Match.Groups[2].Value;
                            string modName = a360Match.Groups[3].Value;
                            // Keeps only the file name, so the example becomes Model.rvt.
                            if (modName.Contains('/')) modName = modName.Substring(modName.LastIndexOf('/') + 1);
                            _Log.Info("Looking up Skyscraper Model info for Project: " + project + " Model: " + modName);
                            // The model name and project name are both compared in upper case, so
                            // differences in case are ignored.
                            List<SkyscraperProjectModel> mods = _dbContext.SkyscraperProjectModels.Where(mod => mod.Name.ToUpper() == modName.ToUpper() && mod.SkyscraperProject != null && mod.SkyscraperProject.Name.ToUpper() == project.ToUpper()).ToList();
                            // Returns null here, not an empty list, when no project model matches,
                            // so callers need to handle both.
                            if (mods.Count == 0) return null; // No results
                            foreach (var mod in mods)
                            {
                                // The query narrows candidates to the matching project by
                                // ExternalId or path suffix; the in-memory FirstOrDefault then
                                // requires the last backslash segment to equal the name, ignoring
                                // case, so a path ending in OldModel.rvt passes the suffix test
                                // but fails this one.
                                revitServerModel = _dbContext.RevitServerModels.Where(r => ( r.ExternalId == mod.ModelId || r.Path.ToUpper().EndsWith(modName.ToUpper()) ) && r.Project != null && r.Project.ExternalProjectId == mod.SkyscraperProject.SkyscraperId).ToList().FirstOrDefault(r => r.Path.Split('\\').Last().ToUpper() == modName.ToUpper());
                                // The first project model that yields a server model wins.
                                if (revitServerModel != null) break;
                            }
                        }
                        else
                        {
                            // No model is set on this path, so the method ends by throwing.
                            _Log.Error("Unexpected format for A360 model: " + projectIdentifier);
                        }
                    }
                    else if (projectIdentifier.ToUpper().StartsWith("RSN:"))
                    {
                        // Shares this repository's context, so the lookup sees the same data and
                        // pending changes.
                        RevitServerModelDataRepository rsmRepo = new RevitServerModelDataRepository(_dbContext);
                        revitServerModel = rsmRepo.LookupRevitServerModelByPath(projectIdentifier);
                        if (revitServerModel == null)
                        {
                            // Fallback: an external model whose whole path equals the identifier,
                            // ignoring case.
                            externalModel = _dbContext.ExternalRevitModels.FirstOrDefault(e => e.Path.ToUpper() == projectIdentifier.ToUpper());
                            if (externalModel == null)
                            {
                                // Both references stay null here, which leads to the exception at
                                // the end of the method.
                                _Log.Info("Looking for change requests for " + projectIdentifier + " but not finding a model/project.");
                            }
                        }
                    }
                    else // We are talking about a Local Model, generally, or a model in ProjectWise?
                    {
                        // Identifiers that start with R:\DMS, in any case, are matched by their
                        // last segment instead of by a full path.
                        if(projectIdentifier.ToUpper().StartsWith("R:\\DMS")) // ProjectWise Source Control
                        {
                            // Splits on both slash kinds, since either may appear.
                            String[] chunks = projectIdentifier.Split(new char[] { '\\', '/' });
                            String name = chunks.Last(); // Won't really be the model name, but will form a part of paths
                            _Log.Info("Looking for " + name + " among ProjectWise projects.");
                            // Contains runs in the query to cut down the candidates; the exact
                            // suffix and version checks below run per row in memory, and the first
                            // row to pass both is used.
                            foreach(RevitServerModel rsModel in _dbContext.RevitServerModels.Where(m => m.Path != null && m.Path.Contains(name)))
                            {
                                // The project's RevitServerVersion must equal the literal checked
                                // here; this in-memory string comparison is case-sensitive.
                                if (rsModel.Path.ToUpper().EndsWith(name.ToUpper()) && rsModel.Project.RevitServerVersion == "ProjectWise")
                                {
                                    revitServerModel = rsModel;
                                    break; // One match enough
                                }
                            }
                        }
                        else // Traditional Local Model
                        {
                            // Loads every server model and tests each one against the identifier
                            // as a full local path.
                            foreach(RevitServerModel rsModel in _dbContext.RevitServerModels)
                            {
                                // The suffix test is a quick filter; a match also needs the
                                // project WorkingFolder joined with Path to equal the identifier.
                                // Example: folder C:\Work\Tower and path Arch\Model.rvt combine to
                                // c:\work\tower\arch\model.rvt, which matches
                                // C:\Work\Tower\Arch\Model.rvt after trimming and lowercasing.
                                if(projectIdentifier.Trim().ToLower().EndsWith(rsModel.Path.Trim().ToLower()) &&
                                    Path.Combine(rsModel.Project.WorkingFolder, rsModel.Path).ToLower() == projectIdentifier.Trim().ToLower())
                                {
                                    revitServerModel = rsModel;
                                    break;
                                }
                            }
                        }
                        // Covers both local branches: when no server model was found, an external
                        // model with the same full path is tried.
                        if (revitServerModel == null)
                        {
                            externalModel = _dbContext.ExternalRevitModels.FirstOrDefault(e => e.Path.ToUpper() == projectIdentifier.ToUpper());
                        }
                    }
                }
                catch (Exception e)
                {
                    _Log.Error("Error retrieving revit server model by path", e);
                    return new List<ModelChangeRequest>();
                }
            }

            // get the associated change requests
            if (revitServerModel != null)
            {
                try
                {
                    _Log.Debug("Found Revit Model: " + revitServerModel.Id.ToString() + " Path: " + revitServerModel.Path + "  Project: " + revitServerModel.ProjectId.ToString());
                    // Splits on backslash only, so a path written with forward slashes is hashed
                    // whole.
                    String rp = revitServerModel.Path.Split('\\').Last();
                    // A request is returned only when its ModelRefId equals this
                    // String.GetHashCode value, so the file name is what ties requests to the
                    // model.
                    Int32 rpHash = rp.GetHashCode();
                    _Log.Debug("Looking for Change Requests related to hash code: " + rpHash.ToString());
                    // There is no export-date filter here: every committed request for the model
                    // is returned along with the created and accepted ones.
                    return _dbContext.ModelChangeRequests
                        .Where(mcr => mcr.ProjectId == revitServerModel.ProjectId && mcr.ModelRefId == rpHash && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted" || mcr.Status.Trim().ToLower() == "committed"))
                        .ToList();
                }
                catch (Exception e)
                {
                    _Log.Error("Error retrieving model change requests", e);
                    return new List<ModelChangeRequest>();
                }
            }
            else if (externalModel != null)
            {
                try
                {
                    _Log.Debug("Found External Revit Model: " + externalModel.Id.ToString() + " Path: " + externalModel.Path + "  Project: " + externalModel.ProjectId.ToString());
                    // Unlike the server model branch, this also splits on forward slashes.
                    String rp = externalModel.Path.Split('\\','/').Last();
                    Int32 rpHash = rp.GetHashCode();
                    _Log.Debug("Looking for Change Requests related to hash code: " + rpHash.ToString());
                    return _dbContext.ModelChangeRequests
                        .Where(mcr => mcr.ProjectId == externalModel.ProjectId && mcr.ModelRefId == rpHash && (mcr.Status.Trim().ToLower() == "created" || mcr.Status.Trim().ToLower() == "accepted" || mcr.Status.Trim().ToLower() == "committed"))
                        .ToList();
                }
                catch (Exception e)
                {
                    _Log.Error("Error retrieving model change requests for external model",e);
                    return new List<ModelChangeRequest>();
                }
            }
            else
            {
                // Unlike the method's other failures, an unresolved identifier throws, so callers
                // must catch it.
                throw new Exception("Unable to find Revit model's Dalrafen Project identified by '" + projectIdentifier + "'");
            }
        }

        /// <summary>
        /// Returns collection of table change requests
        /// </summary>
        /// <param name="table">table name</param>
        /// <returns>Collection of table change requests.</returns>
        public IList<ModelChangeRequest> GetTableValues(string table)
        {
            try
            {
                // Table names are trimmed and compared ignoring case, but Status must equal the
                // name of ChangeStatus.Created with no trimming or lowercasing, unlike the active
                // queries.
                return _dbContext.ModelChangeRequests
                .Where(cr => cr.TableName.Trim().ToLower() == table.Trim().ToLower() && cr.Status == ChangeStatus.Created.ToString())
                .ToList();
            }
            catch (Exception e)
            {
                _Log.Error("Error retrieving table change requests", e);
                return new List<ModelChangeRequest>();
            }
        }

        /// <summary>
        /// Returns collection of table change requests
        /// </summary>
        /// <param name="table">table name</param>
        /// <param name="uniqueId">unique id of row</param>
        /// <returns>Collection of table change requests.</returns>
        public IList<ModelChangeRequest> GetTableValues(string table, string uniqueId)
        {
            try
            {
                // UniqueId is trimmed on both sides but compared with its case kept.
                return _dbContext.ModelChangeRequests
                .Where(cr => cr.TableName.Trim().ToLower() == table.Trim().ToLower() && cr.UniqueId.Trim() == uniqueId.Trim() && cr.Status == ChangeStatus.Created.ToString())
                .ToList();
            }
            catch (Exception e)
            {
                _Log.Error("Error retrieving table with unique id change requests", e);
                return new List<ModelChangeRequest>();
            }
        }

        /// <summary>
        /// Returns all requested change request's logs.
        /// </summary>
        /// <param name="requestId">Change Request id.</param>
        /// <returns>Collection of logs for the change request ordered by date logged ascending.</returns>
        public IList<Log> GetAllRequestLogs(Int32 requestId)
        {
            try
            {
                // Log.Target is text, so the id is converted to its decimal string; entries come
                // back oldest first.
                return this._dbContext.Logs.Where(l => l.Target == requestId.ToString()).OrderBy(l => l.DateLogged).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllRequestLogs(" + requestId + "): Error retrieving request logs", e);
                return new List<Log>();
            }
        }

        /// <summary>
        /// Returns the requested change request.
        /// </summary>
        /// <param name="modelChangeRequestId">Change request id.</param>
        /// <returns></returns>
        public ModelChangeRequest GetModelChangeRequest(Int32 modelChangeRequestId)
        {
            try
            {
                // SingleOrDefault gives null when nothing matches and throws on duplicate ids,
                // which the catch also turns into null, so null covers both cases.
                return this._dbContext.ModelChangeRequests.SingleOrDefault(cr => cr.Id == modelChangeRequestId);
            }
            catch (Exception e)
            {
                _Log.Error("GetModelChangeRequest(" + modelChangeRequestId + "): Error retrieving change request", e);
                return null;
            }
        }

        /// <summary>
        /// Returns the requested change request.
        /// </summary>
        /// <param name="modelChangeRequestId">Change request id.</param>
        /// <returns></returns>
        public ModelChangeRequest GetModelChangeRequest(String modelChangeRequestId)
        {
            try
            {
                // Looks up by ExternalId instead of Id, with the same null results.
                return this._dbContext.ModelChangeRequests.SingleOrDefault(cr => cr.ExternalId == modelChangeRequestId);
            }
            catch (Exception e)
            {
                _Log.Error("GetModelChangeRequest(" + modelChangeRequestId + "): Error retrieving change request", e);
                return null;
            }
        }

        /// <summary>
        /// Inserts a new model change request.
        /// </summary>
        /// <param name="modelChangeRequest">A model change request.</param>
        /// <returns>The inserted model change request, or null if its project or user is not found or the save fails.</returns>
        public ModelChangeRequest Insert(ModelChangeRequest modelChangeRequest)
        {
            Project projectRequest = null;
            RevitUser userRequest = null;

            try
            {
                // A lookup failure is only logged and leaves the reference null, so an error acts
                // like a missing project.
                projectRequest = _dbContext.Projects.SingleOrDefault(p => p.Id == modelChangeRequest.ProjectId);
            }
            catch (Exception e)
            {
                _Log.Error("Insert(): Error retrieving project", e);
            }

            userRequest = null;
            try
            {
                // A failure here, too, counts as a missing user.
                userRequest = _dbContext.RevitUsers.SingleOrDefault(ur => ur.Id == modelChangeRequest.RequestingUserId);
            }
            catch (Exception e)
            {
                _Log.Error("Insert(): Error retrieving user", e);
            }

            // Both the project and the requesting user must exist before anything is queued.
            if (projectRequest != null && userRequest != null)
            {
                // Queues the row; it is written only by the Save that follows.
                _dbContext.ModelChangeRequests.InsertOnSubmit(modelChangeRequest);
                // The request is returned only when the submit succeeds; otherwise null.
                if (!Save()) return null;
                // Returns the same object that was passed in.
                return modelChangeRequest;
            }

            // When both are missing, both messages are logged.
            if (projectRequest == null)
            {
                _Log.Info("Unable to retrieve the project for the change request");
            }
            if (userRequest == null)
            {
                _Log.Info("Unable to retrieve the user for the change request");
            }

            return null;
        }

        /// <summary>
        /// Updates the status of the selected change request.
        /// </summary>
        /// <param name="requestId">Change request id.</param>
        /// <param name="changedById">User id of the user changing the change request.</param>
        /// <param name="status">New status</param>
        /// <returns>True if the status is updated successfully, false if otherwise.</returns>
        public Boolean UpdateStatus(Int32 requestId, Int32 changedById, String status)
        {
            ModelChangeRequest modelChangeRequest = null;
            try
            {
                // A failed request lookup returns false at once, while a failed user lookup is
                // logged and treated as missing.
                modelChangeRequest = _dbContext.ModelChangeRequests.SingleOrDefault(mcr => mcr.Id == requestId);
            }
            catch (Exception e)
            {
                _Log.Error("UpdateStatus: Error retrieving change request", e);
                return false;
            }

            RevitUser userUpdated = null;
            try
            {
                userUpdated = _dbContext.RevitUsers.SingleOrDefault(ur => ur.Id == changedById);
            }
            catch (Exception e)
            {
                _Log.Error("Insert(): Error retrieving user", e);
            }

            if (modelChangeRequest != null && userUpdated != null)
            {
                // Status is stored exactly as given; the active queries trim and lowercase it, so
                // values like "Committed" or " accepted " still match them.
                modelChangeRequest.Status = status;
                modelChangeRequest.LastUpdateUserId = changedById;
                // Local time stamp; the committed-after-export checks compare against this
                // LastUpdateDate, so a request committed now stays active until an export later
                // than this time.
                modelChangeRequest.LastUpdateDate = DateTime.Now;
                _Log.Info("Updating the status of the requested change request '" + requestId + "' to '" + status + "'");
                // Returns Save's result, so false can also mean the change could not be written.
                return Save();
            }

            if (modelChangeRequest == null)
            {
                _Log.Info("Unable to retrieve the selected change request");
            }
            if (userUpdated == null)
            {
                _Log.Info("Unable to retrieve the user for the change request");
            }

            return false;
        }

        /// <summary>
        /// Updates the status of the selected change request.
        /// </summary>
        /// <param name="requestId">Change request id.</param>
        /// <param name="changedById">User id of the user changing the change request.</param>
        /// <param name="status">New status</param>
        /// <param name="comment">Optional comment.</param>
        /// <returns>True if the status is updated successfully, false if otherwise.</returns>
        public Boolean UpdateStatus(String requestId, Int32 changedById, String status, String comment)
        {
            ModelChangeRequest modelChangeRequest = null;
            try
            {
                // Matches on ExternalId rather than the numeric Id; otherwise it follows the same
                // steps as the other overload.
                modelChangeRequest = _dbContext.ModelChangeRequests.SingleOrDefault(mcr => mcr.ExternalId == requestId);
            }
            catch (Exception e)
            {
                _Log.Error("UpdateStatus: Error retrieving change request", e);
                return false;
            }

            RevitUser userUpdated = null;
            try
            {
                userUpdated = _dbContext.RevitUsers.SingleOrDefault(ur => ur.Id == changedById);
            }
            catch (Exception e)
            {
                _Log.Error("Insert(): Error retrieving user", e);
            }

            if (modelChangeRequest != null && userUpdated != null)
            {
                modelChangeRequest.Status = status;
                modelChangeRequest.LastUpdateUserId = changedById;
                modelChangeRequest.LastUpdateDate = DateTime.Now;
                _Log.Info("Updating the status of the requested change request '" + requestId + "' to '" + status + "'");
                return Save();
            }

            if (modelChangeRequest == null)
            {
                _Log.Info("Unable to retrieve the selected change request");
            }
            if (userUpdated == null)
            {
                _Log.Info("Unable to retrieve the user for the change request");
            }

            return false;
        }

        /// <summary>
        /// Deletes all change requests for the selected project.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <returns>True if all the change requests were removed, false if otherwise.</returns>
        public Boolean Delete(Int32 projectId)
        {
            // Marks each of the project's requests for deletion; the query is outside any try, so
            // a failure there reaches the caller.
            foreach (ModelChangeRequest mcr in this._dbContext.ModelChangeRequests.Where(mcr => mcr.ProjectId == projectId))
            {
                this._dbContext.ModelChangeRequests.DeleteOnSubmit(mcr);
            }
            // One submit removes them all together; a project with no requests still returns true
            // when the submit succeeds.
            return Save();
        }

        /// <summary>
        /// Submits all the changed objects to the database, logging any exception that occurs.
        /// </summary>
        /// <returns>True if the save is successful, false if otherwise.</returns>
        public Boolean Save()
        {
            try
            {
                // Submits everything queued on the shared context, including changes made by other
                // code that uses it.
                _dbContext.SubmitChanges();
                return true;
            }
            catch (Exception e)
            {
                _Log.Error("Save(): An exception occured updating the database", e);
                // The exception is logged and swallowed, so false is the only signal.
                return false;
            }
        }

        /// <summary>
        /// Finds the known names of the model files belonging to a project, then matches them up to the change requests provided.
        /// </summary>
        /// <param name="requests">A list of model change requests</param>
        /// <param name="projectId">The id of the parent project</param>
        /// <returns>The list of model change requests, with names attached</returns>
        private IList<ModelChangeRequest> updateRequestsWithModelNames(IList<ModelChangeRequest> requests, Int32 projectId)
        {
            // A null list in gives null out.
            if (requests == null) return null;

            // Only server models of the same project are considered.
            List<RevitServerModel> models = this._dbContext.RevitServerModels
                .Where(r => r.ProjectId == projectId)
                .ToList();

            Dictionary<Int32, String> dict = new Dictionary<int, string>();
            foreach (RevitServerModel model in models)
            {
                // Takes the text after the last / or \; a path with neither is used whole.
                Int32 loc = model.Path.LastIndexOfAny(new Char[] { '/', '\\' });
                String basePath = model.Path;
                if (loc >= 0) basePath = model.Path.Substring(loc + 1);
                // Example: Path "Arch/Tower.rvt" gives loc 4 and base "Tower.rvt", and that name's
                // hash becomes the key.
                Int32 pathHash = basePath.GetHashCode();

                // Indexer assignment: if two models share a file name, the later one overwrites
                // the earlier entry instead of throwing as Add would.
                dict[pathHash] = basePath;
            }

            foreach (ModelChangeRequest request in requests)
            {
                // Requests whose ModelRefId matches no key keep their current ModelName.
                if (dict.ContainsKey(request.ModelRefId))
                {
                    request.ModelName = dict[request.ModelRefId];
                }
            }

            // Returns the same list, with its entities changed in place.
            return requests;
        }
        #endregion
    }
}
