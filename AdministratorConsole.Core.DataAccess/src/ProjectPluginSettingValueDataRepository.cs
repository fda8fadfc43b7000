using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for ProjectPluginSettingValues. Reads return empty lists on failure; writes
    /// return null or false and log the exception.
    /// </summary>
    public class ProjectPluginSettingValueDataRepository : IProjectPluginSettingValueDataRepository
    {
        #region Fields
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public ProjectPluginSettingValueDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        public ProjectPluginSettingValueDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region ProjectPluginSettingValueDataRepository Members
        /// <summary>
        /// Returns a list of all ProjectPluginSettingValue's in the table.
        /// </summary>
        /// <returns>A list of all ProjectPluginSettingValues's if retrieved successfully; otherwise empty list.</returns>
        public IList<ProjectPluginSettingValue> GetAll()
        {
            try
            {
                return _dbContext.ProjectPluginSettingValues.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): Error retrieving ProjectPluginSettingValues", ex);
                return new List<ProjectPluginSettingValue>();
            }
        }

        /// <summary>
        /// Returns all projectPluginSettingValues with the specified ProjectPluginSettingId.
        /// </summary>
        /// <param name="projectPluginSettingId">The id of the ProjectPluginSetting.</param>
        /// <returns>A list of all projectPluginSettingValues with the specified ProjectPluginSettingId if retrieved successfully; otherwise an empty list.</returns>
        public IList<ProjectPluginSettingValue> GetAllByProjectPluginSettingId(int projectPluginSettingId)
        {
            try
            {
                // ToList inside the try makes any query failure land in the catch below and not in
                // the caller's enumeration.
                return _dbContext.ProjectPluginSettingValues.Where(ppsv => ppsv.ProjectPluginSettingId == projectPluginSettingId).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): Error retrieving ProjectPluginSettingValues", ex);
                return new List<ProjectPluginSettingValue>();
            }
        }

        /// <summary>
        /// Inserts the specified projectPluginSettingValue into the the ProjectPluginSettingValue table of the database.
        /// </summary>
        /// <param name="projectPluginSettingValue">The projectPluginSettingValue to be inserted.</param>
        /// <returns>The inserted projectPluginSettingValue if successfull; otherwise null.</returns>
        public ProjectPluginSettingValue Insert(ProjectPluginSettingValue projectPluginSettingValue)
        {
            try
            {
                // The entity is only queued here; if Save throws, it stays pending in the context
                // and will be submitted again on that context's next SubmitChanges.
                _dbContext.ProjectPluginSettingValues.InsertOnSubmit(projectPluginSettingValue);
                Save();
                // After SubmitChanges, LINQ to SQL writes database-generated keys back onto this
                // same instance, so callers can read the new Id from it.
                return projectPluginSettingValue;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting ProjectPluginSettingValue", ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes all ProjectPluginSettingValue's with the specified projectPluginSettingId.
        /// </summary>
        /// <param name="projectPluginSettingId">The id of the ProjectPluginSetting.</param>
        /// <returns>True if the deletion of the ProjectPluginSettingValue's is successfull; otherwise false.</returns>
        public bool DeleteByProjectPluginSettingId(int projectPluginSettingId)
        {
            try
            {
                // Rows must be loaded before DeleteOnSubmit can mark them, so each delete costs a
                // read first. No matching rows still counts as success and returns true.
                var ppSettings = _dbContext.ProjectPluginSettingValues.Where(pps => pps.ProjectPluginSettingId == projectPluginSettingId).ToList();
                foreach (ProjectPluginSettingValue ppSetting in ppSettings)
                {
                    _dbContext.ProjectPluginSettingValues.DeleteOnSubmit(ppSetting);
                }
                // One SubmitChanges for all deletes; LINQ to SQL runs it in a single transaction
                // when none is open, so the rows are removed together or not at all.
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Delete({projectPluginSettingId}): An exception occured deleting ProjectPluginSettingValues", ex);
                return false;
            }
        }

        /// <summary>
        /// Saves all pending changes to the ProjectPluginSettingValues in the database.
        /// </summary>
        public void Save()
        {
            // Submits every pending change in the context, not only this table's, so with a shared
            // context it can also write other repositories' queued changes.
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
