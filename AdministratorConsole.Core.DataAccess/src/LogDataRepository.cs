using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class LogDataRepository : ILogDataRepository
    {
        #region Declarations
        /// <summary>
        /// One logger is shared by every instance and named after this class.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        #endregion Declarations

        #region Constructors and Destructors
        /// <summary>
        /// Constructor sets underlying DataContext.
        /// </summary>
        public LogDataRepository(string connectionString)
        {
            // The repository builds and keeps this context, and the class never disposes it.
            _dbContext = new RevitDataContext(connectionString); //being passed in to make sure the correct configuration is being used when the class is being used in a factory such as Mvc
        }

        public LogDataRepository(IRevitDataContext context)
        {
            // The context given here is kept as is, and the caller still owns it.
            _dbContext = context;
        }
        #endregion Constructors and Destructors

        #region Methods

        #region Public Methods
        /// <summary>
        /// Used to retrieve all logged events filtered by an optional start Date and Time and an optional end Date and Time.  
        /// </summary>
        /// <param name="startDate">start Date and Time</param>
        /// <param name="endDate">end Date and Time</param>
        /// <returns>List of Log objects</returns>
        public List<Log> GetAllServerLogs(DateTime? startDate, DateTime? endDate)
        {
            // Query errors are logged and turned into an empty list, so callers cannot tell a
            // failure from a range that has no entries.
            try
            {
                // Filter appropriately
                if (!startDate.HasValue && !endDate.HasValue)
                {
                    // With no dates, every server entry is returned, so the size of the list grows
                    // with the table.
                    return _dbContext.Logs.OrderBy(log => log.DateLogged).ToList();
                }
                else if (!startDate.HasValue)
                {
                    // Both sides are cut to midnight, so the whole end day counts: with an end
                    // date of the 10th at 09:00, an entry logged on the 10th at 23:59 is still
                    // returned.
                    return _dbContext.Logs.Where(log => new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) <= new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day)).OrderBy(log => log.DateLogged).ToList();
                }
                else if (!endDate.HasValue)
                {
                    // Any time of day on the start date is dropped, so every entry from the start
                    // of that day is kept.
                    return _dbContext.Logs.Where(log => new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) >= new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day)).OrderBy(log => log.DateLogged).ToList();
                }
                else
                {
                    // The range holds whole days at both ends; if the start falls on a later day
                    // than the end, the list comes back empty rather than failing.
                    return _dbContext.Logs.Where(log => new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) >= new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day) && new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) <= new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day)).OrderBy(log => log.DateLogged).ToList();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllServerLogs(): An exception occured retrieving server logs", ex);
                // Only the log shows the failure; the caller gets the same empty list as for no
                // matches.
                return new List<Log>();
            }
        }

        /// <summary>
        /// Used to retrieve all logged events filtered by an optional start Date and Time and an optional end Date and Time for a specific project.  
        /// </summary>
        /// <param name="projectId">ID of the project for which events are logged</param>
        /// <param name="startDate">start Date and Time</param>
        /// <param name="endDate">end Date and Time</param>
        /// <returns>List of Log objects</returns>
        public List<Log> GetAllProjectLogs(int projectId, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                // Filter appropriately
                if (!startDate.HasValue && !endDate.HasValue)
                {
                    // Entries are matched on ProjectId only; each date branch below adds the same
                    // whole-day bounds as the server query.
                    return _dbContext.Logs.Where(log => log.ProjectId == projectId).OrderBy(log => log.DateLogged).ToList();
                }
                else if (!startDate.HasValue)
                {
                    return _dbContext.Logs.Where(log => log.ProjectId == projectId && new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) <= new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day)).OrderBy(log => log.DateLogged).ToList();
                }
                else if (!endDate.HasValue)
                {
                    return _dbContext.Logs.Where(log => log.ProjectId == projectId && new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) >= new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day)).OrderBy(log => log.DateLogged).ToList();
                }
                else
                {
                    return _dbContext.Logs.Where(log => log.ProjectId == projectId && new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) >= new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day) && new DateTime(log.DateLogged.Year, log.DateLogged.Month, log.DateLogged.Day) <= new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day)).OrderBy(log => log.DateLogged).ToList();
                }
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAllProjectLogs({projectId}): An exception occured retrieving server logs", ex);
                return new List<Log>();
            }
        }

        /// <summary>
        /// Used to insert a new Log to DB
        /// </summary>
        /// <param name="log">Log to be inserted to DB</param>
        public void Insert(Log log)
        {
            // Make sure there is a valid log
            if (log != null)
            {
                // Insert it
                _dbContext.Logs.InsertOnSubmit(log);
                // Save also writes every other change pending on this context, not just this
                // entry.
                try
                {
                    Save();
                }
                catch
                {
                    // Save has logged the error. The failed entry is withdrawn so later saves on
                    // this context do not resubmit it; it is not rethrown, because LogHelper
                    // inserts on background threads, where an exception would end the process.
                    _dbContext.Logs.DeleteOnSubmit(log);
                }
            }
        }

        /// <summary>
        /// Used to save modifications or additions to Log objects made since the last Save() call
        /// </summary>
        public void Save()
        {
            try
            {
                // Errors are logged and rethrown; Insert catches them and withdraws its entry.
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _Log.Error($"Save(): An exception occured updating the database", ex);
                throw;
            }
        }
        #endregion Public Methods

        #endregion Methods
    }
}
