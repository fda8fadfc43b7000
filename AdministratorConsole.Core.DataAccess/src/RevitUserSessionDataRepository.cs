using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for RevitUserSessions: date-range reads and single inserts.
    /// </summary>
    public class RevitUserSessionDataRepository : IRevitUserSessionDataRepository
    {
        #region Fields
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        string _databaseConnectionString;
        IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public RevitUserSessionDataRepository(string connectionString)
        {
            // Only this constructor sets the connection string; with the context overload it stays
            // null.
            _databaseConnectionString = connectionString;
            _dbContext = new RevitDataContext(connectionString);
        }
        public RevitUserSessionDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region IRevitUserSessionDataRepository Members
        /// <summary>
        /// Returns all RevitUserSessions in the RevitUserSessions table for the specified date range.
        /// </summary>
        /// <param name="selectedStartDate">The start date for the date range.</param>
        /// <param name="selectedEndDate">The end date for the date range.</param>
        /// <returns>A list of all RevitUserSessions in the RevitUserSessions table that occur within the specified start and end dates</returns>
        public IList<RevitUserSession> GetAll(DateTime selectedStartDate, DateTime selectedEndDate)
        {
            // The range is widened by a day on both sides so SQL can filter on the raw column. For
            // example, 5 to 7 March becomes strictly after 4 March 00:00 and before 8 March 00:00.
            DateTime dateBeforeSelectedStartDate = selectedStartDate.AddDays(-1); // one day before the chart start date
            DateTime dateAfterSelectedEndDate = selectedEndDate.AddDays(1); // one day after the chart end date

            try
            {
                var q = _dbContext.RevitUserSessions
                    // Use the date before and after the selected dates to better index the query resulting in decreased execution times.
                    .Where(rus => rus.SessionStartDate > dateBeforeSelectedStartDate && rus.SessionStartDate < dateAfterSelectedEndDate).ToList()
                    .Where(rus => rus.SessionStartDate.Date >= selectedStartDate.Date && rus.SessionStartDate.Date <= selectedEndDate.Date).ToList();

                return q.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAll({selectedStartDate},{selectedEndDate}): An exception occured retrieving RevitUserSessions", ex);
                return new List<RevitUserSession>();
            }
        }

        /// <summary>
        /// Inserts the specified revitUserSession in the RevitUserSessions table.
        /// </summary>
        /// <param name="revitUserSession">The revitUserSession to insert.</param>
        /// <returns>The inserted revitUserSession if the insert is successful; otherwise null.</returns>
        public RevitUserSession Insert(RevitUserSession revitUserSession)
        {
            try
            {
                _dbContext.RevitUserSessions.InsertOnSubmit(revitUserSession);
                Save();
                return revitUserSession;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting RevitUserSession", ex);
                return null;
            }
        }

        /// <summary>
        /// Saves all pending changes made to the RevitUserSessions in the database.
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
