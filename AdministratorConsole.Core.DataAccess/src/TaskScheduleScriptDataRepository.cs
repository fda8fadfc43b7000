/*
 * Reads every task schedule script row through a data context, built from a connection string or
 * supplied by the caller. GetAll logs any exception and returns an empty list, so callers cannot
 * tell a failure from an empty table.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class TaskScheduleScriptDataRepository : ITaskScheduleScriptDataRepository
    {
        #region Private Properties

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        #endregion

        public TaskScheduleScriptDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Takes an existing context, such as a mock in tests.
        /// </summary>
        public TaskScheduleScriptDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<TaskScheduleScript> GetAll()
        {
            try
            {
                // ToList enumerates the query here, inside the try, so its errors are caught.
                return _dbContext.TaskScheduleScripts.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving TaskScheduleScripts.", ex);
                return new List<TaskScheduleScript>();
            }
        }
    }
}
