/*
 * Reads and writes Bim360ProjectType rows through a single IRevitDataContext, which is either
 * built from a connection string or passed in, and is disposed with the repository. Every write
 * ends in Save, which calls SubmitChanges at once. Insert and Delete first queue a change on the
 * context, and Update edits a row the context already loaded. Delete, GetAll and GetActives log an
 * error and answer false or an empty list. The single-row getters, Insert and Update log the error
 * and rethrow it. A missing row gives a warning and false or null instead of an exception.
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
    public class Bim360ProjectTypeRepository : IBim360ProjectTypeRepository, IDisposable
    {
        /// <summary>
        /// Every method uses this one context. Save submits everything still pending on it,
        /// whichever method calls Save.
        /// </summary>
        private readonly IRevitDataContext _dbContext;

        /// <summary>
        /// One logger is shared by all instances and named after this class, found by reflection.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Bim360ProjectTypeRepository(string revitConnectionString)
        {
            // The repository creates this context itself. Dispose disposes it here and also in the
            // injected case.
            _dbContext = new RevitDataContext(revitConnectionString);
        }

        public Bim360ProjectTypeRepository(IRevitDataContext context)
        {
            // The context must not be null, and nothing here checks it. Ownership passes to the
            // repository, because Dispose disposes the context.
            _dbContext = context;
        }

        /// <summary>
        /// Deletes a project type from the db
        /// </summary>
        /// <param name="id">the id of the project type to delete</param>
        /// <returns></returns>
        public bool Delete(int id)
        {
            bool ret = false;

            try
            {
                // The row is loaded first because DeleteOnSubmit takes the entity instance, not an
                // id. An unknown id ends the method before any change is queued.
                var existingBim360ProjectType = _dbContext.Bim360ProjectTypes.FirstOrDefault(x => x.Id == id);

                if (existingBim360ProjectType == null)
                {
                    _logger.Warn($"Delete(id) - The Bim360ProjectTypes with id {id} was not found.");
                    // Not found and a failed delete both return false. Only the log level, Warn or
                    // Error, tells them apart.
                    return ret;
                }

                _dbContext.Bim360ProjectTypes.DeleteOnSubmit(existingBim360ProjectType);
                // DeleteOnSubmit only queues the delete, and SubmitChanges in Save performs it.
                // ret is set after the save, so true means the submit succeeded.
                Save();
                ret = true;
            }
            catch (Exception ex)
            {
                // Here the exception is swallowed, unlike Insert, Update and the single-row
                // getters, which rethrow it.
                _logger.Error($"Delete(id) - There was an error deleting the Bim360ProjectTypes with id: {id}. Error: {ex.Message}", ex);
            }

            return ret;
        }

        public void Dispose()
        {
            // This disposes the context even when it was passed in through the constructor.
            _dbContext.Dispose();
        }

        /// <summary>
        /// Get all project types
        /// </summary>
        /// <returns></returns>
        public List<Bim360ProjectType> GetAll()
        {
            try
            {
                // Loads the whole table. On any error the caller gets an empty list, which looks
                // the same as a table with no rows.
                return _dbContext.Bim360ProjectTypes.ToList();
            }
            catch (Exception ex)
            {
                _logger.Error("GetAll() - There was an error getting all Bim360ProjectTypes. Error: " + ex.Message, ex);
            }

            return new List<Bim360ProjectType>();
        }

        /// <summary>
        /// Gets all the active project types.
        /// </summary>
        public List<Bim360ProjectType> GetActives()
        {
            try
            {
                // Only rows with IsActive true are kept. An error again ends in an empty list.
                return _dbContext.Bim360ProjectTypes.Where(x => x.IsActive).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error("GetAll() - There was an error getting all Bim360ProjectTypes. Error: " + ex.Message, ex);
            }

            return new List<Bim360ProjectType>();
        }

        /// <summary>
        /// Gets a project type by external id
        /// </summary>
        /// <param name="externalId">external id</param>
        /// <returns></returns>
        public Bim360ProjectType GetByExternalId(Guid externalId)
        {
            try
            {
                // Returns null when no row has this external id. Query errors are logged and then
                // rethrown.
                return _dbContext.Bim360ProjectTypes.FirstOrDefault(x => x.ExternalId == externalId);
            }
            catch (Exception ex)
            {
                _logger.Error($"GetByExternalId(externalId) - There was an error getting the Bim360ProjectType with externalId: {externalId}. Error: {ex.Message}", ex);
                throw;
            }
        }

        /// <summary>
        /// Gets a project type by id
        /// </summary>
        /// <param name="id">id of the project type</param>
        /// <returns></returns>
        public Bim360ProjectType GetById(int id)
        {
            try
            {
                return _dbContext.Bim360ProjectTypes.FirstOrDefault(x => x.Id == id);
            }
            catch (Exception ex)
            {
                _logger.Error($"GetById(id) - There was an error getting the Bim360ProjectTypes with Id: {id}. Error: {ex.Message}", ex);
                throw;
            }
        }

        /// <summary>
        /// Insert a project type
        /// </summary>
        /// <param name="bim360ProjectType">project type to insert</param>
        /// <returns></returns>
        public Bim360ProjectType Insert(Bim360ProjectType bim360ProjectType)
        {
            try
            {
                // The row is queued and then submitted right away by Save. Any failure in either
                // step is logged and rethrown to the caller.
                _dbContext.Bim360ProjectTypes.InsertOnSubmit(bim360ProjectType);

                Save();
            }
            catch (Exception ex)
            {
                _logger.Error($"Insert(bim360ProjectType) - There was an error inserting the Bim360ProjectType. Error: " + ex.Message, ex);
                throw;
            }

            // The caller's own instance is returned, the same object that was queued for insert.
            return bim360ProjectType;
        }

        /// <summary>
        /// Save the db context
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }

        /// <summary>
        /// Update a project type
        /// </summary>
        /// <param name="bim360ProjectType">project type to update</param>
        /// <returns></returns>
        public Bim360ProjectType Update(Bim360ProjectType bim360ProjectType)
        {
            try
            {
                // Id picks the tracked row to change. Only Name, DisplayName and IsActive are
                // copied onto it, so ExternalId and any other fields stay as stored.
                var existingBim360ProjectType = _dbContext.Bim360ProjectTypes.FirstOrDefault(x => x.Id == bim360ProjectType.Id);

                if (existingBim360ProjectType == null)
                {
                    _logger.Warn($"Update(Bim360ProjectType) - The Bim360ProjectType with id {bim360ProjectType.Id} was not found.");
                    return null;
                }

                existingBim360ProjectType.Name = bim360ProjectType.Name;
                existingBim360ProjectType.DisplayName = bim360ProjectType.DisplayName;
                existingBim360ProjectType.IsActive = bim360ProjectType.IsActive;

                // The context tracks the loaded row, so SubmitChanges writes the three edited
                // fields without any explicit attach.
                Save();
                // This returns the argument, not the tracked row. After the save the three copied
                // fields hold the same values in both.
                return bim360ProjectType;
            }
            catch (Exception ex)
            {
                _logger.Error($"Update(bim360ProjectType) - There was an error updating the Bim360ProjectType with Id: {bim360ProjectType.Id}. Error: {ex.Message}", ex);
                throw;
            }
        }
    }
}
