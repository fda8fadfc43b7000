using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.ProjectType.RevitServer.DataAccess
{
    public static class RevitDataAccessUtils
    {
        private const string SYSTEM_SETTING_DATA_ACCESS_TIMEOUT = "revit server data access timeout";
        private const int DEFAULT_DATA_ACCESS_TIMEOUT = 3;

        /// <summary>
        /// The system setting "revit server data access timeout"; a missing, empty or unparsable
        /// value gives the default of 3.
        /// </summary>
        public static int GetRevitServerDataAccessTimeout(string connectionString)
        {
            SystemSetting timeoutSetting = SystemSettingsHelper.Get(connectionString, SYSTEM_SETTING_DATA_ACCESS_TIMEOUT, true);
            if (!int.TryParse(timeoutSetting?.Value, out int timeout))
            {
                timeout = DEFAULT_DATA_ACCESS_TIMEOUT;
            }
            return timeout;
        }
    }
}
