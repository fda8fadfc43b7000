/*
 * Reads and writes the settings shared by all task servers through
 * TaskServerGlobalSettingRepository, one UpdateSetting call per setting keyed by group name and
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The settings every task server shares.</summary>
    public class TaskServerGlobalSettingService
    {
        private readonly string _databaseConnectionString;

        public TaskServerGlobalSettingService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<TaskServerGlobalSetting> GetTaskServerSettings()
        {
            return new TaskServerGlobalSettingRepository(_databaseConnectionString).GetSettings();
        }

        /// <summary>Stores each setting's value and state; false when any of them failed.</summary>
        public bool UpdateTaskServerSettings(IEnumerable<TaskServerGlobalSetting> settings)
        {
            var repository = new TaskServerGlobalSettingRepository(_databaseConnectionString);
            // Select is lazy, and All stops at the first false, so settings after a failed one are
            // not written; an empty input returns true.
            return settings.ToList().Select(s => repository.UpdateSetting(s.GroupName, s.Name, s.Value, s.State)).All(ok => ok);
        }
    }
}
