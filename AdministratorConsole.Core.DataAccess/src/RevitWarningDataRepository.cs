using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for RevitWarning rows. Reads return null or an empty list on failure, and save
    /// errors are logged and rethrown.
    /// </summary>
    public class RevitWarningDataRepository : IRevitWarningDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

		public RevitWarningDataRepository(string connectionString)
		{
			this._dbContext = new RevitDataContext(connectionString);
		}

		public RevitWarningDataRepository(IRevitDataContext context)
		{
			this._dbContext = context;
		}

		/// <summary>
		/// Matches on Guid and returns the first row, or null when none matches or the query
		/// throws.
		/// </summary>
		public RevitWarning Get(string warningId)
        {
            RevitWarning data;
            try
            {
                data = this._dbContext.RevitWarnings.FirstOrDefault(rw => rw.Guid == warningId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({warningId}): An exception occured retrieving RevitWarning", ex);
                return null;
            }

            return data;
        }

        public IList<RevitWarning> GetAll()
        {
            try
            {
                return _dbContext.RevitWarnings.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving RevitWarnings", ex);
                return new List<RevitWarning>();
            }
        }

        /// <summary>
        /// The insert is queued on the context and submitted at once. If the submit fails, the row
        /// is removed from the pending changes of this context and the error is rethrown.
        /// </summary>
        public void Insert(RevitWarning revitWarning)
        {
            this._dbContext.RevitWarnings.InsertOnSubmit(revitWarning);
            try
            {
                this._dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                this._dbContext.RevitWarnings.DeleteOnSubmit(revitWarning);
                _Log.Error($"Save(): An exception occured updating Revit Warnings in the database.Insert({revitWarning.Guid},{revitWarning.Name})", ex);
                throw;
            }
        }

        /// <summary>
        /// callingMethod is appended to the log text so a failed submit can be traced to its
        /// caller. Exceptions are logged and rethrown, so callers learn that the save failed.
        /// </summary>
        public void Save(string callingMethod)
        {
            try
            {
                this._dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _Log.Error($"Save(): An exception occured updating Revit Warnings in the database.{callingMethod}", ex);
                throw;
            }
        }
    }
}
