/*
 * Reads and writes ModelExport rows through one IRevitDataContext, which is built from a
 * connection string or passed in, and is disposed with the repository. Rows can be found by Id, by
 * DalrafenModelId, or by one or several project ids. Writes queue a change or edit a tracked row,
 * then call Save, which submits at once. Of the methods that catch errors, only
 * GetByDalrafenModelId rethrows. The others log the error and answer null, false or an empty list,
 * the same answer as an empty result.
 */
using AdministratorConsole.Core.DataAccess.Interfaces;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess.Classes
{
    public class ModelExportDataRepository : IModelExportDataRepository, IDisposable
    {
        /// <summary>
        /// One context is shared by all methods. Any change still pending on it goes out with the
        /// next Save.
        /// </summary>
        private readonly IRevitDataContext _dbContext;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ModelExportDataRepository(string databaseConnectionString)
        {
            // The context is created here and owned by the repository. Dispose releases it.
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        public ModelExportDataRepository(IRevitDataContext context)
        {
            // The injected context must not be null, and it is disposed by this repository's
            // Dispose.
            _dbContext = context;
        }

        /// <summary>
        /// Deletes a model export from the db
        /// </summary>
        /// <param name="id">the id of the model export to delete</param>
        /// <returns></returns>
        public bool Delete(int id)
        {
            bool ret = false;

            try
            {
                // The entity is loaded first because DeleteOnSubmit needs the instance. An unknown
                // id returns false before anything is queued.
                var existingModelExport = _dbContext.ModelExports.FirstOrDefault(x => x.Id == id);

                if (existingModelExport == null)
                {
                    _logger.Warn($"Delete(id) - The model export with id {id} was not found.");
                    return ret;
                }

                _dbContext.ModelExports.DeleteOnSubmit(existingModelExport);
                Save();
                // ret becomes true only after SubmitChanges succeeds.
                ret = true;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, and the method returns false, the same result
                // as a missing row.
                _logger.Error($"Delete(id) - There was an error deleting the model export with id: {id}. Error: {ex.Message}", ex);
            }

            return ret;
        }

        public void Dispose()
        {
            // This disposes the context whether it was created here or injected.
            _dbContext.Dispose();
        }

        /// <summary>
        /// Gets a model export by its Dalrafen id
        /// </summary>
        /// <param name="dalrafenModelId">Dalrafen id of the model export</param>
        /// <returns></returns>
        public ModelExport GetByDalrafenModelId(Guid dalrafenModelId)
        {
            try
            {
                // Returns null when no row matches. Errors are logged and rethrown, unlike
                // GetById.
                return _dbContext.ModelExports.FirstOrDefault(x => x.DalrafenModelId == dalrafenModelId);
            }
            catch (Exception ex)
            {
                _logger.Error($"GetByDalrafenModelId(dalrafenModelId) - There was an error getting the model export with dalrafenModelId: {dalrafenModelId}. Error: {ex.Message}", ex);
                throw;
            }
        }

        /// <summary>
        /// Gets a model export by its id
        /// </summary>
        /// <param name="id">id of the model export</param>
        /// <returns></returns>
        public ModelExport GetById(int id)
        {
            try
            {
                // Returns null both when no row has this id and when the query fails, so callers
                // cannot tell the two apart.
                return _dbContext.ModelExports.FirstOrDefault(x => x.Id == id);
            }
            catch (Exception ex)
            {
                _logger.Error($"GetById(id) - There was an error getting the model export with Id: {id}. Error: {ex.Message}", ex);
                return null;
            }
        }

        public List<ModelExport> GetModelExportsByProjectId(int projectId)
        {
            try
            {
                // Rows are filtered on ProjectId in the query. An error gives an empty list.
                return _dbContext.ModelExports.Where(x=> x.ProjectId == projectId).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error($"GetModelExportsByProjectId(projectId) - There was an error getting the list of model exports with projectId: {projectId}. Error: {ex.Message}", ex);
                return new List<ModelExport>();
            }
        }

        public List<ModelExport> GetModelExportsByProjectIds(List<int> projectIds)
        {
            try
            {
                // projectIds must not be null. Each row's ProjectId is tested against the list
                // inside the query, and an empty list matches no rows.
                return _dbContext.ModelExports.Where(x => projectIds.Contains(x.ProjectId)).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error($"GetModelExportsByProjectIds(projectIds) - There was an error getting the list of model exports with projectIds: {string.Join(",",projectIds)}. Error: {ex.Message}", ex);
                return new List<ModelExport>();
            }
        }

        /// <summary>
        /// Insert a model export
        /// </summary>
        /// <param name="modelExport">model export to insert</param>
        /// <returns></returns>
        public ModelExport Insert(ModelExport modelExport)
        {
            // queued records whether InsertOnSubmit itself succeeded, so the catch withdraws only
            // a row that really entered the context.
            bool queued = false;
            try
            {
                // Errors are logged but not rethrown; on failure the pending insert is withdrawn
                // from the context and null is returned.
                _dbContext.ModelExports.InsertOnSubmit(modelExport);
                // queued is set before Save, so a failure inside SubmitChanges is the case that
                // leads to withdrawal.
                queued = true;

                Save();
            }
            catch (Exception ex)
            {
                _logger.Error($"Insert(modelExport) - There was an error inserting the model export. Error: " + ex.Message, ex);
                if (queued)
                {
                    // Withdrawing matters because the context is shared. Otherwise the failed row
                    // would stay pending and be sent again by the next Save from any method.
                    _dbContext.ModelExports.DeleteOnSubmit(modelExport);
                }
                return null;
            }

            // On success the caller's own instance is returned.
            return modelExport;
        }

        /// <summary>
        /// Save the db context
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }

        /// <summary>
        /// Update a model export
        /// </summary>
        /// <param name="modelExport">model export to update</param>
        /// <returns></returns>
        public ModelExport Update(ModelExport modelExport)
        {
            try
            {
                var existingModelExport = _dbContext.ModelExports.FirstOrDefault(x => x.Id == modelExport.Id);

                if (existingModelExport == null)
                {
                    _logger.Warn($"Update(modelExport) - The model export with id {modelExport.Id} was not found.");
                    return null;
                }

                // Id chooses the tracked row. Only these four fields are copied onto it, and the
                // context's change tracking lets SubmitChanges write them.
                existingModelExport.DalrafenModelId = modelExport.DalrafenModelId;
                existingModelExport.ModelIdType = modelExport.ModelIdType;
                existingModelExport.LastExportDateTime = modelExport.LastExportDateTime;
                existingModelExport.ProjectId = modelExport.ProjectId;

                Save();
                // This returns the argument, not the tracked row.
                return modelExport;
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so a failure and a missing row both end in
                // null.
                _logger.Error($"Update(modelExport) - There was an error updating the model export with Id: {modelExport.Id}. Error: {ex.Message}", ex);
            }
            return null;
        }
    }
}
