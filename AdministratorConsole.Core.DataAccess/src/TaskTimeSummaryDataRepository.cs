using System;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Totals task time across summary rows; a failure yields whatever sum was reached, usually 0.
    /// </summary>
    public class TaskTimeSummaryDataRepository : ITaskTimeSummaryDataRepository
    {
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TaskTimeSummaryDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public TaskTimeSummaryDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Rows are pulled into memory and summed one by one, so the long total grows with every
        /// row in the table.
        /// </summary>
        public long GetTaskTimeSummary()
        {
            long total = 0;
            try
            {
                foreach (var summary in _dbContext.TaskTimeSummaries.ToList())
                {
                    total += summary.TotalTaskTime;
                }
            }
            catch (System.Exception e)
            {
                _Log.Error($"Error retrieving task time summaries", e);
            }

            return total;
        }

        /// <summary>
        /// Zero is returned both for a project with no rows and for a failed query.
        /// </summary>
        public long GetTaskTimeSummary(int projectId)
        {
            long total = 0;
            try
            {
                foreach (var summary in _dbContext.TaskTimeSummaries.Where(tts => tts.ProjectId == projectId).ToList())
                {
                    total += summary.TotalTaskTime;
                }   
            }
            catch (System.Exception e)
            {
                _Log.Error($"Error retrieving task time summaries for project: {projectId}", e);
            }

            return total;
        }
    }
}
