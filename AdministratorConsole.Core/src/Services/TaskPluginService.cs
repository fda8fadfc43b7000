/*
 * Reports, for each task type, the plug-in row with the highest version, comparing versions as
 * parsed numbers rather than as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The task types the task servers offer.</summary>
    public class TaskPluginService
    {
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public TaskPluginService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>One plug-in per task type: the one of the highest version any task server reported.</summary>
        public List<TaskPlugin> GetLastestTaskPlugins()
        {
            using (var repository = new TaskPluginDataRepository(_databaseConnectionString))
            {
                return repository.GetAllTaskTypes()
                    .GroupBy(p => p.TaskType)
                    .Select(g => g.OrderByDescending(p => Version.TryParse(p.Version, out var v) ? v : new Version(0, 0)).First())
                    .ToList();
            }
        }
    }
}
