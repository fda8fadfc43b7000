using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace DalrafenDataEditor
{
    /// <summary>
    /// Each call opens and closes its own connection.
    /// </summary>
    public static class DatabaseHelper
    {
        /// <summary>Get an open connection and execute a query, returning data in the form of a data table.</summary>
        /// <returns>A data table.</returns>
        public static DataTable ExecuteGetQuery(string connectionString, string sqlQuery, bool logErrors, IDictionary<string, object> parameters = null)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))  //disposed->closed
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                // The timeout is 500 seconds.
                cmd.CommandTimeout = 500;
                cmd.CommandText = sqlQuery;

                if (parameters != null)
                {
                    foreach (var key in parameters.Keys)
                    {
                        cmd.Parameters.Add(GenerateSQLParameter(key, parameters[key]));
                    }
                }

                DataTable dt = new DataTable();

                try
                {
                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }
                     //retrieve data
                    SqlDataReader r = cmd.ExecuteReader();
                    dt.Load(r); 

                }
                catch (Exception)
                {
                    throw; //pass upstream
                }
                finally
                {
                    if (cmd.Connection.State == ConnectionState.Open)
                    {
                        cmd.Connection.Close();
                    }
                    cmd = null;
                }
                return dt;
            }//disposed->conn closed
        } 


        /// <summary>Executes a query that returns the number of rows affected.</summary>
        /// <param name="connectionString">The string used to connect to the database.</param>
        /// <param name="sqlQuery">The update or insert query.</param>
        /// <param name="logErrors">Determines whether or not to log errors that occur.</param>
        public static int ExecuteUpdateQuery(string connectionString, string sqlQuery, bool logErrors, IDictionary<string, object> parameters = null)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))  //disposed->closed
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandTimeout = 500;
                cmd.CommandText = sqlQuery;

                if (parameters != null)
                {
                    foreach (var key in parameters.Keys)
                    {
                        cmd.Parameters.Add(GenerateSQLParameter(key, parameters[key]));
                    }
                }

                try
                {
                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }

                    // Returns the rows affected by the statement.
                    return cmd.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    throw; //pass upstream
                }
                finally
                {
                    if (cmd.Connection.State == ConnectionState.Open)
                    {
                        cmd.Connection.Close();
                    }
                    cmd = null;
                }
            }//disposed->conn closed
        }

        /// <summary>
        /// Determines whether a column exists within a table by querying Information_Schema.
        /// </summary>
        /// <param name="connectionString">Open connection to the database</param>
        /// <param name="tableName">Determines which table is being checked for existing columns</param>
        /// <param name="colName">Determines which column name is being searched for in the table</param>
        /// <returns>bool value representing the existence of the column</returns>
        public static bool ColumnExists(string connectionString, string tableName, string colName)
        {
            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (var command = conn.CreateCommand())
                {
                    string query = "select case when exists((select * from information_schema.columns " +
                                   "where table_name = @tableName and column_name=@colName)) " +
                                   "then 1 else 0 end";
                    command.CommandText = query;
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(GenerateSQLParameter("@tableName", tableName));
                    command.Parameters.Add(GenerateSQLParameter("@colName", colName));

                    // The CASE yields an int, 1 when the column exists and 0 otherwise.
                    return ((int)command.ExecuteScalar() == 1);
                }
            }
        }

        /// <summary>Gets an array of strings generated from a SQL query.</summary>
        /// <param name="sqlQuery">The query to execute.</param>
        /// <returns>An array of strings where each line is a concatenation of the column values separated by spaces.</returns>
        public static IList<string> ExecuteGetQueryAndReturnStrings(string connectionString, string sqlQuery, bool logErrors)
        {            
            var dt = DatabaseHelper.ExecuteGetQuery(connectionString, sqlQuery, logErrors, null);
            var ret = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (i > 0) sb.Append(" ");
                    // Columns are joined with single spaces, and DBNull becomes empty. For
                    // example, Door and 3 give "Door 3".
                    sb.Append(row[dt.Columns[i]].ToString());
                }
                ret.Add(sb.ToString());
            }
            return ret;
        }

        /// <summary>Given a specific connection information, determines the table and view names in that database.</summary>
        /// <param name="connectstring">The connection string corresponding to the database to examine.</param>
        /// <returns>A list of strings representing the names of tables and views in the database.</returns>
        public static IList<string> GetTableNamesInDatabase(string connectstring, bool includeViews)
        {
            var query = "select TABLE_NAME from information_schema.tables";
            if (includeViews == true)
            {
                // UNION removes duplicate names.
                query += " UNION Select Table_Name FROM information_schema.views";
            }           

            return ExecuteGetQueryAndReturnStrings(connectstring, query, false);
        }

        /// <summary>Gets a SQL parameter suitable for use with in a statement.</summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>A Sql Server parameter.</returns>
        public static SqlParameter GenerateSQLParameter(string name, object value)
        {
            SqlParameter p = new SqlParameter();
            p.ParameterName = name;

            if (value != null)
            {
                p.Value = value;
                // Only exact types are mapped. Others, such as long or decimal, are sent as
                // String.
                if (value.GetType() == typeof(int)) p.DbType = DbType.Int32;
                else if (value.GetType() == typeof(Single)) p.DbType = DbType.Single;
                else if (value.GetType() == typeof(DateTime)) p.DbType = DbType.DateTime;
                else if (value.GetType() == typeof(bool)) p.DbType = DbType.Boolean;
                else if (value.GetType() == typeof(double)) p.DbType = DbType.Double;
                else
                    p.DbType = DbType.String;

            }
            else
            {
                // A null value is sent as DBNull.
                p.Value = DBNull.Value;
                p.DbType = DbType.String;
            }

            return p;
        }

        /// <summary>Defines an update command using a "Softkey" field, which is one field where rows are stored uniquely.
        /// This is useful for a case where a primary key is not used on the database.</summary>
        /// <param name="tableName">The table name in the database</param>
        /// <param name="dt">The current data in the data table</param>
        /// <param name="softkey">The column of the data table to assume is unique by row</param>
        /// <returns>A sql command that represents the generic update functionality.</returns>
        public static SqlCommand GetUpdateCommandSoftPrimary(string tableName, DataTable dt, string softkey)
        {
            var updatestr = new StringBuilder();
            updatestr.Append("UPDATE [" + tableName + "] SET ");
            var cmd = new SqlCommand();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                var col = dt.Columns[i];
                // The soft key is compared ignoring case. It is kept out of SET and used only in
                // WHERE.
                if (col.ColumnName.ToLower() != softkey.ToLower()) //exclude key
                {
                    if (cmd.Parameters.Count > 0) updatestr.Append(", ");
                    // Names use the column index. For example, with columns UniqueId,
                    // FamilyTypeHash and Notes, the SET clause is [UniqueId]=@p0, [Notes]=@p2.
                    var paramName = "@p" + i.ToString();
                    updatestr.Append("[" + col.ColumnName + "]=" + paramName);
                    // SourceColumn makes the adapter fill each parameter from the row being saved.
                    var sqlParam = new SqlParameter(paramName, getDBType(col.DataType), col.MaxLength, col.ColumnName);
                    cmd.Parameters.Add(sqlParam);
                }
            }

            var key = dt.Columns[softkey];
            updatestr.Append(" WHERE [" + softkey + "]=@key");
            // The key parameter takes the row's original value, so a locally edited hash
            // still matches the stored row.
            cmd.Parameters.Add(new SqlParameter("@key", getDBType(key.DataType), key.MaxLength, key.ColumnName) { SourceVersion = DataRowVersion.Original });
            cmd.CommandText = updatestr.ToString();

            return cmd;

        }
        #region Type Conversions

        /// <summary>Converts various Type Objects to enumeration values of Sql Server Parameters.</summary>
        /// <param name="theType">The type of the variable for which to determine the SqlDbType.</param>
        /// <returns>The SqlDbType which corresponds to the type and the DbType determined from the type converter.</returns>
        /// <remarks>Used for converting types to enumerations defined in the database.  This could likely be expanded, but the 
        /// majority of the types are covered.</remarks>
        private static SqlDbType getDBType(Type theType)
        {
            SqlParameter parameter;
            TypeConverter tc;
            parameter = new SqlParameter();
            tc = TypeDescriptor.GetConverter(parameter.DbType);
            // The type name is parsed as a DbType member, so Int32 gives Int and Guid gives
            // UniqueIdentifier. Names with no member, such as Byte[], fail and keep the default
            // NVarChar.
            if (tc.CanConvertFrom(theType))
            {
                parameter.DbType = (DbType)tc.ConvertFrom(theType.Name);
            }
            else
            {
                try
                {
                    parameter.DbType = (DbType)tc.ConvertFrom(theType.Name);
                }
                catch (Exception)
                {
                    //Do Nothing will return parameter which is nvarchar
                }
            }
            return parameter.SqlDbType;
        }

        #endregion
    }
}
