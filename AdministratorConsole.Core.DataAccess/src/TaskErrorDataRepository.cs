using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AdministratorConsole.Core.Models.DB;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// This is a read-only repository: it has no insert, update or save.
    /// </summary>
    public class TaskErrorDataRepository : ITaskErrorDataRepository, IDisposable
    {
        #region FIELDS
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// The constructor for the task error data repository. Creates a new DataBaseContext object using the supplied connection string.
        /// </summary>
        /// <param name="databaseConnectionString">The connection string for a Sql Server Database</param>
        public TaskErrorDataRepository(String databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public TaskErrorDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region METHODS
        public List<TaskError> GetAll()
        {
            try
            {
                // A failed read is logged and returns an empty list, so callers cannot tell it
                // apart from an empty table.
                return _dbContext.TaskErrors.ToList();
            }
            catch(Exception ex)
            {
                _Log.Error(@"GetAll(): An exception occured retrieving TaskErrors.", ex);
                return new List<TaskError>();
            }
        }

        public TaskError GetTaskError(int errorNumber)
        {
            try
            {
                // SingleOrDefault returns null when no row matches. It throws when more than one
                // row has this id, and the catch below also turns that into null.
                return _dbContext.TaskErrors.SingleOrDefault(error => error.Id == errorNumber);
            }
            catch (Exception ex)
            {
                _Log.Error(@"GetTaskError(" + errorNumber.ToString() + @"): An exception occured retrieving a Task Error.", ex);
                // Null here means either a read failure or an unknown id, and only the log tells
                // them apart.
                return null;
            }
        }

        /// <summary>
        /// Disposes the current database context
        /// </summary>
        public void Dispose()
        {
            _dbContext.Dispose();
        }
        #endregion
    }
}
