using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using System.Web;
using TaskActionAPI;

namespace AdministratorConsole.Core.Helpers
{
    public class DatasheetHelper
    {
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// static arrays of spatial tables and the mapped typed tables and spatial objects.
        /// </summary>
        public static string[] AllSpatial = new string[] { "Room", "Area", "Space" };
        public static string[] AllSpatialTypes = new string[] { "", "AreaSchemes", "" };

        public static string[] AllCategories = new string[] {
            "AirTerminals",
            "Casework",
            "Columns",
            "CommunicationDevices",
            "DataDevices",
            "Doors",
            "DuctAccessories",
            "DuctFittings",
            "Ducts",
            "ElectricalEquipment",
            "ElectricalFixtures",
            "FireAlarmDevices",
            "FurnitureSystems",
            "Furniture",
            "GenericModels",
            "LightingFixtures",
            "MechanicalEquipment",
            "NurseCallDevices",
            "Parking",
            "PipeAccessories",
            "PlumbingFixtures",
            "Railings",
            "SecurityDevices",
            "SpecialtyEquipment",
            "Sprinklers",
            "StructuralColumns",
            "StructuralFraming",
            "StructuralStiffeners",
            "TelephoneDevices",
            "Windows",
        };

        public static string[] AllCategoryTypes = new string[] {
            "AirTerminalTypes",
            "CaseworkTypes",
            "ColumnTypes",
            "CommunicationDeviceTypes",
            "DataDeviceTypes",
            "DoorTypes",
            "DuctAccessoryTypes",
            "DuctFittingTypes",
            "DuctTypes",
            "ElectricalEquipmentTypes",
            "ElectricalFixtureTypes",
            "FireAlarmDeviceTypes",
            "FurnitureSystemTypes",
            "FurnitureTypes",
            "GenericModelTypes",
            "LightingFixtureTypes",
            "MechanicalEquipmentTypes",
            "NurseCallDeviceTypes",
            "ParkingTypes",
            "PipeAccessoryTypes",
            "PlumbingFixtureTypes",
            "RailingTypes",
            "SecurityDeviceTypes",
            "SpecialtyEquipmentTypes",
            "SprinklerTypes",
            "StructuralColumnTypes",
            "StructuralFramingTypes",
            "StructuralStiffenerTypes",
            "TelephoneDeviceTypes",
            "WindowTypes",
        };

        public static int[] AllCategoryIds = new int[] {
            -2008013,  //AirTerminals
            -2001000,  //Casework
            -2000100,  //Columns
            -20008081,  //CommunicationDevices
            -2008083,  //DataDevices
            -2000023,  //Doors
            -2008016,  //DuctAccessories
            -2008010,  //DuctFittings
            -2008000,  //Ducts
            -2001040,  //ElectricalEquipment
            -2001060,  //ElectricalFixtures
            -2008085,  //FireAlarmDevices
            -2001100,  //FurnitureSystems
            -2000080,  //Furniture
            -2000151,  //GenericModels
            -2001120,  //LightingFixtures
            -2001140,  //MechanicalEquipment
            -2008077,  //NurseCallDevices
            -2001180,  //Parking
            -2008055,  //PipeAccessories
            -2001160,  //PlumbingFixtures
            -2000126,  //Railings
            -2008079,  //SecurityDevices
            -2001350,  //SpecialtyEquipment
            -2008099,  //Sprinklers
            -2001330,  //StructuralColumns
            -2001320,  //StructuralFraming
            -2001354,  //StructuralStiffeners
            -2008075,  //TelephoneDevices
            -2000014,  //Windows
        };

        public static string[] AllIntances = new string[] {
            "AirTerminals",
            "Casework",
            "Columns",
            "CommunicationDevices",
            "DataDevices",
            "Doors",
            "DuctAccessories",
            "DuctFittings",
            "Ducts",
            "ElectricalEquipment",
            "ElectricalFixtures",
            "FireAlarmDevices",
            "FurnitureSystems",
            "Furniture",
            "GenericModels",
            "LightingFixtures",
            "MechanicalEquipment",
            "NurseCallDevices",
            "Parking",
            "PipeAccessories",
            "PlumbingFixtures",
            "Railings",
            "SecurityDevices",
            "SpecialtyEquipment",
            "Sprinklers",
            "StructuralColumns",
            "StructuralFraming",
            "StructuralStiffeners",
            "TelephoneDevices",
            "Windows",
        };


        /// <summary>
        /// Gets a Room Graphic ont he Project side for a given Room
        /// </summary>
        /// <param name="projectConnectionString"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public static string GetRoomGraphic(string projectConnectionString, string roomId)
        {
            var sqlStmt = "select Graphics from RoomGraphics where UniqueId = @roomId";
            var parms = new Dictionary<string, object>();
            parms.Add("@roomId", roomId);

            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlStmt, true, parms, false);

            if (dt.Rows.Count > 0) return dt.Rows[0]["Graphics"].ToString();
            return null;
        }

        /// <summary>
        /// Gets an Area Graphic ont he Project side for a given Area
        /// </summary>
        /// <param name="projectConnectionString"></param>
        /// <param name="areaId"></param>
        /// <returns></returns>
        public static string GetAreaGraphic(string projectConnectionString, string areaId)
        {
            var sqlStmt = "select Graphics from AreaGraphics where UniqueId = @areaId";
            var parms = new Dictionary<string, object>();
            parms.Add("@areaId", areaId);

            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlStmt, true, parms, false);

