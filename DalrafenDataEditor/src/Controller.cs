using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using DalrafenDataEditor.Models;

namespace DalrafenDataEditor
{
    /// <summary>Coordinates the interactions necessary to define and edit the Dalrafen Data Editor information.</summary>
    public class Controller
    {
        private IFeedback _view;
        private string _connStrSelvaTia;
        private string _connStrProject;
        private string _connStrAdditional;
        private string _projectName;
        private string _projDbName;


        private string _logFile = string.Empty;

        /// <summary>
        /// The three connection strings serve separate databases: SelvaTia for projects, settings
        /// and field attributes, the project database for model tables, and the additional database
        /// for the editable tables.
        /// </summary>
        public Controller(IFeedback view, string projectName, string projDbName, string csSelvaTia, string csProject, string csAdditional)
        {
            this._projectName = projectName;
            this._projDbName = projDbName;
            this._connStrSelvaTia = csSelvaTia;
            this._connStrProject = csProject;
            this._connStrAdditional = csAdditional;
            this._view = view;
        }

        /// <summary>Test that we connect to the specified server.</summary>
        /// <returns>The connection string that was used to connect.</returns>
        public static String InitConnection(string server, bool winAuth, string user, string pass)
        {
            // The database is always SelvaTia. Windows authentication replaces the user and
            // password pair.
            string connstr = "Server=" + server + ";Database=SelvaTia;";
            if (winAuth)
                connstr = connstr + "Trusted_Connection = True;";
            else
                connstr = connstr + "user ID=" + user + ";password=" + pass + ";";

            // Open and close the connection so that an Exception can be thrown if we aren't successful.
            using (SqlConnection conn = new SqlConnection(connstr))
            {
                conn.Open();
            }

            return connstr;
        }

        /// <summary>Get projects defined in the selected SelvaTia database.</summary>
        /// <param name="conn">The connection string to SelvaTia.</param>
        /// <returns>The list of projects.</returns>
        public static IList<Project> GetProjects(string conn)
        {
            using (var dc = new SelvaTiaDataContext(conn))
            {
                return dc.Projects.ToList();
            }
        }
                
        public static SystemSetting GetSetting(string conn, string name)
        {
            using (var dc = new SelvaTiaDataContext(conn))
            {
                // Names are compared case-insensitively. The result is null when no setting
                // matches, and the first one when several do.
                return dc.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == name.ToUpper());
            }
        }

