/*
 * Loads task parameter rows for a list of task ids, querying in batches so that large id lists
 * stay within a per-query size. Errors are logged and whatever was fetched so far is returned.
 * Dispose releases the data context, whether it was built here or injected.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using log4net.Repository.Hierarchy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.Linq;
using System.Data.Linq.SqlClient;

namespace AdministratorConsole.Core.DataAccess
{
    public class TaskParameterDataRepository : ITaskParameterDataRepository, IDisposable
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        private string _databaseConnectionString;

        private string _projectConnectionString;

        private static List<string> _PreviouslySeenIssues = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="databaseConnectionString">Connection string to the Admin Console db</param>
        /// <param name="projectConnectionString">Connection string to the Revit project</param>
        public TaskParameterDataRepository(string databaseConnectionString, string projectConnectionString)
        {
            this._dbContext = new RevitDataContext(databaseConnectionString);
            this._databaseConnectionString = databaseConnectionString;
            this._projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// Leaves both connection strings null; only the injected context is used.
        /// </summary>
        public TaskParameterDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }

        public IList<TaskParameter> GetAll(List<int> taskIds)
        {
            List<TaskParameter> timeMetrics = new List<TaskParameter>();
            try
            {
                // Batches of 2000 keep each IN list under SQL Server's limit of 2100 parameters
                // per command. The loop runs while i*2000 <= Count. For 4500 ids, i is 0, 1 and 2,
                // giving batches of 2000, 2000 and 500. For exactly 4000 ids, or for 0 ids, one
                // extra query with an empty batch runs.
                for (int i = 0; (i * 2000) <= taskIds.Count; i++)
                {
                    var idPaged = taskIds.Skip(i * 2000).Take(2000);
                    timeMetrics.AddRange(_dbContext.TaskParameters.Where(tp => idPaged.Contains(tp.TaskId)).ToList());
                }
            }
            catch (Exception ex)
            {
                // Rows from batches fetched before the failure stay in timeMetrics, so the result
                // can be partial.
                string message = $"GetAll() - Unexpected error: {ex.Message} tasksIds: {string.Join(", ", taskIds)}";
                _Log.Error(message, ex);
            }
            return timeMetrics;
        }

        public void Dispose()
        {
            _dbContext.Dispose();
        }
    }
}
