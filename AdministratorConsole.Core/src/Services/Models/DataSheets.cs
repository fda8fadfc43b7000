using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models.SpaceProgramming;
using log4net;

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>
    /// One datasheet: an HTML template of a project ("{Datasheet Template Location}/{projectId}/{file}.htm")
    /// filled from one item (row) of the project's database.
    /// </summary>
    public interface IDataSheet
    {
        string DatasheetFile { get; }

        string GetFilename();

        string GetProjectId();

        string GetSelectedId();

        string GetProjectDataItem(string name, string format);
    }

    /// <summary>A datasheet whose item belongs to the project's space program.</summary>
    public interface IProgramDataSheet : IDataSheet
    {
        List<RoomRequirementRelatedEntity> GetSelections(string kind);

        List<ProgramParameter> GetProgramParameters();

        string GetProgramDataItem(string type, string name, string format);

        DataTable GetProgramFFETable(string category);

        int GetProgramFFECount(string[] statuses);

        DataTable GetNumRoomsTable(string statuses, int requirementId);
    }

    /// <summary>
    /// A datasheet of any category table of the project database (the file name starts with the
    /// table name); the other kinds add what their category offers.
    /// </summary>
    public class GenericDataSheet : IDataSheet
    {
        protected static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected readonly string _databaseConnectionString;
        protected readonly string _projectConnectionString;
        protected readonly Project _project;
        protected readonly string _uniqueId;
        private DataRow _mainRow;
        private bool _mainRowRead;

        public GenericDataSheet(string databaseConnectionString, string projectConnectionString)
            : this(null, null, null, databaseConnectionString, projectConnectionString)
        {
        }

        public GenericDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString)
            : this(project, file, null, databaseConnectionString, projectConnectionString)
        {
        }

        public GenericDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString)
        {
            _project = project;
            DatasheetFile = file;
            _uniqueId = uniqueId;
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        public string DatasheetFile { get; }

        /// <summary>The table of the project database that holds this datasheet's items.</summary>
        public virtual string TableName
        {
            // The text before the first dot is the table: "Doors.INSTANCE" gives "Doors", a name
            // without a dot is used whole, and no file gives "".
            get { return (DatasheetFile ?? string.Empty).Split('.').First(); }
        }

        public string GetFilename()
        {
            // Null is returned when there is no project, no file or no template location setting.
            if (_project == null || string.IsNullOrEmpty(DatasheetFile))
            {
                return null;
            }
            var location = SystemSettingsHelper.GetSystemSetting(_databaseConnectionString, "Datasheet Template Location");
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }
            // Example: location "T", project "P1" and file "Rooms.A" give "T\P1\Rooms.A.htm" on
            // Windows.
            return Path.Combine(location, GetProjectId(), DatasheetFile + ".htm");
        }

        public string GetProjectId()
        {
            return _project?.ExternalId;
        }

        public string GetSelectedId()
        {
            return _uniqueId;
        }

        /// <summary>The selected item's row of TableName, or null.</summary>
        protected DataRow MainRow
        {
            get
            {
                // The flag, not a null check, records that the lookup ran, so a missing row is
                // cached as null too and the query runs at most once per datasheet instance.
                if (!_mainRowRead)
                {
                    _mainRowRead = true;
                    _mainRow = GetRow(TableName, "UniqueId", _uniqueId);
                }
                return _mainRow;
            }
        }

        protected DataRow GetRow(string table, string column, object value)
        {
            // A null or DBNull value returns null without querying, since "= @value" with a null
            // parameter matches no row.
            if (string.IsNullOrEmpty(table) || value == null || value == DBNull.Value)
            {
                return null;
            }
            // Closing brackets are doubled so a name holding "]" stays one quoted identifier
            // ("a]b" becomes "[a]]b]"), while the value always travels as a parameter.
            var dt = DatabaseHelper.ExecuteGetQuery(_projectConnectionString, "SELECT * FROM [" + table.Replace("]", "]]") + "] WHERE [" + column.Replace("]", "]]") + "] = @value", true,
                new Dictionary<string, object> { { "@value", value } }, false);
            return dt != null && dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>The row that the main row names in its column "{table minus s}Id" (LevelId, ModelRefId, ...).</summary>
        protected DataRow GetLinkedRow(string table, string linkColumn, string keyColumn = "UniqueId")
        {
            // Null is returned when the item has no row or no link column. The linked row is keyed
            // on UniqueId unless keyColumn says otherwise.
            var main = MainRow;
            if (main == null || !main.Table.Columns.Contains(linkColumn))
            {
                return null;
            }
            return GetRow(table, keyColumn, main[linkColumn]);
        }

        protected string GetItem(DataRow row, string itemName)
        {
            var name = DatasheetHelper.GetItemName(itemName, out string format);
            return DatasheetHelper.GetDataItem(row, name, format, GetProjectId());
        }

        public string GetItem(string itemName)
        {
            return GetItem(MainRow, itemName);
        }

        public string GetDataItem(string name, string format)
        {
            return DatasheetHelper.GetDataItem(MainRow, name, format, GetProjectId());
        }

        /// <summary>A value of the Dalrafen project (the central database's project) by property name.</summary>
        public string GetProjectDataItem(string name, string format)
        {
            if (_project == null)
            {
                // Problems are returned as text for the page instead of being thrown.
                return "[ERROR]";
            }
            // The name is trimmed and matched without case, so " externalid " finds ExternalId.
            // Only public instance properties are found.
            var property = typeof(Project).GetProperty(name.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
            {
                return "[ERROR: " + name + " does not exist]";
            }
            var value = property.GetValue(_project);
            if (value == null)
            {
                // A null property shows as an empty string.
                return string.Empty;
            }
            // A format is applied only to formattable values such as numbers and dates. A null
            // provider means the current culture.
            if (!string.IsNullOrEmpty(format) && value is IFormattable formattable)
            {
                return formattable.ToString(format, null);
            }
            return value.ToString();
        }

        public string GetProjectItem(string itemName)
        {
            // Project values come from the first row of ProjectInformation. With no row, the item
            // is read from null.
            var dt = DatabaseHelper.ExecuteGetQuery(_projectConnectionString, "SELECT * FROM ProjectInformation", true, null, false);
            return GetItem(dt != null && dt.Rows.Count > 0 ? dt.Rows[0] : null, itemName);
        }

        public string GetLevelItem(string itemName)
        {
            return GetItem(GetLinkedRow("Levels", "LevelId"), itemName);
        }

        public string GetLevelDataItem(string name, string format)
        {
            return DatasheetHelper.GetDataItem(GetLinkedRow("Levels", "LevelId"), name, format, GetProjectId());
        }

        public string GetRevitModelDataItem(string name, string format)
        {
            return DatasheetHelper.GetDataItem(GetLinkedRow("RevitModels", "ModelRefId", "Id"), name, format, GetProjectId());
        }

        /// <summary>A value of the item's row in the project's additional table "{TableName}Additional".</summary>
        public string GeAdditionalDataItem(string name, string format)
        {
            // The additional table shares the item's UniqueId as its key.
            return DatasheetHelper.GetDataItem(GetRow(TableName + "Additional", "UniqueId", _uniqueId), name, format, GetProjectId());
        }

        public string ExecutePlugin(string name, string[] args)
        {
            var main = MainRow;
            // The instance flag is set only for instance datasheets. The additional row is read
            // from "{TableName}Additional" by the same UniqueId.
            return DatasheetHelper.ExecutePlugin(name, args, TableName, TableName, _projectConnectionString, DatasheetFile, this is GenericInstanceDataSheet, main,
                GetRow(TableName + "Additional", "UniqueId", _uniqueId));
        }

        public DataTable GetCustomProcedure(string procName, string[] arguments)
        {
            try
            {
                // A failing procedure is logged and gives null, so the rest of the sheet still
                // renders.
                return DatasheetHelper.CallStoredProc(_projectConnectionString, procName, MainRow, arguments);
            }
            catch (Exception ex)
            {
                _Log.Error("GetCustomProcedure(" + procName + "): error calling stored procedure", ex);
                return null;
            }
        }

        /// <summary>
        /// Counts the rows of a table joined to the item: each condition is "Table.Column=ItemColumn".
        /// Returns -1 when a condition cannot be read.
        /// </summary>
        public int GetDataRowCount(string[] joinConditions)
        {
            // Example: {"Doors.FromRoomId=UniqueId"} counts with "SELECT COUNT(*) AS Total FROM
            // [Doors] WHERE [FromRoomId] = @p0", where @p0 is the item's UniqueId.
            var main = MainRow;
            if (main == null || joinConditions == null || joinConditions.Length == 0)
            {
                return -1;
            }
            string table = null;
            var where = new List<string>();
            var parms = new Dictionary<string, object>();
            foreach (var condition in joinConditions)
            {
                var sides = condition.Split('=');
                var target = sides[0].Trim().Split('.');
                // Every condition must have exactly one "=", a "Table.Column" left side with one
                // dot, a right side that is a column of the item's row, and the same table as the
                // earlier conditions. Any other shape gives -1.
                if (sides.Length != 2 || target.Length != 2 || !main.Table.Columns.Contains(sides[1].Trim()) || (table != null && table != target[0]))
                {
                    return -1;
                }
                table = target[0];
                // Parameter names come from the running count (@p0, @p1, ...), so each condition
                // gets its own name.
                var key = "@p" + parms.Count;
                where.Add("[" + target[1].Replace("]", "]]") + "] = " + key);
                parms.Add(key, main[sides[1].Trim()]);
            }
            // The table is set here, because the loop ran at least once and every mismatch
            // returned early.
            var dt = DatabaseHelper.ExecuteGetQuery(_projectConnectionString, "SELECT COUNT(*) AS Total FROM [" + table.Replace("]", "]]") + "] WHERE " + string.Join(" AND ", where), true, parms, false);
            return Convert.ToInt32(dt.Rows[0]["Total"]);
        }
    }

    /// <summary>A datasheet of one family instance of a category table (file name "{table}.INSTANCE...").</summary>
    public class GenericInstanceDataSheet : GenericDataSheet
    {
        public GenericInstanceDataSheet(string databaseConnectionString, string projectConnectionString) : base(databaseConnectionString, projectConnectionString) { }
        public GenericInstanceDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString) : base(project, file, databaseConnectionString, projectConnectionString) { }
        public GenericInstanceDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString) : base(project, file, uniqueId, databaseConnectionString, projectConnectionString) { }

        /// <summary>The type row of the instance, from the category's type table.</summary>
        public string GetTypeDataItem(string name, string format)
        {
            // The type table is derived from the instance table, and the type is found by the
            // instance's FamilyTypeId.
            return DatasheetHelper.GetDataItem(GetLinkedRow(DatasheetHelper.GetRelatedTableName(TableName), "FamilyTypeId"), name, format, GetProjectId());
        }
    }

    public class AreaDataSheet : GenericDataSheet
    {
        public AreaDataSheet(string databaseConnectionString, string projectConnectionString) : base(databaseConnectionString, projectConnectionString) { }
        public AreaDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString) : base(project, file, databaseConnectionString, projectConnectionString) { }
        public AreaDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString) : base(project, file, uniqueId, databaseConnectionString, projectConnectionString) { }

        public override string TableName => "Areas";

        public string GetGraphic()
        {
            return DatasheetHelper.GetAreaGraphic(_projectConnectionString, _uniqueId);
        }
    }

    public class SpaceDataSheet : GenericDataSheet
    {
        public SpaceDataSheet(string databaseConnectionString, string projectConnectionString) : base(databaseConnectionString, projectConnectionString) { }
        public SpaceDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString) : base(project, file, databaseConnectionString, projectConnectionString) { }
        public SpaceDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString) : base(project, file, uniqueId, databaseConnectionString, projectConnectionString) { }

        public override string TableName => "Spaces";

        public string GetGraphic()
        {
            return DatasheetHelper.GetSpaceGraphic(_projectConnectionString, _uniqueId);
        }
    }

    /// <summary>
    /// A datasheet of a room: its row of Rooms, and what hangs off it (spaces, level, ceiling,
    /// contents, doors, graphics, images) and the space program it meets.
    /// </summary>
    public class RoomDataSheet : GenericDataSheet, IProgramDataSheet
    {
        public RoomDataSheet(string databaseConnectionString, string projectConnectionString) : base(databaseConnectionString, projectConnectionString) { }
        public RoomDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString) : base(project, file, databaseConnectionString, projectConnectionString) { }
        public RoomDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString) : base(project, file, uniqueId, databaseConnectionString, projectConnectionString) { }

        public override string TableName => "Rooms";

        /// <summary>The program table whose row this datasheet's item is (or meets).</summary>
        protected virtual string ProgramTable => "SpaceProgramRequirement";

        public string GetRoomItem(string itemName)
        {
            return GetItem(itemName);
        }

        public string GetRoomDataItem(string name, string format)
        {
            return GetDataItem(name, format);
        }

        public bool GetRoomContainsColumn(string column)
        {
            // False when the room has no row.
            return MainRow != null && MainRow.Table.Columns.Contains(column);
        }

        public string GetCeilingItem(string itemName)
        {
            return GetItem(GetLinkedRow("Ceilings", "CeilingId"), itemName);
        }

        public string GetCeilingDataItem(string name, string format)
        {
            return DatasheetHelper.GetDataItem(GetLinkedRow("Ceilings", "CeilingId"), name, format, GetProjectId());
        }

        #region Spaces
        /// <summary>The spaces in the room: Spaces rows whose RoomId is the room's UniqueId.</summary>
        public DataRowCollection GetRelatedSpaces()
        {
            // A missing room id is sent as "" so the parameter always carries a string.
            return DatabaseHelper.ExecuteGetQuery(_projectConnectionString, "SELECT * FROM Spaces WHERE RoomId = @roomId", true,
                new Dictionary<string, object> { { "@roomId", _uniqueId ?? "" } }, false).Rows;
        }

        public DataRowCollection GetRelatedSpacesByModel(string modelName)
        {
            // Only spaces of the room whose Revit model has that name are returned.
            return DatabaseHelper.ExecuteGetQuery(_projectConnectionString,
                "SELECT s.* FROM Spaces s INNER JOIN RevitModels m ON s.ModelRefId = m.Id WHERE s.RoomId = @roomId AND m.Name = @modelName", true,
                new Dictionary<string, object> { { "@roomId", _uniqueId ?? "" }, { "@modelName", modelName } }, false).Rows;
        }

        public int GetRelatedSpaceCount()
        {
            return GetRelatedSpaces().Count;
        }

        public DataRow GetRelatedSpace()
        {
            var spaces = GetRelatedSpaces();
            return spaces.Count > 0 ? spaces[0] : null;
        }

        /// <summary>The related space of that UniqueId or Number.</summary>
        public DataRow GetRelatedSpace(string spaceId)
        {
            // The first space whose UniqueId, or Number when the table has that column, equals the
            // id wins.
            return GetRelatedSpaces().Cast<DataRow>().FirstOrDefault(r => r["UniqueId"].ToString() == spaceId
                || (r.Table.Columns.Contains("Number") && r["Number"].ToString() == spaceId));
        }

        public string GetSpaceDataItem(string name, string format, DataRow space)
        {
            return DatasheetHelper.GetDataItem(space, name, format, GetProjectId());
        }
        #endregion

        #region Rooms and contents
        /// <summary>The other rooms with the same value in that column (similar rooms).</summary>
        public DataTable GetMatchingRoomsData(string column)
        {
            if (!GetRoomContainsColumn(column))
            {
                return null;
            }
            // This room itself is excluded, and the value is sent as a parameter. Null is returned
            // when the room has no row or no such column.
            return DatabaseHelper.ExecuteGetQuery(_projectConnectionString,
                "SELECT * FROM Rooms WHERE [" + column.Replace("]", "]]") + "] = @value AND UniqueId <> @roomId", true,
                new Dictionary<string, object> { { "@value", MainRow[column] }, { "@roomId", _uniqueId } }, false);
        }

        /// <summary>
        /// The instances in the room (RoomAssociations) of the given categories, with the
        /// header columns from the instance and its type; an optional filter on the result.
        /// </summary>
        public DataTable GetRoomContentsData(string[] categories, IList<ReportHeader> headers, string filter = null)
        {
            var result = new DataTable();
            // Blank category names are skipped, and so are categories for which no instance table
            // is found.
            foreach (var category in categories.Select(c => c.Trim()).Where(c => c.Length > 0))
            {
                DatasheetHelper.GetCategoryInstAndTypeTables(_projectConnectionString, category, out string instTable, out string typeTable);
                if (string.IsNullOrEmpty(instTable))
                {
                    continue;
                }
                // The LEFT JOIN keeps instances that have no type row. Only instances linked to
                // this room through RoomAssociations are read.
                var sql = "SELECT i.*" + (string.IsNullOrEmpty(typeTable) ? "" : ", t.*") + " FROM RoomAssociations ra INNER JOIN [" + instTable.Replace("]", "]]") + "] i ON ra.Id = i.UniqueId"
                    + (string.IsNullOrEmpty(typeTable) ? "" : " LEFT JOIN [" + typeTable.Replace("]", "]]") + "] t ON i.FamilyTypeId = t.UniqueId")
                    + " WHERE ra.RoomId = @roomId";
                // Merging with MissingSchemaAction.Add widens the result by each category's
                // columns. Rows from categories lacking a column hold DBNull there.
                result.Merge(DatabaseHelper.ExecuteGetQuery(_projectConnectionString, sql, true, new Dictionary<string, object> { { "@roomId", _uniqueId } }, false), false, MissingSchemaAction.Add);
            }
            return string.IsNullOrEmpty(filter) ? result : DatasheetHelper.GetFilteredTable(result, filter);
        }

        /// <summary>The doors of the given categories that open from or to the room.</summary>
        public DataTable GetDoorContentsData(string[] categories, IList<ReportHeader> headers, string filter)
        {
            var result = new DataTable();
            foreach (var category in categories.Select(c => c.Trim()).Where(c => c.Length > 0))
            {
                DatasheetHelper.GetCategoryInstAndTypeTables(_projectConnectionString, category, out string instTable, out string typeTable);
                if (string.IsNullOrEmpty(instTable))
                {
                    continue;
                }
                var sql = "SELECT i.*" + (string.IsNullOrEmpty(typeTable) ? "" : ", t.*") + " FROM [" + instTable.Replace("]", "]]") + "] i"
                    + (string.IsNullOrEmpty(typeTable) ? "" : " LEFT JOIN [" + typeTable.Replace("]", "]]") + "] t ON i.FamilyTypeId = t.UniqueId")
                    + " WHERE i.FromRoomId = @roomId OR i.ToRoomId = @roomId";
                result.Merge(DatabaseHelper.ExecuteGetQuery(_projectConnectionString, sql, true, new Dictionary<string, object> { { "@roomId", _uniqueId } }, false), false, MissingSchemaAction.Add);
            }
            // The door filter is passed through CleanFilter first. The room contents filter is
            // used as given.
            return string.IsNullOrEmpty(filter) ? result : DatasheetHelper.GetFilteredTable(result, DatasheetHelper.CleanFilter(filter));
        }

        /// <summary>The RoomProximities rows of a room (this one when no id is given).</summary>
        public DataTable GetRoomProximities(string sourceRoomId, string field)
        {
            var dt = DatabaseHelper.ExecuteGetQuery(_projectConnectionString, "SELECT * FROM RoomProximities WHERE SourceRoomId = @roomId", true,
                new Dictionary<string, object> { { "@roomId", string.IsNullOrEmpty(sourceRoomId) ? _uniqueId : sourceRoomId } }, false);
            if (!string.IsNullOrEmpty(field) && dt.Columns.Contains(field))
            {
                // Only that column is kept, with duplicate values left in.
                return dt.DefaultView.ToTable(false, field);
            }
            return dt;
        }
        #endregion

        #region Graphics and images
        public string GetRoomGraphic(string[] instanceIds)
        {
            var svg = DatasheetHelper.GetRoomGraphic(_projectConnectionString, _uniqueId);
            if (string.IsNullOrEmpty(svg))
            {
                // Placeholder text is shown when the room has no graphic.
                return "[No Room Graphics Available]";
            }
            return DatasheetHelper.GetUpdatedRoomSVG(svg, GetMarkers(instanceIds));
        }

        private IList<LevelMarker> GetMarkers(string[] instanceIds)
        {
            // Without instance ids no markers are built.
            if (instanceIds == null || instanceIds.Length == 0)
            {
                return null;
            }
            var markers = new List<LevelMarker>();
            foreach (DataRow row in DatasheetHelper.LookupInstances(_projectConnectionString, instanceIds).Rows)
            {
                markers.Add(new LevelMarker { UniqueId = row["UniqueId"].ToString(), XPos = row["Xcoord"].ToString(), YPos = row["Ycoord"].ToString() });
            }
            return markers;
        }

        private string GetLevelGraphic()
        {
            var main = MainRow;
            // The level graphic needs both LevelId and PhaseId. An empty string here makes
            // GetLevelGraphicExists false.
            if (main == null || !main.Table.Columns.Contains("LevelId") || !main.Table.Columns.Contains("PhaseId"))
            {
                return "";
            }
            return DatasheetHelper.GetLevelGraphic(_projectConnectionString, main["LevelId"].ToString(), main["PhaseId"].ToString(), "Graphics");
        }

        public bool GetLevelGraphicExists()
        {
            return !string.IsNullOrEmpty(GetLevelGraphic());
        }

        public string SelectRoomInGraphic(bool makeLinks, string datasheetFile)
        {
            return SelectRoomInGraphic(null, makeLinks, false, datasheetFile);
        }

        /// <summary>
        /// The level graphic with this room (or the room of that number) selected and the rooms of
        /// the same name marked as similar.
        /// </summary>
        public string SelectRoomInGraphic(string roomNumberOverride, bool makeLinks, bool showPaths, string datasheetFile)
        {
            var currentRoom = _uniqueId;
            if (!string.IsNullOrEmpty(roomNumberOverride))
            {
                // The room number is looked up in Rooms. An unknown number keeps this datasheet's
                // room selected.
                currentRoom = GetRow("Rooms", "Number", roomNumberOverride)?["UniqueId"].ToString() ?? currentRoom;
            }
            // The similar rooms share this datasheet's room Name and exclude this room, even when
            // another room is selected by number.
            var similar = GetRoomContainsColumn("Name")
                ? GetMatchingRoomsData("Name").Rows.Cast<DataRow>().Select(r => r["UniqueId"].ToString()).ToList()
                : new List<string>();
            return DatasheetHelper.GetUpdatedLevelSVG(_project, GetLevelGraphic(), makeLinks, datasheetFile, currentRoom, similar);
        }

        private string GetRoomImageName(string sequence)
        {
            var main = MainRow;
            // The image key is ElementGuid when Rooms has that column, else Id. Without a room row
            // the key is empty, and the name is just the sequence.
            var key = main == null ? "" : main.Table.Columns.Contains("ElementGuid") ? main["ElementGuid"].ToString() : main["Id"].ToString();
            return sequence + key;
        }

        /// <summary>The artifact path of the room image "{sequence}{ElementGuid}.jpg" (or of recordId when given).</summary>
        public string GetRoomImageURL(string sequence, string recordId)
        {
            // A given recordId replaces the room key: sequence "Room-" with recordId "42" gives
            // "Room-42".
            var name = recordId == null ? GetRoomImageName(sequence) : sequence + recordId;
            return "/CentralAdministrator/RevitFile/GetNotifyingImage/" + GetProjectId() + "/" + GetProjectArtifactPath("_RoomImages#" + name + ".jpg");
        }

        public string GetRoomImagePath()
        {
            return GetProjectArtifactPath("_RoomImages#" + GetRoomImageName("Room-") + ".jpg");
        }

        public string GetModelImagePath()
        {
            var model = GetLinkedRow("RevitModels", "ModelRefId", "Id");
            return GetProjectArtifactPath("_ModelImages#" + (model == null ? "" : model["Name"].ToString()) + ".jpg");
        }

        public string GetProjectArtifactPath(string subfolder)
        {
            return DataSheetHTMLHelper.GetProjectArtifactPath(_project?.Name, subfolder);
        }

        /// <summary>The width in inches of a room image, from RoomImages by the room's key column.</summary>
        public double LookupRoomImageWidth(string column, string sequence)
        {
            var main = MainRow;
            if (main == null || !main.Table.Columns.Contains(column))
            {
                return 0;
            }
            var dt = DatabaseHelper.ExecuteGetQuery(_projectConnectionString, "SELECT Width FROM RoomImages WHERE RoomKey = @key AND Sequence = @sequence", true,
                new Dictionary<string, object> { { "@key", main[column].ToString() }, { "@sequence", sequence ?? "" } }, false);
            // The width is 0 when there is no room row, no such column, no RoomImages row, or a
            // null Width.
            return dt.Rows.Count > 0 && dt.Rows[0]["Width"] != DBNull.Value ? Convert.ToDouble(dt.Rows[0]["Width"]) : 0;
        }

        public string GetRoomViewerURL()
        {
            var main = MainRow;
            if (main == null || !main.Table.Columns.Contains("ElementGuid"))
            {
                return string.Empty;
            }
            return "/CentralAdministrator/Viewer/Index/" + GetProjectId() + "?elementGuid=" + main["ElementGuid"];
        }
        #endregion

        #region Space program
        /// <summary>The program rows of a kind for the project (SpaceProgram{kind}: Level, Department, RoomType, ...).</summary>
        public List<RoomRequirementRelatedEntity> GetSelections(string kind)
        {
            var list = new List<RoomRequirementRelatedEntity>();
            // Without a project nothing is queried and the list stays empty.
            if (_project == null)
            {
                return list;
            }
            try
            {
                // The kind forms the table name: "Level" reads [SpaceProgramLevel]. Query
                // failures, an unknown kind among them, are logged and leave the list empty.
                var dt = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, "SELECT Id, Name FROM [SpaceProgram" + kind.Replace("]", "]]") + "] WHERE ProjectId = @projectId ORDER BY Name", true,
                    new Dictionary<string, object> { { "@projectId", _project.Id } }, false);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new RoomRequirementRelatedEntity { Id = Convert.ToInt32(row["Id"]), Value = row["Name"].ToString() });
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetSelections(" + kind + "): no program selections", ex);
            }
            return list;
        }

        public List<ProgramParameter> GetProgramParameters()
        {
            var list = new List<ProgramParameter>();
            if (_project == null)
            {
                return list;
            }
            try
            {
                // Parameters come in Ordinal order. The inner join drops parameters whose category
                // row is absent.
                var dt = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString,
                    "SELECT p.Id, p.Name, p.DataType, p.Description, p.Range, c.Name AS ParameterCategory FROM SpaceProgramParameter p INNER JOIN SpaceProgramParameterCategory c ON p.ParametersCategoryId = c.Id WHERE p.ProjectId = @projectId ORDER BY p.Ordinal",
                    true, new Dictionary<string, object> { { "@projectId", _project.Id } }, false);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ProgramParameter
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        Name = row["Name"].ToString(),
                        DataType = row["DataType"].ToString(),
                        Description = row["Description"].ToString(),
                        Range = row["Range"].ToString(),
                        ParameterCategory = row["ParameterCategory"].ToString()
                    });
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetProgramParameters(): no program parameters", ex);
            }
            return list;
        }

        /// <summary>The program row this item is or meets: its own for program datasheets, else the requirement the room meets.</summary>
        protected virtual DataRow GetProgramRow()
        {
            var main = MainRow;
            // A room without a RequirementId column meets no program.
            if (main == null || !main.Table.Columns.Contains("RequirementId"))
            {
                return null;
            }
            return GetCentralRow(ProgramTable, "Id", main["RequirementId"]);
        }

        protected DataRow GetCentralRow(string table, string column, object value)
        {
            // A null or DBNull key returns null without querying.
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            var dt = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, "SELECT * FROM [" + table.Replace("]", "]]") + "] WHERE [" + column + "] = @value", true,
                new Dictionary<string, object> { { "@value", value } }, false);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>A value of the program row, or of the program row of that type it names ("{type}Id").</summary>
        public string GetProgramDataItem(string type, string name, string format)
        {
            var row = GetProgramRow();
            // When the program row is already of the asked type, it is used as is. Otherwise the
            // row it names in "{type}Id" is read. Example: a requirement with DepartmentId 7 and
            // type "Department" reads SpaceProgramDepartment row 7. Without that column, the
            // program row itself is read.
            if (row != null && !string.IsNullOrEmpty(type) && !ProgramTable.Equals("SpaceProgram" + type, StringComparison.OrdinalIgnoreCase)
                && row.Table.Columns.Contains(type + "Id"))
            {
                row = GetCentralRow("SpaceProgram" + type, "Id", row[type + "Id"]);
            }
            return DatasheetHelper.GetDataItem(row, name, format, GetProjectId());
        }

        private object GetProgramRoomTypeId()
        {
            var row = GetProgramRow();
            if (row == null)
            {
                return null;
            }
            // On room type datasheets the program row is the room type itself, so its own Id is
            // used. Otherwise its RoomTypeId is used, or null when that column is absent.
            return ProgramTable == "SpaceProgramRoomType" ? row["Id"] : row.Table.Columns.Contains("RoomTypeId") ? row["RoomTypeId"] : null;
        }

        /// <summary>The FFE the program's room type requires, of a category when one is given.</summary>
        public DataTable GetProgramFFETable(string category)
        {
            var roomTypeId = GetProgramRoomTypeId();
            // A DBNull RoomTypeId also means the item meets no room type.
            if (roomTypeId == null || roomTypeId == DBNull.Value)
            {
                return null;
            }
            var dt = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, "SELECT * FROM SpaceProgramRoomTypeFFERequirement WHERE RoomTypeId = @roomTypeId", true,
                new Dictionary<string, object> { { "@roomTypeId", roomTypeId } }, false);
            if (!string.IsNullOrEmpty(category) && dt.Columns.Contains("Category"))
            {
                // A quote in the category is doubled so the filter stays one literal ("Chair's"
                // becomes 'Chair''s').
                return DatasheetHelper.GetFilteredTable(dt, "Category = '" + category.Replace("'", "''") + "'");
            }
            return dt;
        }

        /// <summary>
        /// The quantity of FFE the room type requires, of those modeled ("modeled") or not
        /// ("unmodeled") when a status is given; -1 when the item meets no program room type.
        /// </summary>
        public int GetProgramFFECount(string[] statuses)
        {
            var dt = GetProgramFFETable(null);
            if (dt == null)
            {
                return -1;
            }
            // Statuses are trimmed and lowercased, and blanks are dropped. None left means every
            // row counts. Only "modeled" and "unmodeled" can match, and without an IsModeled
            // column the statuses are ignored.
            var wanted = (statuses ?? new string[0]).Select(s => s.Trim().ToLower()).Where(s => s.Length > 0).ToList();
            return dt.Rows.Cast<DataRow>()
                .Where(r => wanted.Count == 0 || !dt.Columns.Contains("IsModeled")
                    || wanted.Contains(Convert.ToBoolean(r["IsModeled"]) ? "modeled" : "unmodeled"))
                .Sum(r => dt.Columns.Contains("Quantity") ? Convert.ToInt32(r["Quantity"]) : 1);
        }

        /// <summary>The actual spaces that meet a requirement, of the given statuses ("A,B") when given.</summary>
        public DataTable GetNumRoomsTable(string statuses, int requirementId)
        {
            var dt = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, "SELECT * FROM SpaceProgramActualSpace WHERE RequirementId = @requirementId", true,
                new Dictionary<string, object> { { "@requirementId", requirementId } }, false);
            // "A, B,,C" yields A, B and C, filtered as "Status IN ('A','B','C')". Without a Status
            // column, every row is returned.
            var wanted = (statuses ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            if (wanted.Count > 0 && dt.Columns.Contains("Status"))
            {
                // Quotes inside a status are doubled so each stays one string literal in the
                // filter expression.
                return DatasheetHelper.GetFilteredTable(dt, "Status IN (" + string.Join(",", wanted.Select(s => "'" + s.Replace("'", "''") + "'")) + ")");
            }
            return dt;
        }
        #endregion
    }

    /// <summary>A datasheet of a program room type (SpaceProgramRoomType row, by Id).</summary>
    public class RoomTypeDataSheet : RoomDataSheet
    {
        public RoomTypeDataSheet(string databaseConnectionString, string projectConnectionString) : base(databaseConnectionString, projectConnectionString) { }
        public RoomTypeDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString) : base(project, file, databaseConnectionString, projectConnectionString) { }
        public RoomTypeDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString) : base(project, file, uniqueId, databaseConnectionString, projectConnectionString) { }

        protected override string ProgramTable => "SpaceProgramRoomType";

        protected override DataRow GetProgramRow()
        {
            // The selected id here is a SpaceProgramRoomType Id of the central database, not a
            // Rooms UniqueId.
            return GetCentralRow(ProgramTable, "Id", GetSelectedId());
        }
    }

    /// <summary>A datasheet of a program requirement (SpaceProgramRequirement row, by Id).</summary>
    public class RoomReqDataSheet : RoomDataSheet
    {
        public RoomReqDataSheet(string databaseConnectionString, string projectConnectionString) : base(databaseConnectionString, projectConnectionString) { }
        public RoomReqDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString) : base(project, file, databaseConnectionString, projectConnectionString) { }
        public RoomReqDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString) : base(project, file, uniqueId, databaseConnectionString, projectConnectionString) { }

        protected override DataRow GetProgramRow()
        {
            // The selected id is a SpaceProgramRequirement Id, and ProgramTable stays the
            // requirement table.
            return GetCentralRow(ProgramTable, "Id", GetSelectedId());
        }
    }

    /// <summary>A datasheet of several rooms at once: the selected id lists their UniqueIds ("a,b,c").</summary>
    public class RoomConsolidatedDataSheet : RoomDataSheet
    {
        public RoomConsolidatedDataSheet(string databaseConnectionString, string projectConnectionString) : base(databaseConnectionString, projectConnectionString) { }
        public RoomConsolidatedDataSheet(Project project, string file, string databaseConnectionString, string projectConnectionString) : base(project, file, databaseConnectionString, projectConnectionString) { }
        public RoomConsolidatedDataSheet(Project project, string file, string uniqueId, string databaseConnectionString, string projectConnectionString) : base(project, file, uniqueId, databaseConnectionString, projectConnectionString) { }

        /// <summary>The distinct values of an item over the rooms, joined by ", ".</summary>
        public string GetConsolidatedItem(string itemName)
        {
            // Ids are split on commas, blank entries dropped and each one trimmed. Each room is
            // read by its own query.
            var ids = (GetSelectedId() ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Repeated values appear once: rooms "a, b" both named "X" give "X".
            return string.Join(", ", ids.Select(id => GetItem(GetRow(TableName, "UniqueId", id.Trim()), itemName)).Distinct());
        }
    }
}
