/*
 * Static helpers that filter projects by tag and read database rows by UniqueId through
 * DatabaseHelper.ExecuteGetQuery. GetElementName turns a type string into a table name and checks
 * it against a word-character pattern before putting it into the SQL. It then joins the matching
 * rows' name column with commas. GetSelectedRooms builds a parameterised OR filter over room ids
 * and copies every column of each row into a RoomData as strings.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace AdministratorConsole.Core.Services
{
    public class ProjectHelper
    {
        public static IList<Project> GetTaggedProjects(string tag, IList<Project> projects)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                List<Project> taggedProjects = new List<Project>();
                foreach (var pro in projects)
                {
                    // Both sides are trimmed and lower-cased, so the tag " Urgent " matches a
                    // stored "urgent"; any count above zero adds the project once.
                    int tagCount = pro.ProjectTags.Select(pt => pt.Tag).Where(t => t.Value.Trim().ToLower() == tag.Trim().ToLower()).Count();
                    if (tagCount > 0)
                    {
                        taggedProjects.Add(pro);
                    }
                }
                return taggedProjects;
            }
            // A null or empty tag returns the given list itself, unfiltered.
            return projects;
        }

        public static string GetElementName(string connectionString, string type, string id)
        {
            // Only "room", in any case or padding, is mapped to Rooms; other types are used as
            // given.
            if (type.Trim().ToLower() == "room")
            {
                type = "Rooms";
            }
            // Table names cannot be SQL parameters, so the name must hold only word characters and
            // dots before it is concatenated; otherwise the result is an empty string.
            if (!IsSafeTableName(type))
            {
                return string.Empty;
            }
            DataTable dt = DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM " + type + " WHERE UniqueId=@uniqueId;", true, new Dictionary<string, object>() { { "@uniqueId", id } }, false);
            // When no row is found and the type does not end in "types", the lookup is retried on
            // the table DatasheetHelper gives for the type, under the same pattern check.
            if (dt.Rows.Count == 0 && !type.Trim().ToLower().EndsWith("types"))
            {
                string relatedTable = DatasheetHelper.GetRelatedTableName(type);
                if (IsSafeTableName(relatedTable))
                {
                    dt = DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM " + relatedTable + " WHERE UniqueId=@uniqueId;", true, new Dictionary<string, object>() { { "@uniqueId", id } }, false);
                }
            }
            if (dt.Rows.Count > 0)
            {
                // Getting name/Name column
                string colName = "";
                // The first of these columns found supplies the value; if none exist, an empty
                // string is returned.
                if (dt.Columns.Contains("name"))
                {
                    colName = "name";
                }
                else if (dt.Columns.Contains("Name"))
                {
                    colName = "Name";
                }
                else if (dt.Columns.Contains("TypeName"))
                {
                    colName = "TypeName";
                }
                else if (dt.Columns.Contains("typeName"))
                {
                    colName = "typeName";
                }
                if (!string.IsNullOrEmpty(colName))
                {
                    // Making comma separated string for all values of DataTable
                    List<string> retVal = new List<string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        retVal.Add(dr[colName].ToString());
                    }
                    // Two matching rows named Kitchen and Hall give "Kitchen,Hall".
                    return string.Join(",", retVal);
                }
            }
            return string.Empty;
        }

        public static List<RoomData> GetSelectedRooms(string connectionString,List<string> roomIds)  // Function to get  data of selected Rooms
        {
            string query = "SELECT * FROM Rooms";  // Query to get all rooms
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // With no ids, the query has no WHERE clause and returns all rooms.
            if (roomIds.Count > 0)
            {
                query += " WHERE ";
                for (int i = 0; i < roomIds.Count; i++)
                {
                    // Each id gets its own parameter, so ids a and b give "UniqueId = @id0 OR
                    // UniqueId = @id1".
                    query += "UniqueId = @id" + i;
                    parameters.Add("@id" + i, roomIds[i]);
                    if (i < roomIds.Count - 1)
                    {
                        query += " OR ";
                    }
                }
            }
            DataTable dt = DatabaseHelper.ExecuteGetQuery(connectionString, query, true, parameters, false);
            List<RoomData> rooms = new List<RoomData>();
            foreach (DataRow row in dt.Rows)
            {
                RoomData rdata = new RoomData();
                foreach (DataColumn col in dt.Columns)
                {
                    // Values are keyed by column name in their string form; DBNull becomes an
                    // empty string.
                    rdata[col.ColumnName] = row[col.ColumnName].ToString();
                }
                rooms.Add(rdata);
            }
            return rooms;
        }

        private static bool IsSafeTableName(string tableName)
        {
            // Matches one or more word characters or dots; spaces and other punctuation fail.
            return !string.IsNullOrEmpty(tableName) && Regex.IsMatch(tableName, @"^[\w.]+$");
        }
    }
}
