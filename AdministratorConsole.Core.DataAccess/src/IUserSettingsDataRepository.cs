using System.Data.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Settings are stored per user and setting name; insert and update are separate calls.
    /// </summary>
    public interface IUserSettingsDataRepository
    {
        UserSetting GetSetting(int userId, string settingName);
        bool InsertSetting(int userId, string settingName, string settingValue);
        /// <summary>
        /// Changes an existing setting; the result reports success.
        /// </summary>
        bool UpdateSetting(int userId, string settingName, string settingValue);

        /// <summary>
        /// Purges all settings of a user
        /// </summary>
        /// <param name="userId">User whose settings are deleted</param>
        bool DeleteAllByUserId(int userId);
    }
}
