/*
 * Reads and writes SkyscraperProjectModel rows, the per-model records of a BIM360 project, through
 * LINQ to SQL. Every method opens its own TaskDataClassesDataContext from the stored connection
 * string and disposes it before returning, so each call is its own unit of work. Most methods
 * catch exceptions, log them and return null or an empty list. Save logs and rethrows, so a failed
 * SubmitChanges reaches the caller's catch, and the list form of RemoveDeleted has no catch at
 * all. Both update methods move Version and LastUpdated only forward.
 */
using Dalrafen.Product.BIM360;
using Telsavia.Tasks.ProjectServices;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class BIM360ProjectModelDataAccess
    {
        static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string _connStr = string.Empty;

        public BIM360ProjectModelDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// Returns every model of the project. On any error it logs and returns an empty list
        /// rather than null, so callers can iterate without a null check.
        /// </summary>
        public IList<SkyscraperProjectModel> Get(int projectId)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    var result =
                        context.SkyscraperProjectModels.Where(spm => spm.SkyscraperProjectId == projectId).ToList();

                    return result;
                }
            }
            catch (Exception ex)
            {
                _log.Error(" Get(" + projectId.ToString() + "): Unable to retrieve skyscraper projects", ex);
                return new List<SkyscraperProjectModel>();
            }
        }

        /// <summary>
        /// Looks up one model by project and BIM360 model id. A null result means either no such
        /// row or a failed query, and the caller cannot tell the two apart.
        /// </summary>
        public SkyscraperProjectModel Get(int projectId, string modelId)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    var result = context.SkyscraperProjectModels.FirstOrDefault(spm =>
                        spm.SkyscraperProjectId == projectId && spm.ModelId == modelId);

                    return result;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get(): Unable to retrieve skyscraper model", ex);
                return null;
            }
        }

        /// <summary>
        /// Finds models that share a document Guid. Returns null when none match, the list as is
        /// when there is one match, and otherwise only the matches outside shared/consumed folders.
        /// For example, three matches with two under a Shared folder return one model; if all are
        /// shared/consumed the result is an empty list, not null.
        /// </summary>
        internal List<SkyscraperProjectModel> GetByModelGuid(int projectId, string modelGuid)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    var result =
                        context.SkyscraperProjectModels.Where(spm =>
                            spm.SkyscraperProjectId == projectId && spm.Guid == modelGuid).ToList();

                    if (result.Count > 0)
                    {
                        if (result.Count > 1)
                        {
                            _log.Info(string.Format("Removing shared/consumed items found in {0} models with guid={1}.", result.Count, modelGuid));
                            var mainModels = result.Where(x => !isSharedConsumed(x.FullPath)).ToList();
                            if (mainModels.Count > 1)
                            {
                                // More than one main model is still returned in full, and the
                                // caller updates all of them.
                                _log.Warn(string.Format("Still {0} documents found with guid={1}: {2}! Will update dates on all of them.", mainModels.Count, modelGuid, string.Join(";", mainModels.Select(x => x.FullPath))));
                            }
                            return mainModels;
                        }

                        return result;
                    }

                    return null;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"GetByModelGuid(): Unable to retrieve skyscraper model with guid={modelGuid} in project={projectId}!\"", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the same instance after SubmitChanges, or null if the insert or save failed.
        /// </summary>
        public SkyscraperProjectModel Insert(SkyscraperProjectModel skyscraperProjectModel)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    context.SkyscraperProjectModels.InsertOnSubmit(skyscraperProjectModel);
                    Save(context);
                    return skyscraperProjectModel;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Insert(): Error inserting SkyscraperProjectModel", ex);
                return null;
            }
        }

        /// <summary>
        /// Overwrites the descriptive fields of an existing row but keeps Version and LastUpdated
        /// from going backwards. Returns null when the row is missing or the lookup or save fails.
        /// </summary>
        public SkyscraperProjectModel
            Update(int projectId, string modelId, string modelName, long modelSize, int modelVersion,
                DateTime modelCreated,DateTime modelLastUpdated, string guid, string projGuid, string fullPath, string modelType, string folderId)
        {
            SkyscraperProjectModel skyscraperProjectModel = null;
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    skyscraperProjectModel = context.SkyscraperProjectModels.FirstOrDefault(spm =>
                        spm.SkyscraperProjectId == projectId && spm.ModelId == modelId);
                }
                catch (Exception ex)
                {
                    _log.Error("Update(): Unable to retrieve skyscraper project models", ex);
                    return null;
                }

                if (skyscraperProjectModel != null)
                {
                    skyscraperProjectModel.Name = modelName;
                    skyscraperProjectModel.Size = modelSize;
                    // The larger version wins: stored 4 with incoming 3 keeps 4.
                    skyscraperProjectModel.Version = modelVersion > skyscraperProjectModel.Version
                        ? modelVersion
                        : skyscraperProjectModel.Version;
                    skyscraperProjectModel.Created = modelCreated;
                    // A missing stored date is replaced; otherwise the later of the two dates is
                    // kept.
                    skyscraperProjectModel.LastUpdated = !skyscraperProjectModel.LastUpdated.HasValue || modelLastUpdated > skyscraperProjectModel.LastUpdated
                        ? modelLastUpdated
                        : skyscraperProjectModel.LastUpdated;
                    skyscraperProjectModel.Guid = guid;
                    skyscraperProjectModel.ProjectGuid = projGuid;
                    skyscraperProjectModel.FullPath = fullPath;
                    skyscraperProjectModel.ModelType = modelType;
                    skyscraperProjectModel.FolderId = folderId;
                    // Unlike Version and LastUpdated, the published pair always takes the incoming
                    // values, even when they are older.
                    skyscraperProjectModel.LastPublished = modelLastUpdated;
                    skyscraperProjectModel.LastPublishedVersion = modelVersion;

                    try
                    {
                        Save(context);
                        return skyscraperProjectModel;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Update(" + projectId + ", " + modelId + ", " + modelName + ", " + modelSize + ", " + modelVersion + "): Unable to updating skyscraper project model",  ex);
                        return null;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Deletes every row of the project whose ModelId is not in modelIds and returns how many
        /// were deleted. An empty list therefore removes all of the project's models. Exceptions,
        /// including a rethrow from Save, propagate to the caller.
        /// </summary>
        public int RemoveDeleted(int projectId, IList<string> modelIds)
        {
            bool deleted = false;

            List<SkyscraperProjectModel> projectSkyscrapers = null;
            int removedModels = 0;

            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                // All project rows are loaded first and compared in memory with a nested loop, so
                // the cost grows with rows times ids.
                projectSkyscrapers =
                    context.SkyscraperProjectModels.Where(spm => spm.SkyscraperProjectId == projectId).ToList();

                if (projectSkyscrapers.Count > 0)
                {
                    // The project name is read through the row's SkyscraperProject association
                    // while the context is still open.
                    _log.Debug("Checking the existence of " + projectSkyscrapers.Count + " models in " +
                               projectSkyscrapers.First().SkyscraperProject.Name);
                }

                foreach (var model in projectSkyscrapers)
                {
                    bool isStillSeen = false;

                    foreach (var modelId in modelIds)
                    {
                        if (model.ModelId == modelId)
                        {
                            isStillSeen = true;
                            break;
                        }
                    }

                    if (!isStillSeen)
                    {
                        removedModels++;
                        _log.Info("Removing Skyscraper Model no longer present: " + model.Name + " Id: " +
                                  model.ModelId + " Last Updated: " + model.LastUpdated);
                        deleted = true;
                        context.SkyscraperProjectModels.DeleteOnSubmit(model);
                    }
                }

                // SubmitChanges runs only when at least one row was marked for deletion.
                if (deleted)
                {
                    Save(context);
                }
            }

            return removedModels;
        }

        /// <summary>
        /// Lighter update for synced documents. It saves only when the version differs, the stored
        /// date is missing or the new date is later. It returns the row untouched when none of
        /// these holds, and null when the row is missing or the save fails.
        /// </summary>
        internal SkyscraperProjectModel Update(int projectId, string modelId, int modelVersion, DateTime modelLastUpdated)
        {
            SkyscraperProjectModel skyscraperProjectModel = null;
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    skyscraperProjectModel = context.SkyscraperProjectModels.FirstOrDefault(spm =>
                        spm.SkyscraperProjectId == projectId && spm.ModelId == modelId);
                }
                catch (Exception ex)
                {
                    _log.Error("Update(): Unable to retrieve skyscraper project models", ex);
                    return null;
                }

                if (skyscraperProjectModel != null)
                {
                    // A lower incoming version still passes this test because it differs, but the
                    // assignments below keep the higher stored values. For example, stored 5 with
                    // incoming 4 and an older date is saved with no field changed.
                    if (modelVersion != skyscraperProjectModel.Version || !skyscraperProjectModel.LastUpdated.HasValue || modelLastUpdated > skyscraperProjectModel.LastUpdated)
                    {
                        _log.Info("Updating modification date and version on synced document: " + skyscraperProjectModel.Name);
                        skyscraperProjectModel.Version = modelVersion > skyscraperProjectModel.Version
                            ? modelVersion
                            : skyscraperProjectModel.Version;
                        skyscraperProjectModel.LastUpdated = !skyscraperProjectModel.LastUpdated.HasValue || modelLastUpdated > skyscraperProjectModel.LastUpdated
                            ? modelLastUpdated
                            : skyscraperProjectModel.LastUpdated;

                        try
                        {
                            Save(context);
                            return skyscraperProjectModel;
                        }
                        catch (ChangeConflictException cce)
                        {
                            _log.Warn("Update(" + projectId + ", " + modelId + ", " + modelVersion + "): Unable to updating skyscraper project model due to change conflict. Will retry later.",  cce);
                            return null;
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Update(" + projectId + ", " + modelId + ", " + modelVersion + "): Unable to updating skyscraper project model", ex);
                            return null;
                        }
                    }
                    return skyscraperProjectModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Deletes the row with the given model's ModelId and project id. The row is looked up
        /// again in a new context so that this context tracks the delete, and errors are only
        /// logged.
        /// </summary>
        public void RemoveDeleted(SkyscraperProjectModel skyscraperProjectModel)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    SkyscraperProjectModel model =
                        context.SkyscraperProjectModels.Where(spm => spm.ModelId == skyscraperProjectModel.ModelId && spm.SkyscraperProjectId == skyscraperProjectModel.SkyscraperProjectId)
                            .FirstOrDefault();

                    if (model != null)
                    {
                        context.SkyscraperProjectModels.DeleteOnSubmit(model);
                        Save(context);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error removing deleted skyscraper model " + skyscraperProjectModel.Name,
                    ex);
            }
        }

        /// <summary>
        /// Loads every model of every project, or returns null on error.
        /// </summary>
        internal IList<SkyscraperProjectModel> GetAllSkyscraperProjectModels()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    var result = context.SkyscraperProjectModels;
                    return result.ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve skyscraper model;", ex);
                return null;
            }
        }

        /// <summary>
        /// Same segment test as BIM360Monitor.isSharedConsumed: true when a path segment equals
        /// shared or consumed in any letter case.
        /// </summary>
        internal static bool isSharedConsumed(string absTarget)
        {
            /// takes a single path and determines if it is in a shared or consumed subfolder.
            string[] ttemp = absTarget.ToLower().Split('\\', '/');
            return (ttemp.Contains("shared") || ttemp.Contains("consumed"));
        }

        /// <summary>
        /// Logs and rethrows, so each caller's own catch decides what is returned.
        /// </summary>
        public void Save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception ex)
            {
                _log.Error("Error updating Skyscraper Project Models", ex);
                throw;
            }
        }
    }
}
