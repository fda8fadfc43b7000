/*
 * Reads, creates and deletes task-processor records through a LINQ to SQL data context, matching
 * server and processor names case-insensitively after trimming. A processor is also identified by
 * the combined key "server\name", which is the form stored in each task's Processor column. The
 * three count methods feed GetTaskProcessor(int), which fills in per-status task totals and
 * returns -1 on failure. Most read methods catch exceptions, log them and return an empty list,
 * -1, false or nothing instead of throwing. Writes are staged on the shared context and then
 * submitted through Save, which logs submit errors rather than rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class TaskProcessorDataRepository : ITaskProcessorDataRepository, IDisposable
    {
        /// <summary>
        /// Single context shared by every method; inserts and deletes staged on it stay pending
        /// until Save calls SubmitChanges.
        /// </summary>
        private IRevitDataContext _dbContext = null;
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Creates its own context from the connection string.
        /// </summary>
        public TaskProcessorDataRepository(String connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Takes an existing context; Dispose will still dispose it.
        /// </summary>
        public TaskProcessorDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public TaskProcessor GetTaskProcessor(int id)
        {
            // SingleOrDefault throws if several rows share the id, and this lookup is not wrapped
            // in a try block.
            TaskProcessor processor = _dbContext.TaskProcessors.SingleOrDefault(tp => tp.Id == id);
            if (processor == null)
            {
                return null;
            }
            // A count of -1 means the query failed, so the value shows as "Unknown"; a real count
            // such as 4 is stored as the string "4".
            int count = GetAllInProgressTasksCount(processor.Name, processor.Server);
            if (count != -1)
            {
                processor.NoInProgress = count.ToString();
            }
            else
            {
                processor.NoInProgress = "Unknown";
            }
            count = GetAllErroredTasksCount(processor.Name, processor.Server);
            if (count != -1)
            {
                processor.NoErrored = count.ToString();
            }
            else
            {
                processor.NoErrored = "Unknown";
            }
            count = GetAllCompletedTasksCount(processor.Name, processor.Server);
            if (count != -1)
            {
                processor.NoCompleted = count.ToString();
            }
            else
            {
                processor.NoCompleted = "Unknown";
            }
            return processor;
        }

        public TaskProcessor GetTaskProcessor(string server, string name)
        {
            // Both sides are trimmed and lowercased, so " SRV1 " and "srv1" match; with
            // duplicates, the first matching row is returned.
            return _dbContext.TaskProcessors.FirstOrDefault(tp => tp.Server.Trim().ToLower() == server.Trim().ToLower() && tp.Name.Trim().ToLower() == name.Trim().ToLower());
        }

        public TaskProcessor GetTaskProcessor(string processorName)
        {
            // The argument must be in "server\name" form. Stored server and name are trimmed
            // separately, but the argument only at its ends, so "SRV1\Proc" matches Server "srv1 "
            // and Name "proc".
            return _dbContext.TaskProcessors.FirstOrDefault(tp => tp.Server.Trim().ToLower()+"\\"+tp.Name.Trim().ToLower() == processorName.Trim().ToLower());
        }

        public IList<TaskProcessor> GetAllTaskProcessors()
        {
            try
            {
                // Newest first by DateLastUpdated.
                return _dbContext.TaskProcessors.OrderByDescending(processor => processor.DateLastUpdated).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskProcessors(): An exception occured retrieving all task processors.", ex);
                return new List<TaskProcessor>();
            }
        }

        public IList<TaskProcessor> GetTaskProcessorsForUser(int userId)
        {
            try
            {
                // Inner joins keep only processors whose office exists and is linked to the user;
                // each matching OfficeRevitUsers row yields one result, and no Distinct is
                // applied.
                var processors = (from task in _dbContext.TaskProcessors
                                 join office in _dbContext.Offices on task.OfficeId equals office.Id
                                 select new { task, office.Id })
                            .Join(_dbContext.OfficeRevitUsers,
                            task => task.task.OfficeId, userOffices => userOffices.OfficeId,
                            (task, userOffices) => new { task, userOffices })
                            .Where(joined => joined.userOffices.RevitUserId == userId).Select(joined => joined.task.task);

                return processors.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetTaskProcessorsForUser(): An exception occured retrieving all task processors.", ex);
                return new List<TaskProcessor>();
            }
        }

        public IList<TaskProcessor> GetAllTaskProcessors(IList<string> servers)
        {
            try
            {
                // Requested names are lowercased but not trimmed while stored names are trimmed,
                // so callers must pass names without surrounding spaces.
                List<string> cleanedServers = servers.Select(s => s.ToLower()).ToList();
                return _dbContext.TaskProcessors.Where(tp => cleanedServers.Contains(tp.Server.Trim().ToLower())).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskProcessors(" + string.Join(",", servers) + "): An exception occured retrieving all task processors.", ex);
                return new List<TaskProcessor>();
            }
        }

        public IList<TaskProcessor> GetAllTaskProcessors(string server, string name)
        {
            try
            {
                return _dbContext.TaskProcessors.Where(tp => tp.Server.Trim().ToLower() == server.Trim().ToLower() && tp.Name.Trim().ToLower() == name.Trim().ToLower()).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskProcessors(" + server + ", " + name + "): An exception occured retrieving task processors.", ex);
                return new List<TaskProcessor>();
            }
        }

        public IList<TaskProcessor> GetAllTaskProcessors(string server)
        {
            try
            {
                return _dbContext.TaskProcessors.Where(tp => tp.Server.Trim().ToLower() == server.Trim().ToLower()).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskProcessors(" + server + "): An exception occured retrieving task processors.", ex);
                return new List<TaskProcessor>();
            }
        }

        public int GetAllInProgressTasksCount(string name, string server)
        {
            try
            {
                // Tasks point to their processor by the "server\name" string, and the status is
                // compared with the enum member's name in lower case, e.g. TaskStatus.InProcess
                // becomes "inprocess".
                return _dbContext.Tasks.Where(task => (task.Processor.Trim().ToLower()) == (server.Trim().ToLower() + "\\" + name.Trim().ToLower()) && task.Status.Trim().ToLower() == TaskStatus.InProcess.ToString().Trim().ToLower()).Count();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllInProgressTasks(" + name + "): An exception occured retrieving tasks.", ex);
                return -1;
            }
        }

        public int GetAllErroredTasksCount(string name, string server)
        {
            try
            {
                // Same match as the in-progress count, using the Error status name.
                return _dbContext.Tasks.Where(task => (task.Processor.Trim().ToLower()) == (server.Trim().ToLower() + "\\" + name.Trim().ToLower()) && task.Status.Trim().ToLower() == TaskStatus.Error.ToString().Trim().ToLower()).Count();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllInProgressTasks(" + name + "): An exception occured retrieving tasks.", ex);
                return -1;
            }
        }

        public int GetAllCompletedTasksCount(string name, string server)
        {
            try
            {
                // Same match as the in-progress count, using the Completed status name.
                return _dbContext.Tasks.Where(task => (task.Processor.Trim().ToLower()) == (server.Trim().ToLower() + "\\" + name.Trim().ToLower()) && task.Status.Trim().ToLower() == TaskStatus.Completed.ToString().Trim().ToLower()).Count();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllInProgressTasks(" + name + "): An exception occured retrieving tasks.", ex);
                return -1;
            }
        }

        /// <summary>
        /// Submits at once; because Save logs and swallows submit errors, the caller gets no
        /// exception if the insert fails.
        /// </summary>
        public void Insert(TaskProcessor processor)
        {
            _dbContext.TaskProcessors.InsertOnSubmit(processor);
            Save();
        }

        public bool SetUpdateStatus(int processorId, string upgradeStatus)
        {
            TaskProcessor processor;
            try
            {
                // A lookup failure, including several rows with this id, is logged and reported as
                // false.
                processor = _dbContext.TaskProcessors.SingleOrDefault(tp => tp.Id == processorId);
            }
            catch (Exception ex)
            {
                _Log.Error("SetUpgradeStatus: An exception occured retrieving processor " + processorId.ToString(), ex);
                return false;
            }

            if (processor != null)
            {
                // Only changes the tracked entity; nothing reaches the database until the Save
                // below submits it.
                processor.UpdateStatus = upgradeStatus;

                try
                {
                    Save("SetUpgradeStatus");
                    return true;
                }
                catch (Exception ex)
                {
                    _Log.Error("SetUpgradeStatus: An exception occured updating processors", ex);
                    return false;
                }

            }
            else
            {
                _Log.Error("SetUpgradeStatus: unable to locate task processor: " + processorId.ToString());
                return false;
            }
        }

        public void Delete(string server, string name)
        {
            IList<TaskProcessor> processors;
            try
            {
                // Every processor matching the trimmed, case-insensitive pair is removed, not just
                // the first.
                processors = _dbContext.TaskProcessors.Where(tp => tp.Server.Trim().ToLower() == server.Trim().ToLower() && tp.Name.Trim().ToLower() == name.Trim().ToLower()).ToList<TaskProcessor>();
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(" + server + ", " + name + "): An exception occured retrieving the processor", ex);
                return;
            }

            foreach (TaskProcessor processor in processors)
            {
                // Each processor is deleted and submitted on its own, so if one fails, the earlier
                // ones stay deleted.
                DeleteTaskProcessor(processor);
            }
        }

        public void Delete(int taskProcessorId)
        {
            TaskProcessor processor;
            try
            {
                // Unlike GetTaskProcessor(int), several matches here are caught, logged and end
                // the call without deleting anything.
                processor = _dbContext.TaskProcessors.SingleOrDefault(tp => tp.Id == taskProcessorId);
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(" + taskProcessorId.ToString() + "): An exception occured retrieving the processor", ex);
                return;
            }

            if (processor != null)
            {
                DeleteTaskProcessor(processor);
            }            
        }

        /// <summary>
        /// The argument is only added to the log text to show which operation failed.
        /// </summary>
        public void Save(String optionalMethodInfo = "")
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _Log.Error("Save():" + optionalMethodInfo + " An exception occured updating the database", ex);
            }
        }

        public void Dispose()
        {
            // Disposes the context whether this repository created it or received it, so the
            // repository must not be used afterwards.
            _dbContext.Dispose();
        }

        /// <summary>
        /// Removes the processor's plugin rows, then its preferred-processor rows, then the
        /// processor itself, submitting after each step. The linked rows are therefore submitted
        /// for deletion before the processor row they belong to.
        /// </summary>
        private void DeleteTaskProcessor(TaskProcessor taskProcessor)
        {
            foreach (TaskPlugin plugin in taskProcessor.TaskPlugins)
            {
                _dbContext.TaskPlugins.DeleteOnSubmit(plugin);
            }
            Save();

            foreach (PreferredTaskProcessor proc in taskProcessor.PreferredTaskProcessors)
            {
                _dbContext.PreferredTaskProcessors.DeleteOnSubmit(proc);
            }
            Save();

            _dbContext.TaskProcessors.DeleteOnSubmit(taskProcessor);
            Save();
        }
    }
}
