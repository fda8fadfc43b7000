using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;
using System.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Reads and changes the parent-to-child links that chain task schedules. Read failures are
    /// logged and answered with an empty list or null, never an exception.
    /// </summary>
    public class TaskSequenceDataRepository : ITaskSequenceDataRepository
    {
        #region Private Properties

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// List of issues that have previously been spotted.
        /// </summary>
        private static List<string> _PreviouslySeenIssues = new List<string>();

        /// <summary>
        /// Database Context
        /// </summary>
        private IRevitDataContext _dbContext;

        /// <summary>
        /// Connection String for the database.
        /// </summary>
        private string _databaseConnectionString;

        #endregion Private Properties

        #region Public Constructors

        public TaskSequenceDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        /// <summary>
        /// Use this when mocking the context.
        /// </summary>
        /// <param name="context"></param>
        public TaskSequenceDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        #endregion Public Constructors

        #region ITaskSequenceDataRepository Implementation

        /// <summary>
        /// Retrieves all the TaskSchedules that are part of a TaskSequence for a project
        /// </summary>
        /// <param name="projectId">The Id of the project to retrieve TaskSequences from.</param>
        /// <returns>List of TaskSchedules</returns>
        /// <remarks>
        /// This is done this way because TaskSequence has composite primary keys ParentId and ChildId (both taskScheduleId). 
        /// So can't retrieve via Linq to SQL as it doesn't like the joins.
        /// </remarks>
        /// <seealso cref="AdministratorConsole.Core.DataAccess.ITaskSequenceDataRepository.GetAllProjectTaskSequences"/>
        public List<TaskSchedule> GetAllProjectTaskSequences(int projectId)
        {
            try
            {
                // The join keeps only schedules that are the parent of at least one link. A parent
                // with several children matches once per child, and Distinct collapses those
                // matches to one row. Template schedules are excluded, and the newest NextRunTime
                // comes first.
                return (from ts in _dbContext.TaskSchedules
                        join seq in _dbContext.TaskSequences on ts.Id equals seq.ParentId
                        where ts.ProjectId == projectId && ts.IsTemplate == false
                        select ts).Distinct().OrderByDescending(ts => ts.NextRunTime).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAllTaskSchedules({projectId}): An exception occurred retrieving Task Schedules.", ex);
                return new List<TaskSchedule>();
            }
        }

        /// <summary>
        /// Determines if a TaskSchedule is in a TaskSequence.
        /// </summary>
        /// <param name="taskScheduleId">The Id of the task schedule to determine if in a sequence.</param>
        /// <returns>The TaskSchedule if in a sequence, else null.</returns>
        public TaskSchedule GetTaskScheduleByParentId(int taskScheduleId)
        {
            try
            {
                // Returns the schedule only if it is the parent of some link. A schedule with no
                // children, or only a child role, gives null, the same value a logged failure
                // gives.
                return (from ts in _dbContext.TaskSchedules
                        join seq in _dbContext.TaskSequences on ts.Id equals seq.ParentId
                        where ts.Id == taskScheduleId
                        select ts).FirstOrDefault();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetTaskScheduleIfInSequence({taskScheduleId}): An exception occurred retrieving Task Schedule.", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns a list of TaskSequences based upon the Parent Task Id
        /// </summary>
        /// <param name="taskSequenceId">The TaskSchedule Id to retrieve the List for.</param>
        /// <returns>IList of TaskSequences</returns>
        public IList<TaskSequence> GetByParentId(int taskSequenceId)
        {
            try
            {
                // The argument is matched against ParentId. An id with no children gives an empty
                // list.
                return _dbContext.TaskSequences.Where(ts => ts.ParentId == taskSequenceId).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetByParentId(" + taskSequenceId + "): An exception occured retrieving TaskSequences", ex);
                return new List<TaskSequence>();
            }
        }

        /// <summary>
        /// Returns a list of TaskSequences based upon the child Id's
        /// </summary>
        /// <param name="taskScheduleIds">The list of child Id's to search for</param>
        /// <returns>IList of TaskSequences</returns>
        public IList<TaskSequence> GetByChildId(List<int> taskScheduleIds)
        {
            try
            {
                // Contains on the local list becomes an IN query over ChildId. An empty list gives
                // an empty result, and a duplicated id matches each row only once.
                return _dbContext.TaskSequences.Where(ts => taskScheduleIds.Contains(ts.ChildId)).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetByParentId(" + string.Join(",", taskScheduleIds.Select(t => t.ToString())) + "): An exception occured retrieving TaskSequences", ex);
                return new List<TaskSequence>();
            }
        }

        /// <summary>
        /// Returns a list of TaskSequences based upon the child Id's
        /// </summary>
        /// <param name="taskScheduleId">The TaskSchedule Id to search for</param>
        /// <returns>IList of TaskSequences</returns>
        public IList<TaskSequence> GetByChildId(int taskScheduleId)
        {
            try
            {
                // One schedule can be the child of several parents, so this can return more than
                // one link.
                return _dbContext.TaskSequences.Where(ts => ts.ChildId == taskScheduleId).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetByParentId(" + taskScheduleId + "): An exception occured retrieving TaskSequences", ex);
                return new List<TaskSequence>();
            }
        }

        /// <summary>
        /// Inserts the value to the database.
        /// </summary>
        /// <param name="taskSequence">The Task Sequence to insert.</param>
        /// <returns>The bound taskSequence.</returns>
        public TaskSequence Insert(TaskSequence taskSequence)
        {
            // InsertOnSubmit only queues the row, and SubmitChanges commits it. The same instance is
            // returned so the caller sees any values set on submit.
            _dbContext.TaskSequences.InsertOnSubmit(taskSequence);
            _dbContext.SubmitChanges();
            return taskSequence;
        }

        /// <summary>
        /// Deletes all tasks that belong to a parent from TaskSequence table.
        /// </summary>
        /// <param name="parentTaskSequenceId">The parent Id to delete.</param>
        /// <returns>True if successful.</returns>
        public bool Delete(int parentTaskSequenceId)
        {
            try
            {
                // The matching links are materialized before deletion starts, so the loop does not
                // enumerate a live query while it queues deletes.
                IList<TaskSequence> sequences = _dbContext.TaskSequences.Where(ts => ts.ParentId == parentTaskSequenceId).ToList();
                foreach (TaskSequence sequence in sequences)
                {
                    _dbContext.TaskSequences.DeleteOnSubmit(sequence);
                }
                // One submit commits every queued delete together. If the parent has no links,
                // nothing is queued and the method still returns true.
                _dbContext.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(" + parentTaskSequenceId + "): An exception occured deleting a TaskSequence", ex);
                return false;
            }
        }

        /// <summary>
        /// Saves the changes to the database.
        /// </summary>
        public void Save()
        {
            try
            {
                // SubmitChanges sends every change pending on this context, including changes
                // queued by other callers that share it.
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _Log.Error("Save(): An exception occured updating the database", ex);
            }
        }

        #endregion ITaskSequenceDataRepository Implementation
    }
}
