/*
 * Reads, adds and removes the preferred task processor rows of one project through a single data
 * context, either created from a connection string or passed in. Every public method catches
 * exceptions, logs them and returns a fallback: an empty list for the read and false for the
 * writes. Insert and DeleteAll only queue changes on the context and then call Save, so their
 * result is the result of that one submit.
 */
namespace AdministratorConsole.Core.DataAccess
{
    using AdministratorConsole.Core.Models.DB;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class PreferredTaskProcessorDataRespository : IPreferredTaskProcessorDataRespository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One context serves every method, and Save calls SubmitChanges on it, so anything queued
        /// on it by earlier calls is submitted together with the current change.
        /// </summary>
        private IRevitDataContext _dbContext;

        public PreferredTaskProcessorDataRespository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public PreferredTaskProcessorDataRespository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        ///     Get all preferred task processor rows by project Id.
        /// </summary>
        /// <param name="projectId">Project Id.</param>
        /// <returns>List of preferred task processors</returns>
        public IList<PreferredTaskProcessor> GetAll(int projectId)
        {
            try
            {
                // The filter is only on project id; a project with no rows yields an empty list.
                return _dbContext.PreferredTaskProcessors
                    .Where(ptp => ptp.ProjectId == projectId)
                    .ToList();
            }
            catch (Exception ex)
            {
                // On any failure the caller gets an empty list, the same value a project with no
                // rows gives.
                _Log.Error($"GetAll({projectId}): An exception occured retrieving preferred task processors.", ex);
                return new List<PreferredTaskProcessor>();
            }
        }

        public bool Insert(PreferredTaskProcessor preferredTaskProcessor)
        {
            try
            {
                _dbContext.PreferredTaskProcessors.InsertOnSubmit(preferredTaskProcessor);

                // Save catches its own exceptions, so a failed submit comes back as false from
                // Save. This catch only sees a failure from InsertOnSubmit.
                return Save();
            }
            catch (Exception ex)
            {
                _Log.Error($"Insert(): An exception occured inserting preferred task processor.", ex);
                return false;
            }
        }

        public bool DeleteAll(int projectId)
        {
            try
            {
                // Each matching row is only queued for deletion here and is removed when Save
                // submits. A project with no matching rows still calls Save.
                foreach(PreferredTaskProcessor ptp in  _dbContext.PreferredTaskProcessors
                    .Where(ptp => ptp.ProjectId == projectId))
                {
                    _dbContext.PreferredTaskProcessors.DeleteOnSubmit(ptp);
                }

                return Save();
            }
            catch (Exception ex)
            {
                _Log.Error($"DeleteAll({projectId}): An exception occured deleting preferred task processor.", ex);
                return false;
            }
        }

        public bool Save()
        {
            try
            {
                _dbContext.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Save(): An exception occured updating the database", ex);
                return false;
            }
        }
    }
}
