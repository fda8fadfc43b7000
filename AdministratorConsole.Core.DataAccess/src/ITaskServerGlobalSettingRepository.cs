/*
 * Defines read and update access to task server global settings, which are grouped by category.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskServerGlobalSettingRepository
    {
        // Gets
        IList<TaskServerGlobalSetting> GetSettings();
        /// <summary>
        /// Narrows the list to one category; GetSetting needs both the category and the setting
        /// name.
        /// </summary>
        IList<TaskServerGlobalSetting> GetSettings(string categoryName);
        TaskServerGlobalSetting GetSetting(string categoryName, string settingName);

        // Updates
        bool UpdateSetting(string categoryName, string settingName, string settingValue, string state);
        /// <summary>
        /// This overload has no category or state and identifies the setting by its name only.
        /// </summary>
        bool UpdateSetting(string settingName, string settingValue);
    }
}
