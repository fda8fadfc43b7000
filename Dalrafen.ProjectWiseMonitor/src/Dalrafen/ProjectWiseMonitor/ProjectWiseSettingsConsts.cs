using ProjectWiseBridge;

namespace Dalrafen.ProjectWiseMonitor
{
    internal static class ProjectWiseSettingsConsts
    {
        public const string OverridePath = "Override ProjectWise Local Path";
        public const string CheckOutForExistingFiles = "CheckOutForExistingFiles";
        public const string ReloginIntervalInMinutes = "ReloginIntervalInMinutes";
        public const string UseIMSLogin = "UseIMSLogin";
        /// <summary>
        /// Joins server and data source with a colon. For example, "srv" and "ds" give "srv:ds".
        /// </summary>
        public static string FormatDSName(string server, string ds) { return server + ":" + ds; }

        /// <summary>
        /// Settings key used when no other login key is given.
        /// </summary>
        public const string DEFAULT_KEY = "DEFAULT_DALRAFEN_PROJECTWISELOGIN";

        public const string Server = "Server";
        public const string Database = "Database";// "pw://<Project Wise Server>:< DataSourceName >/Documents/<File Path>
        public const string UserName = "Username";
        public const string Password = "Password";
        // "End-User Login" login ID, use "View" menu "Server Window" "Context menu"+"Login As ... -> Enduser"
        public const double ReloginInterval = 5;
    }
}
