using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// This class has no Dispose, so the context it creates lives as long as the repository.
    /// </summary>
    public class PreferredTaskProcessorOfficeDataRepository : IPreferredTaskProcessorOfficeDataRepository
    {
        #region FIELDS
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// The constructor for the preferred task processor office data repository. Creates a new DataBaseContext object using the supplied connection string.
        /// </summary>
        /// <param name="connectionString">The connection string for a Sql Server Database</param>
        public PreferredTaskProcessorOfficeDataRepository(String connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public PreferredTaskProcessorOfficeDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Gets the preferred task processor offices from the database
        /// </summary>
        public IList<PreferredTaskProcessorOffice> GetAll(int projectId)
        {
            try
            {
                // This returns only the rows for the given project, and an unknown project gives
                // an empty list.
                return _dbContext.PreferredTaskProcessorOffices.Where(ptp => ptp.ProjectId == projectId).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error(@"GetAll(" + projectId.ToString() + @"): An exception occured retrieving preferred task processor offices.", ex);
                return new List<PreferredTaskProcessorOffice>();
            }
        }

        /// <summary>
        /// Inserts a new preferred task processor office
        /// </summary>
        /// <param name="preferredTaskProcessorOffice">The preferred task processor office to insert</param>
        /// <returns>Returns the preferred task processor office inserted</returns>
        public PreferredTaskProcessorOffice Insert(PreferredTaskProcessorOffice preferredTaskProcessorOffice)
        {
            try
            {
                _dbContext.PreferredTaskProcessorOffices.InsertOnSubmit(preferredTaskProcessorOffice);
                // Save returns false instead of throwing, so its result is checked here and null
                // is returned when the write failed.
                if (!Save())
                {
                    return null;
                }
                return preferredTaskProcessorOffice;
            }
            catch (Exception ex)
            {
                _Log.Error(@"Insert(): An exception occured inserting preferred task processor offices.", ex);
                return null;
            }
        }

        /// <summary>
        /// Delete all of preferred task processor offices
        /// </summary>
        /// <param name="projectId">The project whose preferred task processor offices are deleted</param>
        /// <returns>Returns true if the preferred task processor office were deleted, false otherwise</returns>
        public Boolean DeleteAll(int projectId)
        {
            try
            {
                // Enumerating the query runs it once against the database. Each row is only queued
                // for deletion, and nothing is removed until Save.
                foreach (var preferredTaskProcessorOffice in _dbContext.PreferredTaskProcessorOffices.Where(ptp => ptp.ProjectId == projectId))
                {
                    _dbContext.PreferredTaskProcessorOffices.DeleteOnSubmit(preferredTaskProcessorOffice);
                }

                // All queued deletes go out in one SubmitChanges, which runs them in one
                // transaction, so either every row is removed or none is. When no row matches,
                // this still returns true.
                return this.Save();
            }
            catch (Exception ex)
            {
                _Log.Error(@"DeleteAll(" + projectId.ToString() + @"): An exception occured deleting preferred task processor offices.", ex);
                return false;
            }
        }

        /// <summary>
        /// Delete all of preferred task processor offices by office id
        /// </summary>
        /// <param name="officeId">The office whose preferred task processor offices are deleted</param>
        /// <returns>Returns true if the preferred task processor office were deleted, false otherwise</returns>
        public Boolean DeleteAllByOfficeId(int officeId)
        {
            try
            {
                // This works like DeleteAll but matches on office id, so it clears that office
                // from every project's preferences.
                foreach (var preferredTaskProcessorOffice in _dbContext.PreferredTaskProcessorOffices.Where(ptp => ptp.OfficeId == officeId))
                {
                    _dbContext.PreferredTaskProcessorOffices.DeleteOnSubmit(preferredTaskProcessorOffice);
                }

                // All queued deletes go out in one submit, so either every row is removed or none
                // is.
                return this.Save();
            }
            catch (Exception ex)
            {
                _Log.Error(@"DeleteAllByOfficeId(" + officeId.ToString() + @"): An exception occured deleting preferred task processor offices.", ex);
                return false;
            }
        }

        /// <summary>
        /// Saves changes to the PreferredTaskProcessorOffice collection
        /// </summary>
        public Boolean Save()
        {
            // This is the only Save that reports failure through its result. True means
            // SubmitChanges completed.
            try
            {
                // submit changes
                _dbContext.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error(@"Save(): An exception occured updating the database", ex);
                return false;
            }
        }
        #endregion
    }
}
