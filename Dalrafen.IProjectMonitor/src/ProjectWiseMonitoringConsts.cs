/*
 * Holds the setting keys and crawl interval for ProjectWise monitoring, and builds the combined
 * data-source name used to identify one.
 */
namespace Dalrafen.IProjectMonitor
{
    public static class ProjectWiseMonitoringConsts
    {
        public const string Server = "Server";
        public const string Database = "Database";
        public const string UserName = "Username";
        public const string Password = "Password";
        public const double CrawlInterval = 15;

        /// <summary>
        /// The server and data source are joined with a colon. For example, "srv" and "ds" give
        /// "srv:ds".
        /// </summary>
        public static string FormatDSName(string server, string ds)
        {
            return server + ":" + ds;
        }
    }
}
