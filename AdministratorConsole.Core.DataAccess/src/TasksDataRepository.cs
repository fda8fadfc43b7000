using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for queued tasks as the task servers claim and report them. A task waits with
    /// status "New" until a processor claims it; subtasks carry their parent's id in ParentId and
    /// travel with it.
    /// </summary>
    public class TasksDataRepository : IDisposable
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public TasksDataRepository(string databaseConnectionString, string projectConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        public TasksDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public Task Get(int id)
        {
            try
            {
                return _dbContext.Tasks.SingleOrDefault(t => t.Id == id);
            }
            catch (Exception exc)
            {
                _Log.Error("Get(" + id + "): Error retrieving task", exc);
                return null;
            }
        }

        /// <summary>
        /// The task if it is still waiting to be claimed, else null.
        /// </summary>
        public Task GetAvailableTask(int taskId)
        {
            string status = TaskStatus.New.ToString();
            return _dbContext.Tasks.FirstOrDefault(t => t.Id == taskId && t.Status == status);
        }

        /// <summary>
        /// Top-level tasks waiting for one of the given task types, highest priority (lowest number)
        /// and oldest first, at most maxTasks of them when that is above zero. With
        /// readWithoutLocks the query reads uncommitted rows instead of waiting on locks.
        /// </summary>
        public List<Task> GetAvailableTasks(IList<string> taskTypes, int? maxTasks, bool readWithoutLocks)
        {
            string status = TaskStatus.New.ToString();
            DateTime now = DateTime.Now;
            var types = taskTypes.ToList();
            IQueryable<Task> tasks = _dbContext.Tasks
                .Where(t => t.Status == status && t.ParentId == null && (t.StartDate == null || t.StartDate <= now) && types.Contains(t.TypeName.Trim().ToLower()))
                .OrderBy(t => t.Priority).ThenBy(t => t.DateCreated);
            if (maxTasks.HasValue && maxTasks.Value > 0)
            {
                tasks = tasks.Take(maxTasks.Value);
            }

            if (!readWithoutLocks)
            {
                return tasks.ToList();
            }
            using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
            {
                List<Task> result = tasks.ToList();
                scope.Complete();
                return result;
            }
        }

        /// <summary>
        /// Top-level tasks the processor "server\name" has claimed and is working on.
        /// </summary>
        public Task[] GetMyCurrentTasks(string server, string name)
        {
            string processor = server + "\\" + name;
            string status = TaskStatus.Processing.ToString();
            return _dbContext.Tasks.Where(t => t.Processor == processor && t.Status == status && t.ParentId == null).ToArray();
        }

        public List<Task> GetAllChildTasks(Task parent)
        {
            return _dbContext.Tasks.Where(t => t.ParentId == parent.Id).ToList();
        }

        public List<Task> GetAllChildTasks(IEnumerable<Task> parents)
        {
            var parentIds = parents.Select(p => (int?)p.Id).ToList();
            return parentIds.Count == 0 ? new List<Task>() : _dbContext.Tasks.Where(t => parentIds.Contains(t.ParentId)).ToList();
        }

        public IList<int> GetAllChildTaskIds(Task parent)
        {
            return _dbContext.Tasks.Where(t => t.ParentId == parent.Id).Select(t => t.Id).ToList();
        }

        /// <summary>
        /// Whether the parent of this subtask lets each subtask run its own post task action: the
        /// parent carries the task parameter "AllowIndividualPost" set to true.
        /// </summary>
        public bool CheckSuperAllowsIndividualPost(Task task)
        {
            if (!task.ParentId.HasValue) { return false; }
            return _dbContext.TaskParameters.Any(p => p.TaskId == task.ParentId.Value && p.Name == "AllowIndividualPost" && p.Value.Trim().ToLower() == "true");
        }

        /// <summary>
        /// Sets status and message on every listed task.
        /// </summary>
        public void SetAllTaskStatuses(IList<int> taskIds, string status, string message)
        {
            var ids = taskIds.ToList();
            foreach (Task task in _dbContext.Tasks.Where(t => ids.Contains(t.Id)))
            {
                task.Status = status;
                task.ErrorMessage = message;
            }
            Save();
        }

        public void InsertTaskLog(TaskLog taskLog)
        {
            try
            {
                _dbContext.TaskLogs.InsertOnSubmit(taskLog);
                Save();
            }
            catch (Exception exc)
            {
                _Log.Error("InsertTaskLog(): Error inserting task log", exc);
            }
        }

        public TaskSchedule GetTaskSchedule(int taskScheduleId)
        {
            return _dbContext.TaskSchedules.FirstOrDefault(ts => ts.Id == taskScheduleId);
        }

        /// <summary>
        /// The project's enabled task definitions that users may launch by hand, leaving out those
        /// that need an administrator.
        /// </summary>
        public List<TaskSchedule> GetAllManualTaskSchedules(int projectId)
        {
            return _dbContext.TaskSchedules.Where(ts => ts.ProjectId == projectId && ts.Enabled && ts.ManualLaunchable && !ts.IsTemplate && !ts.AdministratorRequired).ToList();
        }

        /// <summary>
        /// The project's enabled task definitions that an administrator may launch by hand.
        /// </summary>
        public List<TaskSchedule> GetAllAdministratorManualTaskSchedules(int projectId)
        {
            return _dbContext.TaskSchedules.Where(ts => ts.ProjectId == projectId && ts.Enabled && ts.ManualLaunchable && !ts.IsTemplate).ToList();
        }

        public void Save()
        {
            _dbContext.SubmitChanges();
        }

        public void Dispose()
        {
            _dbContext.Dispose();
        }
    }
}
