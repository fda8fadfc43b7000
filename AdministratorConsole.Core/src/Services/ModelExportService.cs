/*
 * Stores model export records keyed by a model Guid and reads them back by row Id or by project.
 * AddOrUpdate is the write path: for each incoming record it looks up an existing row by that
 * Guid, then inserts or updates, collecting what the repository hands back. The read methods pass
 * straight through to the same repository. Both repositories are built from one connection string
 * in the constructor and are held for the instance's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.DataAccess.Classes;
using AdministratorConsole.Core.DataAccess.Interfaces;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Services
{
    public class ModelExportService
    {
        #region Private

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IModelExportDataRepository _modelExportDataRepository;
        private readonly IRevitServerModelDataRepository _revitServerModelDataRepository;

        #endregion

        #region Constructor

        /// <summary>
        /// The connection string is handed unchanged to both repositories, so they share one
        /// database.
        /// </summary>
        public ModelExportService(string databaseConnectionString)
        {
            _modelExportDataRepository = new ModelExportDataRepository(databaseConnectionString);
            _revitServerModelDataRepository = new RevitServerModelDataRepository(databaseConnectionString, string.Empty);
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns only the records that were saved, in input order; skipped and failed items are
        /// left out. For three inputs where one has an empty Guid and one throws, the result holds
        /// one entry. Errors are caught per item and do not stop later items, but a null list
        /// throws before the loop.
        /// </summary>
        public List<ModelExport> AddOrUpdate(List<ModelExport> modelExports)
        {
            var result = new List<ModelExport>();
            foreach (var modelExport in modelExports)
            {
                try
                {
                    // An empty DalrafenModelId marks a model that could not be matched. It is
                    // skipped rather than saved, because it has no key to look up.
                    if (modelExport.DalrafenModelId == Guid.Empty)
                    {
                        // If the nested server model is null, building this message throws and the
                        // item is handled by the catch below.
                        _logger.Warn($"AddOrUpdate(modelExports) - The revit server model with externalId: {modelExport.RevitServerModel.ExternalId} was not found. The model was skipped, moving to the next model.");
                        continue;
                    }
                    // The lookup and the write are separate repository calls, so whether to insert
                    // or update depends on the row found at lookup time.
                    var existingModelExport = _modelExportDataRepository.GetByDalrafenModelId(modelExport.DalrafenModelId);
                    if (existingModelExport == null)
                    {
                        _logger.Info($"AddOrUpdate(modelExports) - Adding the model export with dalrafenModelId: {modelExport.DalrafenModelId}.");
                        // The record returned by the repository is collected rather than the
                        // input, so the caller sees whatever Insert returns.
                        result.Add(_modelExportDataRepository.Insert(modelExport));
                    }
                    else
                    {
                        _logger.Info($"AddOrUpdate(modelExports) - Updating the model export with dalrafenModelId: {modelExport.DalrafenModelId}.");
                        // Copying the stored Id makes Update target the existing row, which is
                        // found by DalrafenModelId, not by the incoming Id.
                        modelExport.Id = existingModelExport.Id;
                        result.Add(_modelExportDataRepository.Update(modelExport));
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"AddOrUpdate(modelExports) - There was an error adding or updating the model export with dalrafenModelId: {modelExport.DalrafenModelId}. Error: {ex.Message}", ex);
                }
            }
            return result;
        }

        public ModelExport GetById(int id)
        {
            return _modelExportDataRepository.GetById(id);
        }

        /// <summary>
        /// Both project read paths add no checks; an empty or null list of project ids is left to
        /// the repository.
        /// </summary>
        public List<ModelExport> GetByProjectId(int projectId)
        {
            return _modelExportDataRepository.GetModelExportsByProjectId(projectId);
        }

        public List<ModelExport> GetByProjectIds(List<int> projectIds)
        {
            return _modelExportDataRepository.GetModelExportsByProjectIds(projectIds);
        }

        #endregion
    }
}
