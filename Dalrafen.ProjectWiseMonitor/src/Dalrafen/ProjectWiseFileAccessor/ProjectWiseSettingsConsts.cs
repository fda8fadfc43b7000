/*
 * Holds the setting-key names that are looked up in the plugin settings dictionary, a default
 * login key, and a formatter for the combined server and datasource string.
 */
namespace Dalrafen.ProjectWiseFileAccessor
{
    internal static class ProjectWiseSettingsConsts
    {
        #region Plugin Config Control Key Definitions
        /// <summary>
        /// ProjectWisePluginSettings.Get upper-cases both sides before comparing, so dictionary
        /// keys match these in any case.
        /// </summary>
        public const string Server = "Server";
        public const string Database = "Database";

        public const string UserName = "Username";
        public const string Password = "Password";
        public const string OverridePath = "Override ProjectWise Local Path";
        public const string CheckOutForExistingFiles = "CheckOutForExistingFiles";
        public const string ReloginIntervalInMinutes = "ReloginIntervalInMinutes";
        public const string UseIMSLogin = "UseIMSLogin";
        #endregion

        public const string DEFAULT_KEY = "DEFAULT_DALRAFEN_PROJECTWISELOGIN";


        /// <summary>
        /// Builds the "server:ds" form that GetServerAndDSFromCombined splits on the colon; for
        /// example, ("pw01", "Docs") gives "pw01:Docs".
        /// </summary>
        public static string FormatDSName(string server, string ds)
        {
            return $"{server}:{ds}";
        }
    }
}
