using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// This class has no Dispose, so the context it creates lives as long as the repository.
    /// </summary>
    public class TaskScheduleTimeSummaryDataRepository : ITaskScheduleTimeSummaryDataRepository
    {
        #region FIELDS
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// The constructor for the task schedule time summary data repository. Creates a new DataBaseContext object using the supplied connection string.
        /// </summary>
        /// <param name="connectionString">The connection string for a Sql Server Database</param>
        public TaskScheduleTimeSummaryDataRepository(String connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public TaskScheduleTimeSummaryDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Gets the task schedule time summaries for the given task schedules
        /// </summary>
        /// <param name="taskScheduleIds">The task schedule ids</param>
        /// <returns>A list of TaskScheduleTimeSummary</returns>
        public IList<TaskScheduleTimeSummary> GetTaskScheduleTimeSummaries(List<int> taskScheduleIds)
        {
            try
            {
                // Contains becomes a SQL IN list, so an empty id list returns no rows.
                return _dbContext.TaskScheduleTimeSummaries.Where(tss => taskScheduleIds.Contains(tss.TaskScheduleId)).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error(@"GetTaskScheduleTimeSummaries(" + string.Join(",", taskScheduleIds) + @"): Error retrieving TaskScheduleTimeSummaries", ex);
                return new List<TaskScheduleTimeSummary>();
            }
        }

        /// <summary>
        /// Gets a task schedule time summary by task schedule and target
        /// </summary>
        /// <param name="taskScheduleId">The task schedule id</param>
        /// <param name="target">The category name or file name</param>
        /// <returns>An instance of TaskScheduleTimeSummary</returns>
        public TaskScheduleTimeSummary GetTaskScheduleTimeSummary(int taskScheduleId, String target)
        {
            try
            {
                // Trim and ToLower run in SQL, so the match ignores case and surrounding spaces.
                // For example, " Doors " matches "doors". When several rows match, only the first
                // is returned.
                return _dbContext.TaskScheduleTimeSummaries.FirstOrDefault(tss => tss.TaskScheduleId == taskScheduleId && tss.Target.Trim().ToLower() == target.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error(@"GetTaskScheduleTimeSummary(" + taskScheduleId.ToString() + @", " + target + @"): Error retrieving TaskScheduleTimeSummary", ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts a task schedule time summary
        /// </summary>
        /// <param name="taskScheduleTimeSummary">The object to be inserted into the datasource</param>
        public Boolean InsertTaskScheduleTimeSummary(TaskScheduleTimeSummary taskScheduleTimeSummary)
        {
            bool queued = false;
            try
            {
                _dbContext.TaskScheduleTimeSummaries.InsertOnSubmit(taskScheduleTimeSummary);
                queued = true;
                // This Save does not catch, so a submit failure reaches the catch below and the
                // method returns false.
                Save();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error(@"InsertTaskScheduleTimeSummary(): Error inserting TaskScheduleTimeSummary", ex);
                // After a failed submit the entity is taken off the context's pending inserts, so
                // the next Save does not submit it again.
                if (queued)
                {
                    _dbContext.TaskScheduleTimeSummaries.DeleteOnSubmit(taskScheduleTimeSummary);
                }
                return false;
            }
        }

        /// <summary>
        /// Saves changes to the taskScheduleTimeSummary collection
        /// </summary>
        public void Save()
        {
            // Exceptions are not caught here, unlike the other repositories, so callers of Save
            // must handle them.
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
