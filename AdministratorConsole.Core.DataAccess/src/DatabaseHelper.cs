using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Raw SQL against the Admin database or a project database. Each call opens and closes its own
    /// connection; parameter names may be given with or without the leading "@".
    /// </summary>
    public static class DatabaseHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Executes a query (or, with isProcedure, a stored procedure) and returns its rows.</summary>
        public static DataTable ExecuteGetQuery(string connectionString, string sqlQuery, bool logErrors = true, IDictionary<string, object> parameters = null, bool isProcedure = false)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = CreateCommand(conn, sqlQuery, parameters, isProcedure ? CommandType.StoredProcedure : CommandType.Text))
            {
                try
                {
                    DataTable dt = new DataTable();
                    conn.Open();
                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        dt.Load(r);
                    }
                    return dt;
                }
                catch (Exception exc)
                {
                    if (logErrors) _Log.Error("ExecuteGetQuery(): Error executing " + sqlQuery, exc);
                    throw;
                }
            }
        }

        /// <summary>Executes a query and returns its first row, or null when it returns none.</summary>
        public static DataRow ExecuteSingleGetQuery(string connectionString, string sqlQuery, bool logErrors = true, IDictionary<string, object> parameters = null)
        {
            DataTable dt = ExecuteGetQuery(connectionString, sqlQuery, logErrors, parameters);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Executes an insert, update or delete and returns the rows affected. Unless
        /// forceCommandTypeText is set, a single word is run as a stored procedure.
        /// </summary>
        public static int ExecuteWriteQuery(string connectionString, string sqlQuery, IDictionary<string, object> parameters = null, bool forceCommandTypeText = true)
        {
            CommandType type = forceCommandTypeText || sqlQuery.Trim().Any(char.IsWhiteSpace) ? CommandType.Text : CommandType.StoredProcedure;
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = CreateCommand(conn, sqlQuery, parameters, type))
            {
                try
                {
                    conn.Open();
                    return cmd.ExecuteNonQuery();
                }
                catch (Exception exc)
                {
                    _Log.Error("ExecuteWriteQuery(): Error executing " + sqlQuery, exc);
                    throw;
                }
            }
        }

        /// <summary>Runs a stored procedure and returns its rows.</summary>
        public static DataTable ExecuteStoredProc(string connectionString, string procName, IEnumerable<SqlParameter> parameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = CreateCommand(conn, procName, null, CommandType.StoredProcedure))
            {
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters.ToArray());
                }
                try
                {
                    DataTable dt = new DataTable();
                    conn.Open();
                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        dt.Load(r);
                    }
                    return dt;
                }
                catch (Exception exc)
                {
                    _Log.Error("ExecuteStoredProc(): Error executing " + procName, exc);
                    throw;
                }
            }
        }

        /// <summary>Whether the database holds a table of this name.</summary>
        public static bool CheckTableExists(string connectionString, string tableName)
        {
            DataTable dt = ExecuteGetQuery(connectionString, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @TableName", true,
                new Dictionary<string, object> { { "@TableName", tableName } });
            return Convert.ToInt32(dt.Rows[0][0]) > 0;
        }

        /// <summary>Whether the database holds a table or a view of this name (INFORMATION_SCHEMA.TABLES lists both).</summary>
        public static bool CheckTableOrViewExists(string connectionString, string tableName)
        {
            return CheckTableExists(connectionString, tableName);
        }

        /// <summary>An empty table with the columns of the given one.</summary>
        public static DataTable CopyTableDefinition(DataTable dt)
        {
            return dt.Clone();
        }

        /// <summary>
        /// Groups the rows by the comma-separated columns and adds the aggregate ("Count" or "Sum")
        /// of aggregateColumn to each group under resultColumn.
        /// </summary>
        public static DataTable GroupDataTableBy(DataTable dt, string groupByColumns, string aggregateColumn, string resultColumn, string aggregate)
        {
            string[] columns = groupByColumns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).Where(c => dt.Columns.Contains(c)).ToArray();

            DataTable result = new DataTable(dt.TableName);
            foreach (string column in columns)
            {
                result.Columns.Add(column, dt.Columns[column].DataType);
            }
            bool sum = string.Equals(aggregate, "Sum", StringComparison.OrdinalIgnoreCase);
            result.Columns.Add(resultColumn, sum ? typeof(decimal) : typeof(int));

            foreach (var group in dt.AsEnumerable().GroupBy(row => string.Join("\u001F", columns.Select(c => Convert.ToString(row[c])))))
            {
                DataRow newRow = result.NewRow();
                foreach (string column in columns)
                {
                    newRow[column] = group.First()[column];
                }
                IEnumerable<object> values = dt.Columns.Contains(aggregateColumn) ? group.Select(row => row[aggregateColumn]).Where(v => v != DBNull.Value) : group.Select(row => (object)row);
                newRow[resultColumn] = sum ? (object)values.Sum(v => Convert.ToDecimal(v)) : values.Count();
                result.Rows.Add(newRow);
            }
            return result;
        }

        private static SqlCommand CreateCommand(SqlConnection conn, string sqlQuery, IDictionary<string, object> parameters, CommandType type)
        {
            SqlCommand cmd = new SqlCommand(sqlQuery, conn);
            cmd.CommandType = type;
            cmd.CommandTimeout = 500;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    string name = parameter.Key.StartsWith("@") ? parameter.Key : "@" + parameter.Key;
                    cmd.Parameters.AddWithValue(name, parameter.Value ?? DBNull.Value);
                }
            }
            return cmd;
        }
    }
}
