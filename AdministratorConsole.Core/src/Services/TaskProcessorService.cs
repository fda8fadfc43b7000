/*
 * Maintains task-server rows: removing duplicates, requesting upgrades, stamping update times,
 * pausing, purging and recording the last processed task. Each method opens its own
 * TaskProcessorDataRepository, changes entities fetched from it, and calls Save once with a label
 * naming the operation before disposing it. Both pause overloads go through SetPaused, which takes
 * a selector for the rows to change. SetPaused and PurgeTaskProcessor log exceptions and return
 * false, while the other methods let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The task servers (task processors) that check in with the central server.</summary>
    public class TaskProcessorService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public TaskProcessorService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>Leaves one task server of that server and name: the newest row; the repeats are removed.</summary>
        public void CleanTaskServers(string server, string name)
        {
            using (var repository = new TaskProcessorDataRepository(_databaseConnectionString))
            {
                // Ordering by Id descending and skipping one keeps the highest Id. For example,
                // Ids 4, 9 and 7 keep 9 and delete 7 and 4. ToList materializes the rows before
                // any delete, and with zero or one row nothing is deleted, though Save still runs.
                foreach (var repeat in repository.GetAllTaskProcessors(server, name).OrderByDescending(p => p.Id).Skip(1).ToList())
                {
                    _Log.Info("CleanTaskServers(): removing repeated task server " + server + "/" + name + " (" + repeat.Id + ")");
                    repository.Delete(repeat.Id);
                }
                repository.Save("CleanTaskServers");
            }
        }

        /// <summary>Marks the task server as asked to upgrade (UpdateStatus "Requested"); false when it is not found.</summary>
        public bool SetProcessorUpgradeStatusRequested(int processorId)
        {
            using (var repository = new TaskProcessorDataRepository(_databaseConnectionString))
            {
                return repository.SetUpdateStatus(processorId, "Requested");
            }
        }

        /// <summary>Stamps the task servers ("server\name") whose upgrade was just requested with the time of the request.</summary>
        public void UpdateTaskProcessors(IEnumerable<string> serverProcessorNames)
        {
            using (var repository = new TaskProcessorDataRepository(_databaseConnectionString))
            {
                // Names must match ServerProcessorName exactly. The given sequence is enumerated
                // once per processor row, and the stamp is local time from DateTime.Now.
                foreach (var processor in repository.GetAllTaskProcessors().Where(p => serverProcessorNames.Contains(p.ServerProcessorName)))
                {
                    processor.DateLastUpdated = DateTime.Now;
                }
                repository.Save("UpdateTaskProcessors");
            }
        }

        /// <summary>
        /// Single-name form of UpdateTaskProcessors.
        /// </summary>
        public void UpdateTaskProcessor(string serverProcessorName)
        {
            UpdateTaskProcessors(new[] { serverProcessorName });
        }

        /// <summary>Pauses or resumes one task server; false when it is not found or could not be saved.</summary>
        public bool UpdateTaskProcessorPaused(int processorId, bool paused)
        {
            // An id with no row yields an empty list, so SetPaused changes nothing and returns
            // false.
            return SetPaused(r => r.GetAllTaskProcessors().Where(p => p.Id == processorId).ToList(), paused);
        }

        /// <summary>Pauses or resumes every task server.</summary>
        public bool UpdateTaskProcessorPaused(bool paused)
        {
            return SetPaused(r => r.GetAllTaskProcessors().ToList(), paused);
        }

        /// <summary>
        /// Runs the selector on the same repository it then saves, so the entities whose IsPaused
        /// is set are the ones Save writes; true only when at least one row was selected and no
        /// exception occurred.
        /// </summary>
        private bool SetPaused(Func<TaskProcessorDataRepository, List<TaskProcessor>> select, bool paused)
        {
            try
            {
                using (var repository = new TaskProcessorDataRepository(_databaseConnectionString))
                {
                    var processors = select(repository);
                    processors.ForEach(p => p.IsPaused = paused);
                    repository.Save("UpdateTaskProcessorPaused");
                    // Count is checked after Save, so a successful save with no rows selected
                    // still returns false.
                    return processors.Count > 0;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("UpdateTaskProcessorPaused(" + paused + "): unable to update the task servers", ex);
                return false;
            }
        }

        /// <summary>Removes a task server so it is no longer registered to process tasks.</summary>
        public bool PurgeTaskProcessor(TaskProcessor taskProcessor)
        {
            try
            {
                using (var repository = new TaskProcessorDataRepository(_databaseConnectionString))
                {
                    repository.Delete(taskProcessor.Id);
                    repository.Save("PurgeTaskProcessor");
                    // Success is judged by reading the row back after Save: true only when it can
                    // no longer be found.
                    return repository.GetTaskProcessor(taskProcessor.Id) == null;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("PurgeTaskProcessor(" + taskProcessor.Id + "): unable to remove the task server", ex);
                return false;
            }
        }

        public void SetLastTaskProcessed(string processorName, DateTime lastTaskProcessed)
        {
            using (var repository = new TaskProcessorDataRepository(_databaseConnectionString))
            {
                // Looked up by name; an unknown name is ignored without saving or throwing.
                var processor = repository.GetTaskProcessor(processorName);
                if (processor != null)
                {
                    processor.LastTaskProcessed = lastTaskProcessed;
                    repository.Save("SetLastTaskProcessed");
                }
            }
        }
    }
}
