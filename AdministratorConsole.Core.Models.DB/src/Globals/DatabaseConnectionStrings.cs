using System;
using System.Data.SqlClient;

namespace AdministratorConsole.Core.Globals
{
    /// <summary>
    /// Connection strings of the running application, set once at start-up from its
    /// configuration and read by every service and repository. ProjectConnectionString is a
    /// template whose "[DatabaseName]" token callers replace with a project's database.
    /// </summary>
    public static class DatabaseConnectionStrings
    {
        public static string DatabaseConnectionString { get; set; }

        public static string ProjectConnectionString { get; set; }

        public static string MasterConnectionString { get; set; }

        public static string DalrafenIndexingConnectionString { get; set; }

        public static bool IsAzureDatabase { get; set; }

        /// <summary>
        /// The server that holds the project databases: the Data Source of ProjectConnectionString.
        /// </summary>
        public static string ProjectDatabaseServer
        {
            get
            {
                if (String.IsNullOrEmpty(ProjectConnectionString))
                {
                    return null;
                }
                return new SqlConnectionStringBuilder(ProjectConnectionString).DataSource;
            }
        }
    }
}
