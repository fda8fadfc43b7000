using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for RevitWorkstationAddins, the add-ins recorded for each workstation.
    /// </summary>
    public class RevitWorkstationAddinDataRepository : IRevitWorkstationAddinDataRepository
    {
        #region Fields
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public RevitWorkstationAddinDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        public RevitWorkstationAddinDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region IRevitWorkstationAddinDataRepository Members
        /// <summary>
        /// Returns a list of all RevitWorkstationAddin in the database.
        /// </summary>
        /// <returns>A list of RevitWorkstationAddin if successful; otherwise an empty list.</returns>
        public IList<RevitWorkstationAddin> GetAll()
        {
            try
            {
                return _dbContext.RevitWorkstationAddins.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll() Error retrieving RevitWorkstationAddins", ex);
                return new List<RevitWorkstationAddin>();
            }
        }

        /// <summary>
        /// Returns all RevitWorkstationAddins with the specified company and name.
        /// </summary>
        /// <param name="company">The Company name of the RevitWorkstationAddin.</param>
        /// <param name="name">The Name of the RevitWorkstationAddin.</param>
        /// <returns>If successful a list of RevitWorkstationAddins with the specified company and name; otherwise an empty list.</returns>
        public IList<RevitWorkstationAddin> GetAll(string company, string name)
        {
            try
            {
                // Matching ignores case and surrounding whitespace, and it is done in SQL. A null
                // company or name throws, and the catch returns an empty list.
                return _dbContext.RevitWorkstationAddins.Where(rwa => rwa.Company.Trim().ToLower() == company.Trim().ToLower() && rwa.Name.Trim().ToLower() == name.Trim().ToLower()).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAll({company}, {name}) Error retrieving RevitWorkstationAddins", ex);
                return new List<RevitWorkstationAddin>();
            }
        }

        /// <summary>
        /// Deletes all RevitWorkstationAddins with the specified revitWorkstationId.
        /// </summary>
        /// <param name="revitWorkstationId">The ID of the RevitWorkstation.</param>
        /// <returns>True if all workstation addins were successfully deleted; otherwise false.</returns>
        public bool DeleteAll(int revitWorkstationId)
        {
            List<RevitWorkstationAddin> revitWorkstationAddins;
            try
            {
                revitWorkstationAddins = _dbContext.RevitWorkstationAddins.Where(rwa => rwa.RevitWorkstationId == revitWorkstationId).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAll({revitWorkstationId}) Error retrieving RevitWorkstationAddins", ex);
                return false;
            }

            // Deletes are queued outside any try. If Save fails, they stay pending on the context
            // and will be applied by a later submit.
            foreach (RevitWorkstationAddin revitWorkstationAddin in revitWorkstationAddins)
            {
                _dbContext.RevitWorkstationAddins.DeleteOnSubmit(revitWorkstationAddin);
            }

            try
            {
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"DeleteAll({revitWorkstationId}) Error deleting RevitWorkstationAddins", ex);
                return false;
            }
        }

        /// <summary>
        /// Inserts the specified list of RevitWorkstatonAddins in the database.
        /// </summary>
        /// <param name="revitWorkstationAddins">A list of RevitWorkstationAddins to insert into the database.</param>
        /// <returns>True if the insert is successful; otherwise false.</returns>
        public bool Insert(List<RevitWorkstationAddin> revitWorkstationAddins)
        {
            // Queuing happens outside the try, so a null list or null item throws to the caller
            // instead of returning false. If Save fails, the inserts are withdrawn from the context.
            foreach (RevitWorkstationAddin revitWorkstationAddin in revitWorkstationAddins)
            {
                _dbContext.RevitWorkstationAddins.InsertOnSubmit(revitWorkstationAddin);
            }

            try
            {
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Insert({revitWorkstationAddins.Count}) Error inserting RevitWorkstationAddins", ex);
                foreach (RevitWorkstationAddin revitWorkstationAddin in revitWorkstationAddins)
                {
                    _dbContext.RevitWorkstationAddins.DeleteOnSubmit(revitWorkstationAddin);
                }
                return false;
            }
        }

        /// <summary>
        /// Saves any pending changes to the RevitWorkstationAddins in the database.
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