            if (dt.Rows.Count > 0) return dt.Rows[0]["Graphics"].ToString();
            return null;
        }

        /// <summary>
        /// Gets a Space Graphic ont he Project side for a given Space
        /// </summary>
        /// <param name="projectConnectionString"></param>
        /// <param name="spaceId"></param>
        /// <returns></returns>
        public static string GetSpaceGraphic(string projectConnectionString, string spaceId)
        {
            var sqlStmt = "select Graphics from SpaceGraphics where UniqueId = @spaceId";
            var parms = new Dictionary<string, object>();
            parms.Add("@spaceId", spaceId);

            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlStmt, true, parms, false);

            if (dt.Rows.Count > 0) return dt.Rows[0]["Graphics"].ToString();
            return null;
        }


        public static DataTable GetFilteredTable(DataTable dt, string filterQuery)
        {
            DataRow[] rows = dt.Select(filterQuery);
            DataTable dtFiltered = new DataTable();

            if (rows.Length != 0)
            {
                dtFiltered = System.Data.DataTableExtensions.CopyToDataTable(rows);
            }
            else
            {
                return DatabaseHelper.CopyTableDefinition(dt);
            }

            return dtFiltered;
        }

        public static string[] GetDatasheetTemplates(string dbConnection, string projectId, string category)
        {
            List<string> datasheets = new List<string>();

            string datasheetLocationValue = SystemSettingsHelper.GetSystemSetting(dbConnection, "Datasheet Template Location");
            string datasheetFolder = Path.Combine(datasheetLocationValue, projectId);

            if (Directory.Exists(datasheetLocationValue) && Directory.Exists(datasheetFolder))
            {
                string caseworkExpression = category.ToLower() + "*.htm";
                var caseworkArray = Directory.GetFiles(datasheetFolder, caseworkExpression);

                if (caseworkArray.Length > 0)
                {
                    foreach (var caseworkPath in caseworkArray)
                    {
                        datasheets.Add(Path.GetFileNameWithoutExtension(caseworkPath));
                    }
                }

                return datasheets.ToArray();
            }
            else
            {
                _Log.Info("The datasheet location: " + datasheetLocationValue + " or the datasheet project location: " + datasheetFolder + " did not exist?");
                return null;
            }
        }

        public static string CleanFilter(string filter)
        {
            return filter.Replace("&#39;", "'");
        }
        /// <summary>
        /// Get's the data difined for a row of a category table
        /// </summary>
        /// <param name="projectConnectionString"></param>
        /// <param name="category"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IList<IDictionary<string, string>> GetCategoryData(string projectConnectionString, string category, string id)
        {
            List<IDictionary<string, string>> data = new List<IDictionary<string, string>>();

            var sqlQuery = "SELECT * FROM " + QuoteIdentifier(category) + " WHERE UniqueId=@uniqueId";

            var parms = new Dictionary<string, object>();
            parms.Add("@uniqueId", id);
            var categoryDatatable = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlQuery, true, parms, false);

            foreach (DataRow row in categoryDatatable.Rows)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                foreach (DataColumn header in categoryDatatable.Columns)
                {
                    dict.Add(header.ColumnName, row[header.ColumnName].ToString());
                }
                data.Add(dict);
            }
            return data;
        }


        public static string GetRoomUniqueIdByElementGuid(string projectConnectionString, string elementGuid)
        {
            var sqlStmt = "SELECT UniqueId FROM Rooms where ElementGuid = @elementGuid";
            var parms = new Dictionary<string, object>();
            parms.Add("@elementGuid", elementGuid);

            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlStmt, true, parms, false);

            if (dt.Rows.Count > 0) return dt.Rows[0]["UniqueId"].ToString();
            return "";
        }

        public static string GetSpaceUniqueIdByElementGuid(string projectConnectionString, string elementGuid)
        {
            var sqlStmt = "SELECT UniqueId FROM Spaces where ElementGuid = @elementGuid";
            var parms = new Dictionary<string, object>();
            parms.Add("@elementGuid", elementGuid);

            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlStmt, true, parms, false);

            if (dt.Rows.Count > 0) return dt.Rows[0]["UniqueId"].ToString();
            return "";
        }


        public static string GetTypeUniqueIdFromElementGuid(string projectConnectionString, string elementGuid)
        {
            var sqlStmt = "SELECT ft.UniqueId FROM FamilyInstance AS fi INNER JOIN FamilyType AS ft ON fi.FamilyTypeId = ft.UniqueId WHERE fi.ElementGuid=@elementGuid";
            var parms = new Dictionary<string, object>();
            parms.Add("@elementGuid", elementGuid);
            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlStmt, true, parms, false);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    return row["UniqueId"].ToString();
                }
            }
            return string.Empty;
        }

        public static string GetCategoryFromElementGuid(string projectConnectionString, string elementGuid)
        {
            var sqlStmt = "SELECT f.CategoryName FROM FamilyInstance AS fi INNER JOIN FamilyType AS ft ON fi.FamilyTypeId = ft.UniqueId INNER JOIN Family AS f ON ft.FamilyId = f.UniqueId WHERE fi.ElementGuid=@elementGuid";
            var parms = new Dictionary<string, object>();
            parms.Add("@elementGuid", elementGuid);
            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlStmt, true, parms, false);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    return row["CategoryName"].ToString();
                }
            }
            return string.Empty;
        }

        public static List<DatasheetSelection> GetAllDatasheetCategories(string templateFolder, string projectId)
        {
            List<DatasheetSelection> datasheets = new List<DatasheetSelection>();

            string projectFolder = templateFolder.TrimEnd('\\') + "\\" + projectId;
            if (Directory.Exists(projectFolder))
            {
                foreach (string file in Directory.GetFiles(projectFolder, "*.htm"))
                {
                    string cat = file.Split('\\').Last().Trim().Replace(".htm", string.Empty);
                    if (!(cat.Trim().ToLower().StartsWith("_deleted_")))
                    {
                        DatasheetConfigurationData data = DatasheetConfig.GenerateConfigData(Path.Combine(projectFolder, cat + ".xml"));
                        DatasheetSelection ds = new DatasheetSelection();
                        ds.Id = cat;

                        if (data != null && data.Title != null)
                        {
                            ds.Display = data.Title;
                        }
                        else
                        {
                            string noExt = cat;
                            if (noExt.Contains("."))
                            {
                                noExt = cat.Split('.').First();
                            }

                            ds.Display = noExt;
                        }
                        datasheets.Add(ds);
                    }
                }
            }
            return datasheets;
        }

        public static string ExecutePlugin(string name, string[] args, string category, string tableName, string projectConn, string template, bool isInstance, DataRow main, DataRow additional)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                {
                    return "[Plugin: Name Required]";
                }
                var plugin = DatasheetPluginService.GetPluginByName(name);
                if (plugin == null)
                {
                    return "[Plugin Not Found]";
                }
                var datasheetContext = new DatasheetContext();
                datasheetContext.Category = category;
                datasheetContext.PrimaryTable = tableName;
                datasheetContext.Template = template;
                datasheetContext.Instance = isInstance;
                datasheetContext.DataRowContext = main;
                datasheetContext.AdditionalContext = additional;


                var arguments = new Dictionary<string, object>();
                if (args != null)
                {
                    if (main.Table == null) return "[Plugin: Invalid Main Table?]";
                    foreach (var item in args)
                    {
                        if (main.Table.Columns.Contains(item))
                        {
                            arguments[item] = main[item];
                        }
                        else if (item.ToUpper() == "PROJECTCONN")
                        {
                            arguments["PROJECTCONN"] = projectConn;
                        }
                        else
                        {
                            return "[Invalid Plugin Argument: " + item + "]";
                        }
                    }
                }
                return plugin.Execute(datasheetContext, arguments);
            }
            catch (Exception ex)
            {
                _Log.Error("Error calling datasheet plugin: " + name, ex);
                return "[Plugin Error:See Logs]";
            }
        }

        public static string GetRelatedTableName(string tableName)
        {
            if (tableName.Trim().ToLower().EndsWith("types"))
            {
                var index = Array.IndexOf(AllCategoryTypes, tableName);
                if (index >= 0) return AllCategories[index];
                index = Array.IndexOf(AllSpatialTypes, tableName);
                if (index >= 0) return AllSpatial[index];
                return tableName.Substring(0, tableName.Length - 5);
            }
            else
            {
                var index = Array.IndexOf(AllCategories, tableName);
                if (index >= 0) return AllCategoryTypes[index];
                index = Array.IndexOf(AllSpatial, tableName);
                if (index >= 0) return AllSpatialTypes[index];
                string typeTable = string.Empty;

                if (tableName.Substring(tableName.Length - 2).ToString().ToLower() == "ss")//e.g doors
                {
                    typeTable = tableName.Replace(" ", "") + "Types";
                }
                else if (tableName.Substring(tableName.Length - 3).ToString().ToLower() == "ies") //e.g. duct accesories
                {

                    typeTable = tableName.Substring(0, tableName.Length - 3).Replace(" ", "") + "yTypes";
                }
                else if (tableName.Substring(tableName.Length - 1).ToString().ToLower() == "s")//   e.g. windows
                {
                    typeTable = tableName.Substring(0, tableName.Length - 1).Replace(" ", "") + "Types";
                }
                else //should be e.g. room
                {
                    typeTable = tableName.Replace(" ", "") + "Types";
                }
                return typeTable;
            }
        }

        public static string GetTypeCategory(string projectConnectionString, string tableName)
        {
            if (tableName.Trim().ToLower().EndsWith("types"))
            {
                var index = Array.IndexOf(AllCategoryTypes, tableName);
                if (index >= 0) return AllCategories[index];
                index = Array.IndexOf(AllSpatialTypes, tableName);
                if (index >= 0) return AllSpatial[index];
                string catTableName = tableName.Replace("Types", "").Replace("types", "");
                var parm = new Dictionary<string, object>();
                parm.Add("@categoryTableName", catTableName);
                var catNameFromTable = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT name FROM sys.tables where name like @categoryTableName", true, parm, false);
                if (catNameFromTable.Rows.Count == 0)
                {
                    if (catTableName.ToLower().EndsWith("y"))
                    {
                        catTableName = catTableName.Substring(0, catTableName.Length - 1) + "ies";
                    }
                    else
                    {
                        catTableName = catTableName + "s";
                    }
                }
                return catTableName;
            }
            else
            {
                return tableName; //no change just return the table passed in.
            }
        }

        public static string GetRoomUniqueId(string projectConnectionString, string contentsId)
        {
            var roomMatch = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT RoomId FROM RoomAssociations where Id = @contentsId", true,
                new Dictionary<string, object>() { { "@contentsId", contentsId } }, false);
            if (roomMatch.Rows.Count > 0)
            {
                return roomMatch.Rows[0]["RoomId"].ToString();
            }
            return "";
        }

        public static string GetItemName(string input, out string format)
        {
            format = string.Empty;

            string rowName = input;

            Regex re = new Regex("\\((.*?)\\)");
            if (re.Match(input).Success)
            {
                rowName = rowName.Replace(re.Match(input).Value, "");
                format = re.Match(input).Value.Replace("(", "").Replace(")", "");
            }

            return rowName;
        }


        /// <summary>
        /// Looks up the database forgein key info for a given table
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static DataTable GetTableForeignKey(string connectionString, string tableName)
        {
            return DatabaseHelper.ExecuteGetQuery(connectionString,
                                                        @"SELECT
	sourceTable.name AS sourceTableName, sourceColumn.name AS sourceColumnName,
    childTable.name AS childTableName, childColumn.name AS childColumnName
FROM
	sys.tables AS sourceTable
    INNER JOIN sys.foreign_keys AS fk ON
	    sourceTable.object_id = fk.parent_object_id
    INNER JOIN sys.foreign_key_columns AS fk_column ON
	    fk.object_id = fk_column.constraint_object_id
    INNER JOIN sys.columns AS sourceColumn ON
		sourceTable.object_id = sourceColumn.object_id AND
	fk_column.parent_column_id = sourceColumn.column_id
    INNER JOIN sys.tables AS childTable ON
	    fk.referenced_object_id = childTable.object_id
    INNER JOIN sys.columns AS childColumn ON
		childTable.object_id = childColumn.object_id AND
	fk_column.referenced_column_id = childColumn.column_id
WHERE
	sourceTable.name = @tableName",
                                                        true,
                                                        new Dictionary<string, object> {
                { "@tableName", tableName }
            }, false);
        }


        public static DataSet GetAllForeignKeyData(string connectionString, DataTable allForeignKeyColumnsDataTable)
        {
            DataSet data = new DataSet();
            foreach (DataRow r in allForeignKeyColumnsDataTable.Rows)
            {
                if (!data.Tables.Contains(r["childTableName"].ToString()))
                {
                    DataTable childData = DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM " + r["childTableName"].ToString(), true, null, false);
                    childData.TableName = r["childTableName"].ToString();
                    data.Tables.Add(childData);
                }
            }
            return data;
        }


        public static DataTable CallStoredProc(string projectConnStr, string procName, DataRow item = null, string[] arguments = null)
        {
            // first build parameter list
            var parms = new List<SqlParameter>();
            if (item != null)
            {
                // add first 2 parameters for ModelRef and Id
                parms.Add(new SqlParameter { ParameterName = "@ModelRefId", Value = item["ModelRefId"] });
                parms.Add(new SqlParameter { ParameterName = "@Id", Value = item["UniqueId"] });
            }
            // then add remaining ones supplied
            if (arguments != null)
            {
                foreach (var argItem in arguments)
                {
                    var arg = argItem.Trim();
                    if (arg.Contains('='))
                    {
                        //split name and value then add to parm list
                        var value = arg.Split('=');
                        if (value.Length == 2)
                        {
                            parms.Add(new SqlParameter("@" + value[0], value[1]));
                        }
                        else
                        {
                            _Log.Error("Stored Procedure Problem. Proc: " + procName + " Specified argument: " + arg + " is not valid");
                        }
                    }
                    else if (item != null && item.Table.Columns.Contains(arg))
                    {
                        parms.Add(new SqlParameter("@" + arg, item[arg]));
                    }
                    else
                    {
                        _Log.Error("Stored Procedure Problem. Proc: " + procName + " Specified argument: " + arg + " is not available to send.");
                    }
                }
            }


            if (_Log.IsDebugEnabled)
            {
                _Log.Debug("Calling Stored Proc: " + procName + " With Parameters: ");
                foreach (var parm in parms)
                {
                    _Log.Debug("   " + parm.ParameterName + "=" + parm.Value);
                }
            }
            return DatabaseHelper.ExecuteStoredProc(projectConnStr, procName, parms);
        }

        /// <summary>
        /// Converts a given data table to a HTML string.
        /// </summary>
        /// <param name="dt">The data table.</param>
        /// <returns></returns>
        public static string RenderDataTableToHTML(DataTable dt, string styleName)
        {
            var hasRowStyle = dt.Columns.Contains("RowStyle");
            var hasRowStyleExceptions = dt.Columns.Contains("RowStyleExceptions");
            var html = new StringBuilder();

            html.AppendLine("<table class=\"" + styleName + "_contents\">");

            html.AppendLine("<thead>");
            foreach (DataColumn column in dt.Columns)
            {
                if (!column.ColumnName.Equals("RowStyle", StringComparison.OrdinalIgnoreCase) &&
                    !column.ColumnName.Equals("RowStyleExceptions", StringComparison.OrdinalIgnoreCase))
                {
                    html.Append("<th class=\"" + styleName + "_contents_header\">" + column.Caption + "</th>");
                }
            }
            html.AppendLine("</thead>");

            html.AppendLine("");

            html.AppendLine("<tbody>");

            foreach (DataRow row in dt.Rows)
            {
                string[] rowStyleExceptions;
                if (hasRowStyleExceptions && !string.IsNullOrEmpty(row["RowStyleExceptions"].ToString()))
                {
                    rowStyleExceptions = row["RowStyleExceptions"].ToString().Split(',').Select(r => r.Trim()).ToArray();
                }
                else
                {
                    rowStyleExceptions = new string[0];
                }

                html.Append("<tr>");
                foreach (DataColumn dc in dt.Columns)
                {
                    if (!dc.ColumnName.Equals("RowStyle", StringComparison.OrdinalIgnoreCase) &&
                     !dc.ColumnName.Equals("RowStyleExceptions", StringComparison.OrdinalIgnoreCase))
                    {
                        string value = null;
                        var val = row[dc.ColumnName];
                        if (val != null)
                        {
                            value = val.ToString();
                        }

                        if (string.IsNullOrEmpty(value)) value = "&nbsp;";

                        if (hasRowStyle)
                        {
                            if (hasRowStyleExceptions && rowStyleExceptions.Any(ex => ex.Equals(dc.ColumnName, StringComparison.OrdinalIgnoreCase)))
                            {
                                html.Append("<td class=\"" + styleName + "_contents_cell\">" + value + "</td>");
                            }
                            else
                            {
                                html.Append("<td class=\"" + row["RowStyle"].ToString() + "\">" + value + "</td>");
                            }
                        }
                        else
                        {
                            html.Append("<td class=\"" + styleName + "_contents_cell\">" + value + "</td>");
                        }
                    }
                }
                html.AppendLine("</tr>");
            }
            html.AppendLine("</tbody>");
            html.AppendLine("</table>");

            return html.ToString();
        }

        /// <summary>
        /// Converts a given data table to a HTML string.
        /// </summary>
        /// <param name="dt">The data table.</param>
        /// <returns></returns>
        public static string RenderDataTableToHTML(DataTable dt, IList<ReportHeader> headers, string styleName, string projectId)
        {
            var html = new StringBuilder();
            html.AppendLine("<table class=\"" + styleName + "_contents\">");

            html.AppendLine("<thead>");


            if (headers.Any(h => h.HasGroupHeader))
            {
                html.AppendLine("<tr>");
                for (var i = 0; i < headers.Count; i++)
                {
                    var header = headers[i];

                    html.Append("<th class=\"" + styleName + "_contents_header\" ");

                    if (header.HasGroupHeader)
                    {
                        var length = getHeaderLength(headers, i, header.GroupHeader);

                        html.Append("colspan=\"" + length.ToString() + "\">" + header.GroupHeader + "</th>");
                        i += (length - 1);
                    }
                    else
                    {
                        html.Append("rowspan=\"2\">" + header.DisplayHeader + "</th>");
                    }
                }
                html.AppendLine("</tr>");

                html.AppendLine("<tr>");

                for (var i = 0; i < headers.Count; i++)
                {
                    var h = headers[i];
                    if (h.HasGroupHeader)
                    {
                        html.AppendFormat(format: "<th>{0}</th>", arg0: h.DisplayHeader);
                    }
                }
                html.AppendLine("</tr>");
            }
            else
            {
                html.AppendLine("<tr>");
                foreach (var c in headers)
                {
                    html.Append("<th class=\"" + styleName + "_contents_header\">" + c.DisplayHeader + "</th>");
                }
                html.AppendLine("</tr>");
            }
            html.AppendLine("</thead>");

            html.AppendLine("");
            html.AppendLine("<tbody>");

            foreach (DataRow row in dt.Rows)
            {
                html.Append("<tr>");

                foreach (var c in headers)
                {
                    var value = GetDataItem(data: row, name: c.CleanValue, format: c.Format, projectId: projectId);
                    if (string.IsNullOrEmpty(value)) value = "&nbsp;";

                    html.Append("<td class=\"" + styleName + "_contents_cell\">" + value + "</td>");
                }
                html.AppendLine("</tr>");
            }
            html.AppendLine("</tbody>");
            html.AppendLine("</table>");

            return html.ToString();
        }

        /// <summary>
        /// Converts a given data table to a HTML string.
        /// </summary>
        /// <param name="dt">The data table.</param>
        /// <returns></returns>
        public static string RenderDataTableToCommaSlash(DataTable dt, string styleName)
        {
            var html = new StringBuilder();

            html.AppendLine("<div class=\"" + styleName + "_contents\">");


            List<string> strRows = new List<string>();

            foreach (DataRow row in dt.Rows)
            {
                List<string> strRow = new List<string>();
                var rowClass = (string)null;
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.ColumnName.Equals("RowStyle", StringComparison.OrdinalIgnoreCase))
                    {
                        rowClass = row[dc.ColumnName]?.ToString();
                    }
                    else
                    {
                        string value = null;
                        var val = row[dc.ColumnName];
                        if (val != null)
                        {
                            value = val.ToString();
                        }

                        if (string.IsNullOrEmpty(value)) value = "&nbsp;";

                        strRow.Add(value);
                    }
                }
                var rowString = string.Join("/", strRow);

                if (!string.IsNullOrEmpty(rowClass))
                {
                    rowString = "<div class='" + rowClass + "'>" + rowString + "</div>";
                }

                strRows.Add(rowString);
            }

            var csv = string.Join(", ", strRows);
            html.AppendLine(csv);

            html.AppendLine("</div>");

            return html.ToString();
        }
        /// <summary>
        /// Converts a given data table to a HTML string.
        /// </summary>
        /// <param name="dt">The data table.</param>
        /// <returns></returns>
        public static string RenderDataTableToCommaSlash(DataTable dt, IList<ReportHeader> headers, string styleName, string projectId)
        {
            var html = new StringBuilder();

            html.AppendLine("<div class=\"" + styleName + "_contents\">");
            List<string> strRows = new List<string>();

            foreach (DataRow row in dt.Rows)
            {
                List<string> strRow = new List<string>();
                foreach (var c in headers)
                {
                    if (c.Format == null || c.Format.ToLower() != "hide")
                    {
                        var value = GetDataItem(data: row, name: c.CleanValue, format: c.Format, projectId: projectId);
                        if (string.IsNullOrEmpty(value)) value = "&nbsp;";

                        strRow.Add(value);
                    }
                }
                strRows.Add(string.Join("/", strRow));
            }
            var csv = string.Join(", ", strRows);
            html.AppendLine(csv);

            html.AppendLine("</div>");

            return html.ToString();
        }

        private static int getHeaderLength(IList<ReportHeader> headers, int current, string groupHeader)
        {
            var end = current;

            for (var i = current + 1; i < headers.Count; i++)
            {
                var nr = headers[i];
                if (!nr.HasGroupHeader || nr.GroupHeader != groupHeader)
                {
                    break;
                }
                end = i;
            }

            return end - current + 1;
        }

        /// <summary>
        /// Looks up the sequence number for a phase with the given name
        /// </summary>
        /// <param name="projectConnStr"></param>
        /// <param name="modelRefId"></param>
        /// <param name="phaseName"></param>
        /// <returns>the sequence number if found else -1</returns>
        public static int LookupPhaseSeq(string projectConnStr, int modelRefId, string phaseName)
        {
            var sql = "SELECT * FROM Phases Where Name=@phaseName AND ModelRefId=@modelRefId";
            var dt = DatabaseHelper.ExecuteGetQuery(projectConnStr, sql, true,
                new Dictionary<string, object>()
                {
                    {"@phaseName", phaseName},
                    {"@modelRefId", modelRefId},
                }, false);
            if (dt == null || dt.Rows.Count == 0) return -1;
            return Convert.ToInt32(dt.Rows[0]["SequenceNumber"]);
        }

        /// <summary>
        ///  get count of rows in family instance matching the family type hash, and populated before the specified phase sequence number
        /// </summary>
        /// <param name="projectConnectionString"></param>
        /// <param name="familyTypeHash"></param>
        /// <param name="phaseSeq"></param>
        /// <returns></returns>
        public static int CountInstances(string projectConnectionString, int familyTypeHash, int phaseSeq)
        {
            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT COUNT(FamilyInstance.UniqueId) As QTY FROM FamilyInstance INNER JOIN FamilyType ON FamilyInstance.FamilyTypeId = FamilyType.UniqueId WHERE FamilyType.FamilyTypeHash = @familyTypeHash AND FamilyInstance.PhaseCreatedSeq <= @phaseSeq AND (FamilyInstance.PhaseDemolishedSeq IS NULL OR FamilyInstance.PhaseDemolishedSeq > @phaseSeq)", true,
                new Dictionary<string, object>()
                {
                    {"@familyTypeHash",familyTypeHash},
                    {"@phaseSeq",phaseSeq},
                });
            if (dt == null || dt.Rows.Count == 0) return -1;


            return Convert.ToInt32(dt.Rows[0]["QTY"]);
        }

        /// <summary>
        /// get count of rows in family instance matching the family type hash
        /// </summary>
        /// <param name="projectConnectionString"></param>
        /// <param name="familyTypeHash"></param>
        /// <returns></returns>
        public static int CountInstances(string projectConnectionString, int familyTypeHash)
        {
            var dt = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT COUNT(FamilyInstance.UniqueId) As QTY FROM FamilyInstance INNER JOIN FamilyType ON FamilyInstance.FamilyTypeId = FamilyType.UniqueId WHERE FamilyType.FamilyTypeHash = @familyTypeHash", true,
                new Dictionary<string, object>()
                {
                    {"@familyTypeHash",familyTypeHash},
                });
            if (dt == null || dt.Rows.Count == 0) return -1;


            return Convert.ToInt32(dt.Rows[0]["QTY"]);
        }

        public static string GetDataItem(DataRow data, string name, string format, string projectId)
        {
            if (data != null)
            {
                try
                {
                    if (name.Contains('*'))
                    {
                        var col = name.Split('*').First();
                        var factor = name.Split('*').Last();
                        try
                        {
                            string val = data[col].ToString();
                            if (val != null && val.Trim().Length > 0)
                            {
                                var answer = (Convert.ToDouble(val) * Convert.ToDouble(factor));
                                return answer.ToString(format);
                            }
                            return "";
                        }
                        catch (Exception ex)
                        {
                            _Log.Info("Error getting Datasheet item: " + name + " format: " + format + " Exception: " + ex.GetType().Name + ": " + ex.Message);
                            return "[ERROR]";
                        }

                    }
                    else if (name.Contains('/'))
                    {
                        var col = name.Split('/').First();
                        var divideby = name.Split('/').Last();
                        try
                        {
                            string val = data[col].ToString();
                            if (val != null && val.Trim().Length > 0)
                            {
                                var answer = (Convert.ToDouble(val) / Convert.ToDouble(divideby));
                                return answer.ToString(format);
                            }
                            return "";
                        }
                        catch (Exception ex)
                        {
                            _Log.Info("Error getting Datasheet item: " + name + " format: " + format + " Exception: " + ex.GetType().Name + ": " + ex.Message);
                            return "[ERROR]";
                        }
                    }
                    else if (name.Contains('+'))
                    {
                        var col = name.Split('+').First();
                        var addend = name.Split('+').Last();
                        try
                        {
                            string val = data[col].ToString();
                            if (val != null && val.Trim().Length > 0)
                            {
                                var answer = (Convert.ToDouble(val) + Convert.ToDouble(addend));
                                return answer.ToString(format);
                            }
                            return "";
                        }
                        catch (Exception ex)
                        {
                            _Log.Info("Error getting Datasheet item: " + name + " format: " + format + " Exception: " + ex.GetType().Name + ": " + ex.Message);
                            return "[ERROR]";
                        }
                    }
                    else if (name.Contains('-'))
                    {
                        var col = name.Split('-').First();
                        var minus = name.Split('-').Last();
                        try
                        {
                            string val = data[col].ToString();
                            if (val != null && val.Trim().Length > 0)
                            {
                                var answer = (Convert.ToDouble(val) - Convert.ToDouble(minus));
                                return answer.ToString(format);
                            }
                            return "";
                        }
                        catch (Exception ex)
                        {
                            _Log.Info("Error getting Datasheet item: " + name + " format: " + format + " Exception: " + ex.GetType().Name + ": " + ex.Message);
                            return "[ERROR]";
                        }
                    }

                    object check = data[name];
                    if (check == null || check is DBNull)
                    {
                        if (format != null)
                        {
                            if (format == "checkbox")
                            {
                                return "<input type='checkbox' disabled='disabled' data-note='null value' />";
                            }
                            if (format.Split('|').Length == 2)
                            {
                                return format.Split('|')[1];
                            }
                        }
                        return "";
                    }

                    if(format == null)
                    {
                        format = "";
                    }
                    switch (format.Trim().ToLower())
                    {
                        case "href":
                            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(check != null ? check.ToString() : null) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(check != null ? check.ToString() : null) + "</a>";
                        case "url":
                            return System.Web.HttpUtility.UrlEncode(check.ToString());
                        case "urlfile":
                            {
                                var url = check.ToString();
                                if (string.IsNullOrEmpty(url)) return string.Empty;
                                Uri t;
                                if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out t))
                                {
                                    var filename = t.Segments.Last();
                                    var index = filename.LastIndexOf('.');
                                    if (index > 0)
                                    {
                                        filename = filename.Substring(0, index);
                                    }
                                    return filename;
                                }
                                return url;
                            }
                        case "itemlink":
                            {
                                string prefix = "";
                                if (data.Table.Columns.Contains("Category"))
                                {
                                    var catname = data["Category"].ToString().Replace(" ", "");
                                    if (catname.ToUpper() == "ROOMS" || catname.ToUpper() == "ROOM")
                                    {
                                        catname = "Room";
                                        if (data.Table.Columns.Contains("ItemId"))
                                        {
                                            prefix = "ItemId";
                                        }
                                    }
                                    else
                                    {
                                        if (data.Table.Columns.Contains("TypeId"))
                                        {
                                            prefix = "TypeId";
                                        }
                                    }
                                    if (prefix == "")
                                    {
                                        return check.ToString();
                                    }
                                    string id = data[prefix].ToString();
                                    id = id.Replace(":", "#");
                                    id = System.Web.HttpUtility.UrlEncode(id);
                                    var display = HttpUtility.HtmlEncode(check);
                                    return
                                        "<a data-value=\"" + display + "\" href=\"/CentralAdministrator/Datasheet/View/" + projectId + "/" +
                                        catname + "/" + id + "\">" + display + "</a>";
                                }
                                return check.ToString();
                            }
                        case "roomlink":
                            {
                                if (data.Table.Columns.Contains("RoomId"))
                                {
                                    var catname = "Room";
                                    string id = data["RoomId"].ToString();
                                    id = id.Replace(":", "#");
                                    id = System.Web.HttpUtility.UrlEncode(id);
                                    var display = HttpUtility.HtmlEncode(check);
                                    return
                                        "<a data-value=\"" + display + "\" href=\"/CentralAdministrator/Datasheet/View/" + projectId + "/" +
                                        catname + "/" + id + "\">" + display + "</a>";
                                }
                                return check.ToString();
                            }
                        case "inch":
                            {
                                double inval;
                                if (Double.TryParse(check.ToString(), out inval))
                                {
                                    var inches = inval * 12;
                                    return inches.ToString("#.###");
                                }
                                return check.ToString();
                            }
                        case "cm":
                            {
                                double cmval;
                                if (Double.TryParse(check.ToString(), out cmval))
                                {
                                    var cms = cmval * 30.48;
                                    return cms.ToString("#.#");
                                }
                                return check.ToString();
                            }
                        case "ftin":
                            {
                                double cmval;
                                if (Double.TryParse(check.ToString(), out cmval))
                                {
                                    var totalInches = (int)Math.Round(cmval * 12);
                                    var ft = totalInches / 12;
                                    var inches = totalInches % 12;
                                    return string.Format("{0}&#39;{1}&quot;", ft, inches);
                                }
                                return check.ToString();
                            }
                        //results will be a list
                        case "bullets":
                            {
                                if (string.IsNullOrEmpty(check.ToString()))
                                {
                                    return "";
                                }

                                string[] content = check.ToString().Split(new char[] { (char)10, (char)13 }, StringSplitOptions.RemoveEmptyEntries);
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<ul>");
                                for (int i = 0; i < content.Length; i++)
                                {
                                    string s = content[i];
                                    sb.AppendLine("<li>" + HttpUtility.HtmlEncode(s) + "</li>");
                                }
                                sb.AppendLine("</ul>");
                                return sb.ToString();
                            }
                        //results will be a ordered number list
                        case "numbered":
                            {
                                if (string.IsNullOrEmpty(check.ToString()))
                                {
                                    return "";
                                }

                                string[] content = check.ToString().Split(new char[] { (char)10, (char)13 }, StringSplitOptions.RemoveEmptyEntries);
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<ol>");
                                for (int i = 0; i < content.Length; i++)
                                {
                                    string s = content[i];
                                    sb.AppendLine("<li>" + HttpUtility.HtmlEncode(s) + "</li>");
                                }
                                sb.AppendLine("</ol>");
                                return sb.ToString();
                            }

                        //results will be a checkbox
                        case "checkbox":
                            {
                                var isSet = ((check is Boolean && (Boolean)check)
                                    || (check is Int32 && ((Int32)check) > 0)
                                    || (check is string && !string.IsNullOrEmpty(check.ToString())
                                        && (check.ToString().ToUpper().Trim() == "YES" || check.ToString().ToUpper().Trim() == "TRUE" || check.ToString().ToUpper().Trim() == true.ToString().ToUpper()))) ? true : false;
                                return "<input type='checkbox' disabled='disabled' " + (isSet ? "checked='checked'" : "") + "/>";
                            }

                        case "hide":
                            {
                                return check.ToString();
                            }

                        default:
                            if (check is bool)
                            {
                                if (format.Split('|').Length == 2)
                                {
                                    return (Boolean)check ? format.Split('|')[0] : format.Split('|')[1];
                                }
                                return check.ToString();
                            }
                            if (check is Int32 && format.Split('|').Length == 2)
                            {
                                Int32 intval = 0;
                                if (Int32.TryParse(check.ToString(), out intval))
                                {
                                    return intval >= 1 ? format.Split('|')[0] : format.Split('|')[1];
                                }
                            }

                            if (check is DateTime)
                            {
                                var date = (DateTime)check;
                                return date.ToString("dd-MMM-yyyy");
                            }
                            if (check is string)
                            {
                                return HttpUtility.HtmlEncode(check.ToString());
                            }
                            {
                                decimal val;
                                if (decimal.TryParse(check.ToString(), out val))
                                {
                                    if (!string.IsNullOrEmpty(format))
                                    {
                                        return val.ToString(format);
                                    }
                                    return val.ToString();
                                }
                                return check.ToString();
                            }
                    }

                }
                catch (Exception e)
                {
                    _Log.Info("GetDataItem(" + name + ", " + format + ", " + projectId + "): Error retrieving data item", e);
                    return "[ERROR]";
                }
            }
            else
            {
                _Log.Info("GetDataItem(" + name + ", " + format + ", " + projectId + "): Data row does not exist");
                return "[ERROR]";
            }
        }

        public static string GetUpdatedLevelSVG(Project project, string svg, bool makeLinks, string dsFile, string currentRoom, IList<string> similarRoomIds, IList<LevelMarker> markers = null)
        {
            // Load the SVG into an xmldocument so we can add Id and custom attribute to the polygon element
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.LoadXml(svg);
            }
            catch (Exception)
            {
                return svg;
            }

            // use namespace manager to handle default namespaces
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("ns", "http://www.w3.org/2000/svg");

            System.Xml.XmlNodeList gElem = xmlDoc.SelectNodes("//ns:g", nsmgr);

            if (gElem != null && gElem.Count > 0)
            {
                if (makeLinks)
                {
                    // get first element after header so we can see if exists or need to insert before 1st element
                    System.Xml.XPath.XPathNavigator nav = xmlDoc.CreateNavigator();
                    nav.MoveToFollowing(System.Xml.XPath.XPathNodeType.Element);

                    // if xmlns exists before the first node then it will be added to that node only, not the document, resulting in xlink undefined issues in browser
                    var namespaces = nav.GetNamespacesInScope(System.Xml.XmlNamespaceScope.All);
                    if (!namespaces.ContainsKey("xlink"))
                    {
                        xmlDoc.DocumentElement.SetAttribute("xmlns:xlink", "http://www.w3.org/1999/xlink");
                    }
                }

                foreach (System.Xml.XmlNode node in gElem)
                {
                    if (node.Attributes["id"] != null)
                    {
                        if (makeLinks)
                        {
                            // Create a new <a> element
                            System.Xml.XmlElement xmlAElement = xmlDoc.CreateElement("a");
                            System.Xml.XmlAttribute hrefXLinkAttribute = xmlDoc.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
                            hrefXLinkAttribute.InnerText = "/CentralAdministrator/Project/Datasheet/" + project.ExternalId + "/" + dsFile + "/" + node.Attributes["id"].InnerText.Replace(":", "%23");

                            xmlAElement.Attributes.Append(hrefXLinkAttribute);

                            // Move the g element into the new a element
                            var parentNode = node.ParentNode.ReplaceChild(xmlAElement, node);
                            xmlAElement.AppendChild(parentNode);
                        }

                        var id = node.Attributes["id"].Value;
                        if (id == currentRoom)
                        {
                            var polyNodes = node.SelectNodes("./ns:polygon", nsmgr);

                            if (polyNodes != null && polyNodes.Count > 0)
                            {
                                foreach (System.Xml.XmlElement pNode in polyNodes)
                                {
                                    pNode.SetAttribute("class", "svg-room-selected");
                                }
                            }
                        }
                        else if (similarRoomIds != null) 
                        {
                            if (similarRoomIds.Contains(id))
                            {
                                var polyNodes = node.SelectNodes("./ns:polygon", nsmgr);

                                if (polyNodes != null && polyNodes.Count > 0)
                                {
                                    foreach (System.Xml.XmlElement pNode in polyNodes)
                                    {
                                        pNode.SetAttribute("class", "svg-room-related");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (markers != null)
            {
                foreach (var item in markers)
                {
                    // Create a new <circle> element
                    System.Xml.XmlElement circleElement = xmlDoc.CreateElement("circle");
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("id"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("class"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("cx"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("cy"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("r"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("stroke"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("stroke-width"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("fill"));
                    circleElement.Attributes["id"].Value = item.UniqueId;
                    circleElement.Attributes["class"].Value = "instance-marker";
                    circleElement.Attributes["cx"].Value = item.XPos.ToString();
                    circleElement.Attributes["cy"].Value = item.YPos.ToString();
                    circleElement.Attributes["r"].Value = "2";
                    circleElement.Attributes["stroke"].Value = "#000000";
                    circleElement.Attributes["stroke-width"].Value = "0.1";
                    circleElement.Attributes["fill"].Value = "#ff0000";

                    // Append the circle to the first node of the document
                    xmlDoc.DocumentElement.AppendChild(circleElement);
                }
            }

            return xmlDoc.InnerXml;
        }

        public static string GetUpdatedRoomSVG(string svg, IList<LevelMarker> markers = null)
        {
            if (string.IsNullOrEmpty(svg)) return string.Empty;
            // Load the SVG into an xmldocument so we can add the marker elements
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.LoadXml(svg);
            }
            catch (Exception)
            {
                return svg;
            }

#region instances
            //get all the marker
            if (markers != null)
            {
                foreach (var item in markers)
                {
                    // Create a new <circle> element
                    System.Xml.XmlElement circleElement = xmlDoc.CreateElement("circle");
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("id"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("class"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("cx"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("cy"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("r"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("stroke"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("stroke-width"));
                    circleElement.Attributes.Append(xmlDoc.CreateAttribute("fill"));
                    circleElement.Attributes["id"].Value = item.UniqueId;
                    circleElement.Attributes["class"].Value = "instance-marker";
                    circleElement.Attributes["cx"].Value = item.XPos.ToString();
                    circleElement.Attributes["cy"].Value = item.YPos.ToString();
                    circleElement.Attributes["r"].Value = "2";
                    circleElement.Attributes["stroke"].Value = "#000000";
                    circleElement.Attributes["stroke-width"].Value = "0.1";
                    circleElement.Attributes["fill"].Value = "#ff0000";

                    // Append the circle to the first node of the document
                    xmlDoc.DocumentElement.AppendChild(circleElement);
                }
            }
#endregion

            return xmlDoc.InnerXml;
        }

        public static string GetLevelGraphic(string connStr, string levelId, string phaseId, string field)
        {
            var sqlStmt = "select " + QuoteIdentifier(field) + " from LevelGraphics where LevelId = @levelId and PhaseId = @phaseId AND " + QuoteIdentifier(field) + " IS NOT NULL";
            var parms = new Dictionary<string, object>();
            parms.Add("@levelId", levelId);
            parms.Add("@phaseId", phaseId);

            var dt = DatabaseHelper.ExecuteGetQuery(connStr, sqlStmt, true, parms, false);

            if (dt.Rows.Count > 0) return dt.Rows[0][field].ToString();
            return "";
        }

        /// <summary> 
        /// Loads the ids from family instance table 
        /// </summary> 
        /// <param name="projectConn"></param> 
        /// <param name="ids"></param> 
        /// <returns></returns> 
        public static DataTable LookupInstances(string projectConn, IList<string> ids)
        {

            StringBuilder sql = new StringBuilder("SELECT UniqueId,Xcoord,Ycoord FROM FamilyInstance WHERE UniqueId IN (");
            var parms = new Dictionary<string, object>();
            for (int i = 0; i < ids.Count; i++)
            {
                string key = "@Id" + i;
                if (i > 0)
                {
                    sql.Append(",");
                }
                sql.Append(key);
                parms.Add(key, ids[i]);
            }
            sql.Append(")");
            return DatabaseHelper.ExecuteGetQuery(projectConn, sql.ToString(), true, parms);
        }

        public static string GetLevelGraphic(string connStr, string levelId, string phaseCreated, string phaseDemolished, string field)
        {
            var phases = DatabaseHelper.ExecuteGetQuery(connStr, "select * from Phases Where UniqueId = @phaseId", true, new Dictionary<string, object>() { { "@phaseId", phaseCreated } });
            if (phases.Rows.Count == 0) throw new ApplicationException("The specified minimum phase does not exist! " + phaseCreated);
            var phaseMin = (int)phases.Rows[0]["SequenceNumber"];


            var phaseMax = 9999;
            if (!string.IsNullOrEmpty(phaseDemolished))
            {
                var demolishedPhases = DatabaseHelper.ExecuteGetQuery(connStr, "select * from Phases Where UniqueId = @phaseId", true, new Dictionary<string, object>() { { "@phaseId", phaseDemolished } });
                if (demolishedPhases.Rows.Count == 0) throw new ApplicationException("The specified maximum phase does not exist! " + phaseDemolished);
                phaseMax = (int)demolishedPhases.Rows[0]["SequenceNumber"];
            }

            var dt = DatabaseHelper.ExecuteGetQuery(connStr, @"select " + QuoteIdentifier(field) + ", SequenceNumber from LevelGraphics INNER JOIN Phases ON LevelGraphics.PhaseId = Phases.UniqueId where LevelId = @levelId and SequenceNumber >= @phaseMin AND SequenceNumber <= @phaseMax AND " + QuoteIdentifier(field) + " IS NOT NULL", true, new Dictionary<string, object>() { 
            { "@levelId", levelId }, 
            { "@phaseMin", phaseMin }, 
            { "@phaseMax", phaseMax } });

            if (dt.Rows.Count > 0) return dt.Rows[0][field].ToString();
            return "";
        }

        /// <summary>
        /// Given a category (long name )  looks up the instance and type table name and cat id in the local project database
        /// </summary>
        /// <param name="projConnStr"></param>
        /// <param name="category"></param>
        /// <param name="instTable"></param>
        /// <param name="typeTable"></param>
        public static void GetCategoryInstAndTypeTables(string projConnStr, string category, out string instTable, out string typeTable)
        {
            instTable = category.Replace(" ", "");
            if (instTable.ToUpper() == "COLUMNS")
            {
                instTable = "Columns1";        //hack for columns since they don't follow the rules
                typeTable = "ColumnTypes";
                return;
            }

            if (!AllCategories.Contains(instTable))
            {
                var catId = LookupCategoryId(projConnStr, category);
                if (catId != -1)
                {
                    var index = Array.IndexOf(AllCategoryIds, catId);
                    if (index >= 0)
                    {
                        instTable = AllCategories[index];
                    }
                    else
                    {
                        _Log.Info("NOTE: Could not find a matching table for category: " + category);
                    }
                }
            }
            typeTable = instTable + "Types";
            if (instTable.Substring(instTable.Length - 3).ToString().ToLower() == "ies")   // duct accesories
            {
                typeTable = instTable.Substring(0, instTable.Length - 3) + "yTypes";
            }
            else if (instTable.ToLower().EndsWith("s") && !instTable.ToLower().EndsWith("ss"))
            {
                typeTable = instTable.Substring(0, instTable.Length - 1) + "Types";
            }
        }

        /// <summary>
        /// Lookup the Category ID from the Category table in the ProjectDb given the cat name
        /// </summary>
        /// <param name="projConnStr"></param>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        public static int LookupCategoryId(string projConnStr, string categoryName)
        {
            _Log.Debug("Looking up category Info: " + categoryName);
            DataTable dt = DatabaseHelper.ExecuteGetQuery(projConnStr, "SELECT TOP 1 Id,Name FROM Categories WHERE Name=@CatName", true,
                new Dictionary<string, object>()
                {
                    {"CatName",categoryName},
                });
            if (dt == null || dt.Rows.Count == 0) return -1;

            var catId = dt.Rows[0]["Id"].ToString();
            if (catId.Contains(":"))
            {
                catId = catId.Split(':')[1];
            }
            int id = -1;
            Int32.TryParse(catId, out id);
            return id;
        }

        /// <summary>
        /// For a given category gets the tables with all the data in them.
        /// </summary>
        /// <param name="projectConnectionString"></param>
        /// <param name="standardDataTable"></param>
        /// <param name="categories"></param>
        /// <param name="categoryTypes"></param>
        public static void GetCategoryAndCategoryTypesTables(string projectConnectionString, DataTable standardDataTable, ref Dictionary<string, DataTable> categories, ref Dictionary<string, DataTable> categoryTypes)
        {

            //find list of categories to lookup, they are per row in the datatable. e.g doors,windows,
            List<string> catsToCheck = new List<string>();
            foreach (DataRow row in standardDataTable.Rows)
            {
                if (!catsToCheck.Contains(row["Category"].ToString())) catsToCheck.Add(row["Category"].ToString());
            }

            //for each category lets look at the tables for values.
            //cat tables
            Dictionary<string, string> catTypeTableName = new Dictionary<string, string>();
            foreach (var cat in catsToCheck)
            {
                try
                {
                    string instTable;
                    string typeTable;
                    DatasheetHelper.GetCategoryInstAndTypeTables(projectConnectionString, cat, out instTable, out typeTable);
                    catTypeTableName[cat] = typeTable;
                    //lookup category data
                    categories[cat] = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT * FROM " + QuoteIdentifier(instTable), false);//contains uniqueids we need to match with additional
                }
                catch (Exception ex)//category not found
                {
                    _Log.Debug("GetRoomAdditionalData(): Error retrieving inst category: " + cat, ex);
                    categories[cat] = new DataTable();
                }
            }

            //cat types tables
            foreach (var cat in catsToCheck)
            {
                try
                {
                    var typeTable = catTypeTableName[cat];
                    //lookup category data
                    categoryTypes[cat] = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT * FROM " + QuoteIdentifier(typeTable), false);//contains uniqueids we need to match with additional
                }
                catch (Exception ex)//category not found
                {
                    _Log.Debug("GetRoomAdditionalData(): Error retrieving type category: category", ex);
                    categoryTypes[cat] = new DataTable();
                }
            }

        }

        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
