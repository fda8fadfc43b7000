/*
 * Keeps a project's published Revit Server model records in line with a list it is given, and
 * gives single and per-project reads. Reads and the batch sync catch exceptions, log them and hand
 * back null or an empty list instead of throwing. During a sync, each new record is filled from
 * the matching Revit Server model data before it is inserted, and records not in the incoming list
 * are deleted. Records are matched by RevitServerModelExternalId, and both repositories are built
 * from the connection strings passed in.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.Services
{
    public class RevitServerModelPublishedService
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IRevitServerModelPublishedRepository _revitServerModelPublishedRepository;
        private readonly IRevitServerModelDataRepository _revitServerModelDataRepository;



        /// <summary>
        /// The model data repository gets both connection strings, while the published repository
        /// uses only the database string.
        /// </summary>
        public RevitServerModelPublishedService(string databaseConnectionString, string projectConnectionString)
        {
            _revitServerModelDataRepository = new RevitServerModelDataRepository(databaseConnectionString, projectConnectionString);
            _revitServerModelPublishedRepository = new RevitServerModelPublishedRepository(databaseConnectionString);
        }

        public RevitServerModelPublished GetById(int id)
        {
            _logger.Info($"GetById - Id: {id}");
            try
            {
                return _revitServerModelPublishedRepository.GetById(id);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error retrieving RevitServerModelPublished by Id: {id}", ex);
                // Null here stands for both "not found" and "lookup failed", and only the log
                // tells them apart.
                return null;
            }
        }

        public List<RevitServerModelPublished> GetByProjectId(int projectId)
        {
            _logger.Info($"GetByProjectId - ProjectId: {projectId}");
            try
            {
                return _revitServerModelPublishedRepository.GetByProjectId(projectId);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error retrieving RevitServerModelsPublisheds for project Id: {projectId}", ex);

                return new List<RevitServerModelPublished>();
            }
        }

        /// <summary>
        /// Returns the records that were inserted, or an empty list if anything threw. For example,
        /// stored {A, B} and incoming {B, C} insert C and delete A, while B is left as it is. Each
        /// lookup matches on RevitServerModelExternalId and scans the other list, so the work grows
        /// with the product of the two list sizes.
        /// </summary>
        public List<RevitServerModelPublished> BatchUpdate(List<RevitServerModelPublished> models, int projectId)
        {
            _logger.Info($"BatchUpdate - Models Count: {models.Count}");
            try
            {

                List<RevitServerModelPublished> modelsToAdd = new List<RevitServerModelPublished>();

                List<int> modelIdsToDelete = new List<int>();

                // The stored records are read once and used for both comparisons below.
                List<RevitServerModelPublished> existingModels = _revitServerModelPublishedRepository.GetByProjectId(projectId);

                foreach (var model in models)
                {
                    var existingModel = existingModels.FirstOrDefault(x => x.RevitServerModelExternalId == model.RevitServerModelExternalId);

                    // Incoming entries already stored are not updated; only unmatched ones are
                    // queued for insert.
                    if (existingModel == null)
                    {
                        modelsToAdd.Add(model);
                    }
                }

                foreach (var existingModel in existingModels)
                {
                    // Records missing from the incoming list are deleted, so an empty incoming
                    // list queues every stored record of the project for deletion.
                    var model = models.FirstOrDefault(x => x.RevitServerModelExternalId == existingModel.RevitServerModelExternalId);

                    if (model == null)
                    {
                        modelIdsToDelete.Add(existingModel.Id);
                    }
                }

                // Inserts run before deletes, and the two calls are separate; if the insert fails
                // (BatchInsert returns null), nothing is deleted.
                modelsToAdd = PopulateProperties(modelsToAdd);
                var insertedModels = _revitServerModelPublishedRepository.BatchInsert(modelsToAdd);
                if (insertedModels == null)
                {
                    return insertedModels;
                }
                _revitServerModelPublishedRepository.BatchDelete(modelIdsToDelete);
                return insertedModels;
            }
            catch (Exception e)
            {
                _logger.Error("BatchUpdate - There was an error: " + e.Message, e);
                return new List<RevitServerModelPublished>();
            }
        }


        /// <summary>
        /// Fills each entry in place and returns a list holding only the entries for which a
        /// source model was found.
        /// </summary>
        private List<RevitServerModelPublished> PopulateProperties(List<RevitServerModelPublished> models)
        {
            // A null or empty list is returned as it is, so the insert then gets the same empty
            // list.
            if (models == null || !models.Any())
            {
                _logger.Warn("PopulateProperties called with null or empty model list.");
                return models;
            }

            var populatedModels = new List<RevitServerModelPublished>();
            foreach(var model in models)
            {
                if (PopulateProperties(model) != null)
                {
                    populatedModels.Add(model);
                }
            }

            return populatedModels;
        }

        /// <summary>
        /// Copies identifiers from the stored model data onto the entry and stamps its creation
        /// time, returning null when there is nothing to copy from.
        /// </summary>
        private RevitServerModelPublished PopulateProperties(RevitServerModelPublished model)
        {
            
            if (model == null)
            {
                _logger.Warn("BatchUpdate - PopulateProperties called with null model.");
                return null;
            }

            // The lookup uses the entry's own ProjectId, not the projectId given to BatchUpdate,
            // so an entry carrying another project's id is looked up in that project.
            var revitServerModel = _revitServerModelDataRepository.GetByExternalIdAndProjectId(model.RevitServerModelExternalId, model.ProjectId);
            
            if (revitServerModel == null)
            {
                _logger.Warn("BatchUpdate - PopulateProperties found no RevitServerModel for the model.");
                // The entry is left unchanged when no source model is found, and the list caller
                // drops it on this null return.
                return null;
            }
            
            model.RevitServerModelId = revitServerModel.Id;
            model.RevitServerModelExternalId = revitServerModel.ExternalId;
            model.DalrafenModelId = revitServerModel.DalrafenModelId;
            // The creation time is set here at population, in UTC, not taken from the caller's
            // entry.
            model.CreatedAtUtc = DateTime.UtcNow;

            return model;
        }
    }
}
