/*
 * Asks SQL Server for a database's id by name and sorts the answer into three outcomes, so callers
 * can tell a missing database from one whose state could not be learned.
 */
using System;
using System.Data.SqlClient;

namespace Telsavia.Tasks.Helpers
{
    class DatabaseHelper
    {
        public enum DatabaseExistsResult
        {
            Exists,
            DoesNotExist,
            Error
        }
        public static DatabaseExistsResult DatabaseExists(string connectionString, string dbName)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    var cmd = new SqlCommand("SELECT DB_ID(@dbName)", conn);
                    cmd.Parameters.AddWithValue("@dbName", dbName);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // DB_ID yields NULL for an unknown name, which gives DoesNotExist, and a
                        // positive id gives Exists. No row or a non-positive id falls through to
                        // Error, as does any exception, such as a failed Open.
                        if (reader.Read())
                        {
                            var id = reader.GetSqlInt32(0);
                            if (id.IsNull)
                                return DatabaseExistsResult.DoesNotExist;
                            else if (id.Value > 0)
                                return DatabaseExistsResult.Exists;
                        }
                    }
                    return DatabaseExistsResult.Error;
                }
            }
            catch (Exception)
            {
                return DatabaseExistsResult.Error;
            }
        }
    }
}
