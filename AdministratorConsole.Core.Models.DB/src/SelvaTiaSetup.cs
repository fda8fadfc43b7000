using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// Makes the SelvaTia database: the tables of RevitDataContext's mapping, then the script
    /// SelvaTia.sql (embedded) for what no mapping covers.
    /// </summary>
    public static class SelvaTiaSetup
    {
        /// <summary>Creates the database unless it exists; true when it was created.</summary>
        public static bool CreateDatabase(string connectionString)
        {
            // No retry of the failed log-in to a database that doesn't exist yet (SqlClient waits 10 s).
            using (var context = new RevitDataContext(new SqlConnectionStringBuilder(connectionString) { ConnectRetryCount = 0 }.ConnectionString))
            {
                TablesOf(context);
                if (context.DatabaseExists())
                    return false;
                context.CreateDatabase();
            }
            string script;
            using (var reader = new StreamReader(typeof(SelvaTiaSetup).Assembly.GetManifestResourceStream("SelvaTia.sql")))
                script = reader.ReadToEnd();
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (var batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0))
                    using (var command = new SqlCommand(batch, connection))
                        command.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>
        /// Every table of the context; reading each table property enters its table in the model
        /// that CreateDatabase builds.
        /// </summary>
        public static List<ITable> TablesOf(RevitDataContext context)
        {
            return typeof(IRevitDataContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ITable<>))
                .Select(p => (ITable)p.GetValue(context)).ToList();
        }
    }
}