        public static bool GetSettingBool(string conn, string name, bool defaultValue)
        {
            using (var dc = new SelvaTiaDataContext(conn))
            {
                var setting = dc.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == name.ToUpper());
                if (setting == null)
                    return defaultValue;
                else
                {
                    // Only YES or TRUE, trimmed and in any case, count as true. Any other value,
                    // including empty, gives false, and a missing setting gives the default.
                    if (setting.Value.ToUpper().Trim() == "YES" || setting.Value.ToUpper().Trim() == "TRUE" || setting.Value.ToUpper().Trim() == Boolean.TrueString.ToUpper())
                        return true;
                    else return false;
                }
            }
        }

        /// <summary>Gets a list of additional data editor tables in the database the controller was created with.</summary>
        /// <returns>A list of data tables that define additional data editor tables.</returns>
        public IList<DalrafenTable> GetTables()
        {
            // Names from the additional database include views, while names from the project
            // database come from information_schema.tables only.
            var addTables = DatabaseHelper.GetTableNamesInDatabase(_connStrAdditional, true);
            var projectTables = DatabaseHelper.GetTableNamesInDatabase(_connStrProject, false);

            // lookup the project id
            Project project = null;
            using (var dc = new SelvaTiaDataContext(this._connStrSelvaTia))
            {
                // Single throws when no project, or more than one, has this name ignoring case.
                project = dc.Projects.Single(pr => pr.Name.ToUpper() == _projectName.ToUpper());
            }

            // list of all tables
            List<DalrafenTable> tableList = new List<DalrafenTable>();
            // get the tables corresponding to the additional data tables
            foreach (var item in addTables)
            {
                var table = new DalrafenTable() { Name = item, Type = DalrafenTable.TableTypeEnum.Other, Project = project };
                tableList.Add(table);
                // Example: DoorsAdditional becomes Doors, and DoorTypesAdditional becomes
                // DoorTypes. The prefix is cut at the first ADDITIONAL found.
                if (table.Name.ToUpper().EndsWith("ADDITIONAL"))
                {
                    var relName = table.Name.Substring(0, table.Name.ToUpper().IndexOf("ADDITIONAL"));
                    // The prefix must equal a project table name exactly, including case.
                    // Otherwise the table stays Other with no RelatedName.
                    if (projectTables.Contains(relName))
                    {
                        table.RelatedName = relName;
                        if (table.RelatedName == "Rooms")
                            table.Type = DalrafenTable.TableTypeEnum.Room;
                        else
                        {
                            // TYPE is looked for in the additional table name, not the related
                            // name.
                            if (table.Name.ToUpper().Contains("TYPE"))
                                table.Type = DalrafenTable.TableTypeEnum.GenericType;
                            else table.Type = DalrafenTable.TableTypeEnum.GenericInstance;
                        }
                    }
                }
            }

            return tableList;
        }


        /// <summary>Gets the data for a particular additional data editor table.</summary>
        /// <param name="table">The table for which to retrieve information.</param>
        /// <returns>A data table object that contains the data and schema for the table.</returns>
        public DalrafenDataTable GetData(DalrafenTable table)
        {
            var cdt = new DalrafenDataTable();

            log("Retrieving additional table: " + table.Name + "...", true);

            var cmd = "Select * from " + table.Name;
            var adapter = new SqlDataAdapter(cmd, _connStrAdditional);

            
            cdt.Table = new DataTable(table.Name);
            // Data is filled first. FillSchema then supplies the primary key, AllowDBNull and
            // MaxLength that the command builder, the soft key command and defaultAnyNonNull rely
            // on.
            adapter.Fill(cdt.Table);
            cdt.Table = adapter.FillSchema(cdt.Table, SchemaType.Source);
            // Rows added here number identity keys -1, -2, ... so they never clash with the loaded
            // ones; the database assigns the real values on insert.
            foreach (DataColumn col in cdt.Table.Columns)
            {
                if (col.AutoIncrement) { col.AutoIncrementSeed = -1; col.AutoIncrementStep = -1; }
            }

            log("  => Contains UniqueId: " + cdt.Table.Columns.Contains("UniqueId"), false);
            log("  => Primary Keys: " + ((cdt.Table.PrimaryKey == null)
                                                          ? "(none)"
                                                          : cdt.Table.PrimaryKey.Length.ToString()), false);

            // Tables with neither a key nor the UniqueId and FamilyTypeHash pair, and room tables
            // without a key, get no UpdateCommand. The adapter throws when asked to save modified
            // rows of such a table.
            if (cdt.Table.PrimaryKey != null && cdt.Table.PrimaryKey.Length > 0)
            {
                foreach (var item in cdt.Table.PrimaryKey)
                    log("    -> " + item.ColumnName, false);

                SqlCommandBuilder build = new SqlCommandBuilder(adapter);
                // OverwriteChanges puts only the key columns in the WHERE clause, so a save
                // overwrites the row whatever the server holds now.
                build.ConflictOption = ConflictOption.OverwriteChanges;
                try
                {
                    adapter.UpdateCommand = build.GetUpdateCommand();
                }
                catch (Exception ex)
                {
                    // A failure leaves UpdateCommand null. The builder stays attached and may
                    // still supply commands during Update.
                    log("  => Exception in checking update command: " + ex.Message, false);
                }
            }
            else if (cdt.Table.Columns.Contains("UniqueId") &&
                cdt.Table.Columns.Contains("FamilyTypeHash") &&
                !table.Name.ToUpper().Contains("ROOM"))
            {
                // no primary key set, so we add a soft primary key using the family type hash.
                var updateCmd = DatabaseHelper.GetUpdateCommandSoftPrimary(table.Name, cdt.Table, "familytypehash");
                // Every row sharing a FamilyTypeHash value is written by one row's update. The
                // command borrows the select connection, so the adapter opens and closes it
                // itself.
                updateCmd.Connection = adapter.SelectCommand.Connection;
                adapter.UpdateCommand = updateCmd;
                // Added rows need no key: the command builder inserts them, as on the key path.
                adapter.InsertCommand = new SqlCommandBuilder(adapter).GetInsertCommand();
            }

            log("  => Update Command Created: " + (adapter.UpdateCommand != null), false);

            cdt.TableAdapter = adapter;


            // RelatedName is set only for ...Additional tables whose prefix names a project table.
            if (table.RelatedName != null)
            {
                log("Retrieving original table", true);
                cdt.OriginalTable = DatabaseHelper.ExecuteGetQuery(_connStrProject, "select * from " + table.RelatedName, false, null);
                if (cdt.OriginalTable != null)
                {
                    cdt.OriginalTable.TableName = table.RelatedName;
                }
            }

            using (var dc = new SelvaTiaDataContext(this._connStrSelvaTia))
            {
                log("Retrieving Asset Field Attributes", true);
                //  Retrieve all  asset field attributes for the given project and table (type)
                cdt.FieldAttributes = dc.AssetFieldAttributes.Where(a => a.ProjectId == table.Project.Id && a.TableName == table.RelatedName).ToList();
            }

            // setup compare and fix mechanism.
            if (cdt.Table.Columns.Contains("UniqueId") && cdt.OriginalTable != null)
            {
                // hide the "UniqueId" column from appearing in the grid.
                cdt.Table.Columns["UniqueId"].ColumnMapping = MappingType.Hidden;
                if (cdt.Table.Columns.Contains("FamilyTypeHash"))
                {
                    cdt.Table.Columns["FamilyTypeHash"].ColumnMapping = MappingType.Hidden;
                }

                log("Determining matches between the tables.", true);
                // Matching can rewrite UniqueId in rows found by family hash. Those rows become
                // Modified, and the next Update saves the new ids.
                buildMatchData(cdt);
            }

            // The look and feel table is optional, and its name must match exactly, including
            // case.
            if (DatabaseHelper.GetTableNamesInDatabase(_connStrAdditional, false).Contains("EditorLookAndFeel"))
            {
                var lookAndFeel = DatabaseHelper.ExecuteGetQuery(_connStrAdditional, "Select * From EditorLookAndFeel", false, null);
                if (lookAndFeel != null)
                {
                    var laf = lookAndFeel.Select("TableName='" + table.Name + "'");
                    // Only the first row for this table name is used.
                    if (laf.Length > 0) cdt.LookAndFeel = laf[0];
                }
            }

            return cdt;
        }

        /// <summary>Runs a lookup query and returns an array of string objects.</summary>
        /// <param name="query">The SQL query to execute.</param>
        /// <returns>An array of string objects where each line is the concatenated result of the query.</returns>
        public string[] LookupData(string query, bool includeEmptyFirst)
        {
            // The %DATABASE% placeholder is replaced case-sensitively with the project database
            // name.
            var cmd = query.Replace("%DATABASE%", this._projDbName);

            var ret = DatabaseHelper.ExecuteGetQueryAndReturnStrings(_connStrProject, cmd, true);
            if (includeEmptyFirst)
            {
                // The empty entry at index 0 gives the lookup a blank choice.
                ret.Insert(0, string.Empty);
            }

            return ret.ToArray();
        }

        /// <summary>Updates the underlying tables with new data.</summary>
        /// <param name="cdt">The Dalrafen Data Table object that should have its updates committed to the server.</param>
        /// <returns>The number of rows affected.</returns>
        public int Update(DalrafenDataTable cdt)
        {
            log("Updating: " + cdt.Table.TableName, true);
            // Insert and Delete usually log as null when they come from the command builder,
            // because it supplies them only while Update runs.
            documentCommands(cdt.TableAdapter);
            var ret = cdt.TableAdapter.Update(cdt.Table);

            log("Updated: " + cdt.Table.TableName + ": " + ret + " row(s).", true);
            return ret;
        }

        /// <summary>Reruns the query for the source then merges it into the local table.</summary>
        /// <param name="cdt">The data table object to merge into.</param>
        public void ReMerge(DalrafenDataTable cdt, bool preserveChanges)
        {
            log("re-querying source table: " + cdt.Table.TableName, true);
            var dt = DatabaseHelper.ExecuteGetQuery(_connStrAdditional, "select * from [" + cdt.Table.TableName + "]", true, null);
            log("merging data...", true);
            // Merge pairs rows by primary key, and rows from a table without a key are appended.
            // With preserveChanges, local edits survive. Columns absent locally are dropped.
            cdt.Table.Merge(dt, preserveChanges, MissingSchemaAction.Ignore);
            log("merge completed.", true);
        }

        /// <summary>Adds any entries that exist in the original table that do not exist in the additional data table.
        /// See: <see cref="buildMatchData"/>.</summary>
        /// <param name="cdt">The data table object to update.</param>
        public int AddMissingDB(DalrafenDataTable cdt)
        {
            // Only NoData entries are added, meaning rows in the model table with no additional
            // row.
            foreach (var item in cdt.AllDataMatches)
            {
                if (item.MatchType == DataMatch.MatchTypeEnum.NoData)
                {
                    var row = cdt.Table.NewRow();
                    row["UniqueId"] = item.UniqueId;
                    // Only DateTime, Boolean and int columns get defaults, so other non-null
                    // columns are left empty.
                    defaultAnyNonNull(cdt, row);

                    cdt.Table.Rows.Add(row);
                }
            }
            _view.ShowStatus("Submitting Update");
            // This saves every pending change, including UniqueIds rewritten during matching.
            return cdt.TableAdapter.Update(cdt.Table);
        }

        public IList<ElementModel> GetExistingElementModels(DalrafenDataTable cdt)
        {
            if (!cdt.Table.Columns.Contains("UniqueId"))
                throw new ApplicationException("Unable to resolve issues because there is no UniqueId column.");

            var models = DatabaseHelper.ExecuteGetQuery(_connStrProject, "select * from RevitModels", false, null);
            var counts = new Dictionary<int, int>();
            int n = 0;
            foreach (DataRow r in cdt.Table.Rows)
            {
                // UniqueId is expected as modelRefId:rest. For example, 12:abc counts toward model
                // 12. Values without a colon or a numeric prefix are ignored.
                var parts = r["UniqueId"].ToString().Split(':');
                if (parts.Length > 1)
                {
                    if (int.TryParse(parts[0], out n))
                    {
                        if (!counts.ContainsKey(n)) counts.Add(n, 0);
                        counts[n]++;
                    }
                }
            }

            IList<RevitServerModel> svrModels = null;

            using (var dc = new SelvaTiaDataContext(this._connStrSelvaTia))
            {
                var project = dc.Projects.Single(pr => pr.Name.ToUpper() == this._projectName.ToUpper());
                svrModels = dc.RevitServerModels.Where(m => m.ProjectId == project.Id).ToList();
            }

            var unknownCount = 0;
            var list = new List<ElementModel>();
            foreach(var item in counts)
            {
                var em = new ElementModel() { ModelRefId = item.Key, ElementCount = item.Value };
                list.Add(em);
                var found = false;
                foreach (DataRow r in models.Rows)
                {
                    if (((int)r["Id"]) == item.Key)
                    {
                        found = true;
                        em.ModelName = r["Name"].ToString();
                        em.ExistsInDatabase = true;
                        break;
                    }
                }

                if (!found)
                {
                    unknownCount++;
                    // Unknown models are named UNKNOWN1, UNKNOWN2 and so on, in dictionary order.
                    em.ModelName = "UNKNOWN" + unknownCount.ToString();
                    em.ExistsInDatabase = false;
                }

                // This match ignores case and uses the path ending. For example, Tower.rvt matches
                // both \srv\Tower.rvt and \srv\OldTower.rvt.
                em.ExistsInProject = svrModels.Any(m => m.Path.ToUpper().EndsWith(em.ModelName.ToUpper()));
            }

            // also, add in any models that don't have references.
            foreach (DataRow r in models.Rows)
            {
                var id = (int)r["Id"];

                if (!list.Any(m => m.ModelRefId == id))
                {
                    // Unreferenced models are named by the file part of Path, where referenced
                    // ones use the Name column.
                    var name = r["Path"].ToString();
                    var i = name.LastIndexOfAny(new char[] { '/', '\\' });
                    if (i >= 0) name = name.Substring(i + 1);
                    var el = new ElementModel() { ModelRefId = id, ModelName = name, ElementCount = 0, ExistsInDatabase = true };
                    el.ExistsInProject = svrModels.Any(m => m.Path.ToUpper().EndsWith(el.ModelName.ToUpper()));
                    list.Add(el);
                }
            }

            foreach (var mod in svrModels)
            {
                var name = mod.Path;
                var i = name.LastIndexOfAny(new char[] { '/', '\\' });
                if (i >= 0) name = name.Substring(i + 1);
                // Server models with no entry of the same name, compared case-sensitively, are
                // added with ModelRefId -1.
                if (!list.Any(m => m.ModelName == name))
                {
                    var el = new ElementModel() { ModelRefId = -1, ElementCount = 0, ExistsInDatabase = false, ExistsInProject = true, ModelName = name };

                    list.Add(el);
                }
            }

            return list;


        }

        public int ChangeElementRefIds(DalrafenDataTable cdt, ElementModel from, ElementModel to)
        {
            // For example, moving 12 to 15 turns 12:abc into 15:abc. Only values starting with 12:
            // are touched. This writes straight to the database, so the loaded table is unchanged
            // until reloaded.
            var cmd = "Update [" + cdt.Table.TableName + "] SET UniqueId=" + 
                "REPLACE(UniqueId,'" + from.ModelRefId.ToString() + ":','" + to.ModelRefId.ToString() +
                ":') WHERE UniqueId LIKE '" + from.ModelRefId.ToString() + ":%'";
            return DatabaseHelper.ExecuteUpdateQuery(_connStrAdditional, cmd, false, null);
        }

        #region Private methods

        /// <summary>Builds the list of data matches between the original table and the additional data table,
        /// including the missing IDs and the unmatched IDs.</summary>
        /// <param name="cdt">The data table object; its original table name is used to determine which field should represent
        /// the human readable portion of the data (id, mark, name, etc.)</param>
        /// <remarks>Note that it is the human readable for the table data that we include.  This provides 
        /// the mechanism to help identify and determine what human readable information we should display
        /// to the user for the given number or names.</remarks>
        private void buildMatchData(DalrafenDataTable cdt)
        {
            var dataIDs = new Dictionary<string, DataRow>();
            var allMatches = new List<DataMatch>();
            var matchLookup = new Dictionary<string, DataMatch>();

            // Hash lookups always use the project's FamilyType table, whatever the related table
            // is.
            var refDataTable = DatabaseHelper.ExecuteGetQuery(_connStrProject, "SELECT * FROM FamilyType", false, null);

            // setup:
            //  create a dictionary of the original table data
            foreach (DataRow r in cdt.OriginalTable.Rows)
            {
                // Add throws if the model table repeats a UniqueId. DBNull becomes an empty key.
                dataIDs.Add(r["UniqueId"].ToString(), r);
            }

            // loop over the existing additional table (our editable data)
            foreach (DataRow r in cdt.Table.Rows)
            {
                // get the unique ID of the row
                var uniqueId = r["UniqueId"].ToString();

                // find the data in the original table
                if (dataIDs.ContainsKey(uniqueId))
                {
                    var match = makeMatch(cdt.OriginalTable.TableName, uniqueId, dataIDs[uniqueId]);
                    allMatches.Add(match);
                    // An id already matched through an earlier row's hash keeps one lookup entry.
                    matchLookup[uniqueId] = match;
                }
                else
                {
                    // A.  If there is a family hash, then we need to see if there is a family-hash match.
                    // B.  If there is one, the unique id is taken from the matching family type.
                    // C.  If there is no family hash, report it as no match.

                    int? familyHash = null;
                    // The FamilyTypeHash column must exist whenever a row has no direct match, or
                    // the indexer throws.
                    if (r["FamilyTypeHash"] != null && r["FamilyTypeHash"] != DBNull.Value)
                        familyHash = (int?)r["FamilyTypeHash"];

                    // A hash of -1 is treated like no hash, so the row is reported as NoRevit.
                    if (familyHash.HasValue && familyHash.Value != -1)
                    {
                        // try found by family has
                        var famRows = refDataTable.Select("FamilyTypeHash=" + familyHash.Value.ToString());
                        // When no FamilyType row has this hash, the row gets no match entry of any
                        // kind.
                        if (famRows.Length > 0)
                        {
                            // FAMILY HASHES ARE NOT UNIQUE! 
                            // and a family will likely appear in various models,
                            // so we need to take the original row from our name table,
                            // not the actual reference (which may be for another model mismatch)
                            r["UniqueId"] = famRows[0]["UniqueId"];
                            // The first FamilyType row with the hash supplies the id, and the
                            // assignment marks the row Modified.
                            uniqueId = r["UniqueId"].ToString();
                            var typeRows = cdt.OriginalTable.Select("UniqueId='" + uniqueId + "'");

                            if (typeRows.Length > 0)
                            {
                                var match = makeMatch(cdt.OriginalTable.TableName, uniqueId, typeRows[0]);
                                allMatches.Add(match);
                                // An id already matched by an earlier row keeps one lookup entry.
                                matchLookup[uniqueId] = match;
                            }
                            else
                            {
                                log("Weird mismatch - did not find an original entry for UniqueId: " + uniqueId, false);
                            }
                        }
                    }
                    else
                    {
                        // NoRevit means the additional row has no model counterpart.
                        var noMatch = new DataMatch() { MatchType = DataMatch.MatchTypeEnum.NoRevit, UniqueId = uniqueId, MatchInfo = "(No Match)" };
                        allMatches.Add(noMatch);
                        // Empty ids are not recorded, so several unmatched rows without ids can
                        // coexist.
                        if (!String.IsNullOrEmpty(uniqueId))
                        {
                            matchLookup[uniqueId] = noMatch;
                        }
                    }
                }
            }

            // now loop over the original table to see if there
            // are any missing UniqueIds
            foreach(DataRow r in cdt.OriginalTable.Rows)
            {
                var uniqueId = r["UniqueId"].ToString();
                // Model rows reached neither directly nor through a hash become NoData, which
                // AddMissingDB then inserts.
                if (!matchLookup.ContainsKey(uniqueId))
                {
                    var noMatch = new DataMatch() { MatchType = DataMatch.MatchTypeEnum.NoData, UniqueId = uniqueId, MatchInfo = "(No Match)" };
                    allMatches.Add(noMatch);
                }
            }
            
            cdt.AllDataMatches = allMatches;
            cdt.MatchDictionary = matchLookup;
        }


        /// <summary>Makes a match object given the original table and row from that table.</summary>
        /// <param name="originalTable">the original table name.</param>
        /// <param name="uniqueId">The unique id of the row to do the match for.</param>
        /// <param name="row">The data row from the original table.</param>
        /// <returns>A DataMatch object.</returns>
        private DataMatch makeMatch(string originalTable, string uniqueId, DataRow row)
        {
            var match = new DataMatch() { MatchType = DataMatch.MatchTypeEnum.Matched, UniqueId = uniqueId };
            // MatchInfo formats: Rooms gives Number:Name such as 101:Lobby, type tables give
            // FamilyName:TypeName, and others give Mark:Id. Each column must exist.
            if (originalTable == "Rooms")
            {
                match.MatchInfo = row["Number"].ToString() + ":" + row["Name"].ToString();
            }
            else if (originalTable.ToUpper().Contains("TYPE"))
            {
                match.MatchInfo = row["FamilyName"].ToString() + ":" + row["TypeName"].ToString();
            }
            else
            {
                match.MatchInfo = row["Mark"].ToString() + ":" + row["Id"].ToString();
            }
            return match;
        }

        
        /// <summary>Defaults any columns that do not allow null for the given table.</summary>
        /// <param name="cdt">The dalrafen data table object</param>
        /// <param name="dr">The data table row to fill in.</param>
        private void defaultAnyNonNull(DalrafenDataTable cdt, DataRow dr)
        {
            foreach (DataColumn col in cdt.Table.Columns)
            {
                // UniqueId is skipped because the caller sets it, and auto-increment keys
                // because the table numbers them.
                if (col.ColumnName != "UniqueId" && !col.AutoIncrement)
                {
                    if (!col.AllowDBNull)
                    {
                        if (col.DataType == typeof(DateTime)) dr[col] = DateTime.Now;
                        else if (col.DataType == typeof(Boolean)) dr[col] = false;
                        else if (col.DataType == typeof(int)) dr[col] = 0;
                        else log("Unable to determine what to do about null value in column: " + col.ColumnName + " Type: " + col.DataType.FullName, false);
                    }
                }
            }
        }

        private void log(string msg, bool toUI)
        {
            if (String.IsNullOrEmpty(_logFile))
            {
                // The file name is fixed at the first call. For example, 09:05 gives ...0905.log,
                // and hh is a 12-hour clock, so 21:05 the same day appends to that same file.
                _logFile = Path.Combine(Path.GetTempPath(), "DalrafenDataEditor" + DateTime.Now.ToString("yyyyMMddhhmm") + ".log");
            }
          
            File.AppendAllText(this._logFile, msg + Environment.NewLine);

            // Every message goes to the file, and only toUI messages also reach the status
            // display.
            if (toUI && _view != null)
            {
                _view.ShowStatus(msg);
            }
        }

        private void documentCommands(SqlDataAdapter adapter)
        {
            documentCommand("Insert", adapter.InsertCommand);
            documentCommand("Update", adapter.UpdateCommand);
            documentCommand("Delete", adapter.DeleteCommand);
        }

        private void documentCommand(string name, SqlCommand cmd)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("  => " + name + ": ");
            if (cmd == null)
            {
                sb.AppendLine("(command is null)");
            }
            else
            {
                sb.Append(cmd.CommandText);
                sb.Append(" ");
                foreach (SqlParameter sq in cmd.Parameters)
                {
                    if (sq.Value != null)
                    {
                        if (sq.Value is string)
                        {
                            // Values are spliced into the logged text only, and the command is
                            // unchanged. Null values leave the parameter name in place.
                            sb.Replace(sq.ParameterName, String.Format("'{0}'", sq.Value));
                        }
                        else
                        {
                            sb.Replace(sq.ParameterName, sq.Value.ToString());
                        }
                    }
                }
            }

            log(sb.ToString(), false);
        }

        #endregion
    }
}
