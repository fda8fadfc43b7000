using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for RevitWorkstations: lookups, an add-in based query and single inserts.
    /// </summary>
    public class RevitWorkstationDataRepository : IRevitWorkstationDataRepository
    {
        #region Fields
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public RevitWorkstationDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        public RevitWorkstationDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region IRevitWorkstationDataRepository Members
        /// <summary>
        /// Returns a list of all RevitWorkstations in the database.
        /// </summary>
        /// <returns>If successfull, returns a list of all RevitWorkstations in the database; otherwise an empty list.</returns>
        public IList<RevitWorkstation> GetAll()
        {
            try
            {
                return _dbContext.RevitWorkstations.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll() Error retrieving RevitWorkstations", ex);
                return new List<RevitWorkstation>();
            }
        }

        /// <summary>
        /// Returns a list of all RevitWorkstations with the specified machineName and revitVersion.
        /// </summary>
        /// <param name="machineName">The network machine name of the RevitWorkstation.</param>
        /// <param name="revitVersion">The version of Revit in use.</param>
        /// <returns>If successful list of all RevitWorkstations with the specified machineName and revitVersion; otherwise an empty list.</returns>
        public IList<RevitWorkstation> GetAll(string machineName, string revitVersion)
        {
            try
            {
                // Case-insensitive, trimmed match done in SQL; it can return more than one row if
                // the stored values differ only in case or spacing.
                return _dbContext.RevitWorkstations.Where(rw => rw.MachineName.Trim().ToLower() == machineName.Trim().ToLower() && rw.RevitVersion.Trim().ToLower() == revitVersion.Trim().ToLower()).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAll({machineName}, {revitVersion}) Error retrieving RevitWorkstations", ex);
                return new List<RevitWorkstation>();
            }
        }

        /// <summary>
        /// Gets all RevitWorkstations associated with the specified RevitWorkstationAddinIds.
        /// </summary>
        /// <param name="revitWorkstationAddinIds">A list of RevitWorkstationAddinIds to find associated RevitWorkstations by.</param>
        /// <returns>If successful a list of all RevitWorkstations associated with the specified RevitWorkstationAddinIds; otherwise an empty list.</returns>
        public IList<RevitWorkstation> GetAllByRevitWorkstationAddinId(List<int> revitWorkstationAddinIds)
        {
            try
            {
                // Contains becomes a SQL IN list, so a very large id list can exceed SQL Server's
                // parameter limit and fail. Distinct removes workstations that appear through
                // several of their add-ins.
                return _dbContext.RevitWorkstationAddins.Where(rwa => revitWorkstationAddinIds.Contains(rwa.Id)).Select(rwa => rwa.RevitWorkstation).Distinct().ToList();
            }
            catch(Exception ex)
            {
                // If revitWorkstationAddinIds is null, this logging line throws inside the catch
                // and the exception reaches the caller.
                _Log.Error($"GetAll({string.Join(",", revitWorkstationAddinIds.Select(rwa => rwa.ToString()))}) Error retrieving RevitWorkstations", ex);
                return new List<RevitWorkstation>();
            }
        }

        /// <summary>
        /// Inserts the specified revitWorkstation into the RevitWorkstations table.
        /// </summary>
        /// <param name="revitWorkstation">The RevitWorkstation to insert.</param>
        /// <returns>The inserted RevitWorkstation if successfull; otherwise null.</returns>
        public RevitWorkstation Insert(RevitWorkstation revitWorkstation)
        {
            try
            {
                _dbContext.RevitWorkstations.InsertOnSubmit(revitWorkstation);
                try
                {
                    Save();
                }
                catch
                {
                    _dbContext.RevitWorkstations.DeleteOnSubmit(revitWorkstation);
                    throw;
                }
                // Database-generated keys are written back onto this instance after the submit.
                return revitWorkstation;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert() Error inserting RevitWorkstation", ex);
                return null;
            }
        }

        /// <summary>
        /// Saves any pending changes to the RevitWorkstations in the database.
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
