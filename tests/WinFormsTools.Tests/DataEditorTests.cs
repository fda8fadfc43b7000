/*
 * Tests of the data editor's Controller on a live SQL Server. Each test instance makes a fresh
 * project row in SelvaTia plus two new databases, a project database with model tables and its
 * Additional database with the editable rows. It then drives the Controller through GetTables,
 * GetData, AddMissingDB, Update, GetExistingElementModels and ChangeElementRefIds, and checks the
 * results by reading the Additional tables back with plain queries.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DalrafenDataEditor;
using DalrafenDataEditor.Models;
using AdministratorConsole.Core.Models.DB.Tests;
using Db = AdministratorConsole.Core.Models.DB;
using Xunit;

namespace WinFormsTools.Tests
{
    /// <summary>
    /// 019 DalrafenDataEditor: the Controller's jobs on SelvaTia, a project database (model tables)
    /// and its additional database (editable tables) in the stand-in; SelvaTia is made from the
    /// shared mapping and seeded through it.
    /// </summary>
    [Collection("SqlServer")]
    public class DataEditorTests
    {
        /// <summary>
        /// A feedback sink that does nothing, so the Controller's status and message calls show
        /// nothing during tests.
        /// </summary>
        private class Feedback : IFeedback
        {
            public void ShowStatus(string msg) { }
            public void ShowMessage(string msg) { }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so the name and database fields below differ
        /// per test and no test sees another's tables.
        /// </summary>
        private readonly SqlServerFixture _sql;
        private readonly string _projectName;
        private readonly string _projDb;

        public DataEditorTests(SqlServerFixture sql)
        {
            _sql = sql;
            var selvaTia = _sql.ConnectionString("SelvaTia");
            // SelvaTia is created only when it is missing, so later test instances reuse the one
            // database and only add project rows to it.
            using (var dc = new Db.RevitDataContext(selvaTia))
                if (!dc.DatabaseExists()) SelvaTiaSchema.Create(selvaTia);
            _projectName = "Tower " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The "P" prefix makes the name start with a letter, which the unquoted CREATE
            // DATABASE statements below need; a hex GUID may start with a digit.
            _projDb = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var dc = new Db.RevitDataContext(selvaTia))
            {
                var project = new Db.Project { Name = _projectName, ProjectDatabase = _projDb, ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "File", Active = true };
                dc.Projects.InsertOnSubmit(project);
                dc.SubmitChanges();
                // This attribute gives Doors.Notes the display name, Combo type and choice list
                // that the first test reads back as "Notes:Door Notes:Combo:fire,acoustic".
                dc.AssetFieldAttributes.InsertOnSubmit(new Db.AssetFieldAttribute { ProjectId = project.Id, TableName = "Doors", FieldName = "Notes", GroupName = "Notes",
                    DisplayName = "Door Notes", Tooltip = "Free text", IsEditable = true, DataType = "Combo", Additional = "fire,acoustic" });
                dc.SubmitChanges();
            }
            // Both databases are created from master and must exist before the table scripts run
            // against them.
            exec("master", "CREATE DATABASE " + _projDb, "CREATE DATABASE " + _projDb + "Additional");
            // FamilyType links hash 77 to model row '1:c'. This lets an Additional row whose
            // UniqueId matches no door still find door 3 through its hash.
            exec(_projDb,
                "CREATE TABLE Doors (Id INT NOT NULL PRIMARY KEY, UniqueId NVARCHAR(100) NOT NULL, Mark NVARCHAR(50))",
                "CREATE TABLE FamilyType (UniqueId NVARCHAR(100) NOT NULL, FamilyTypeHash INT)",
                "CREATE TABLE RevitModels (Id INT NOT NULL PRIMARY KEY, Name NVARCHAR(250), Path NVARCHAR(1024))",
                "INSERT INTO RevitModels (Id, Name, Path) VALUES (1, 'Tower.rvt', '/models/Tower.rvt')",
                "INSERT INTO Doors (Id, UniqueId, Mark) VALUES (1, '1:a', 'D1'), (2, '1:b', 'D2'), (3, '1:c', 'D3'), (4, '1:d', 'D4')",
                "INSERT INTO FamilyType (UniqueId, FamilyTypeHash) VALUES ('1:c', 77)");
            // The seed rows cover three cases: '1:a' matches door 1 directly, 'old' matches door 3
            // only through hash 77, and '2:z' matches no model row at all.
            exec(_projDb + "Additional",
                "CREATE TABLE DoorsAdditional (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, UniqueId NVARCHAR(100), FamilyTypeHash INT, Notes NVARCHAR(MAX))",
                "INSERT INTO DoorsAdditional (UniqueId, FamilyTypeHash, Notes) VALUES ('1:a', NULL, 'first'), ('old', 77, 'by hash'), ('2:z', NULL, 'orphan')");
        }

        /// <summary>
        /// Runs the statements in order on one open connection. The first statement that throws
        /// stops the ones after it.
        /// </summary>
        private void exec(string db, params string[] sqls)
        {
            using (var conn = new SqlConnection(_sql.ConnectionString(db)))
            {
                conn.Open();
                foreach (var sql in sqls)
                    using (var cmd = new SqlCommand(sql, conn)) cmd.ExecuteNonQuery();
            }
        }

        private Controller controller()
        {
            var selvaTia = Controller.InitConnection(_sql.Server, false, "sa", "sa");
            // The project and Additional connection strings are made by swapping the database name
            // "SelvaTia" in the SelvaTia string, so that name must not appear anywhere else in it.
            return new Controller(new Feedback(), _projectName, _projDb, selvaTia,
                selvaTia.Replace("SelvaTia", _projDb), selvaTia.Replace("SelvaTia", _projDb + "Additional"));
        }

        [Fact]
        public void OpenAddMissingAndSave_WritesTheRowsBack()
        {
            var c = controller();
            var table = c.GetTables().Single(t => t.Name == "DoorsAdditional");
            Assert.Equal("Doors", table.RelatedName);
            Assert.Equal(DalrafenTable.TableTypeEnum.GenericInstance, table.Type);

            var data = c.GetData(table);

            Assert.Equal("Notes:Door Notes:Combo:fire,acoustic", data.FieldAttributes.Select(a => a.FieldName + ":" + a.DisplayName + ":" + a.DataType + ":" + a.Additional).Single());
            // Three stored rows load. The expected matches are '1:a' to D1 with id 1, '2:z' as
            // NoRevit, and doors '1:b' and '1:d' as NoData because no data row exists for them.
            Assert.Equal(3, data.Table.Rows.Count);
            Assert.Equal("D1:1", data.MatchDictionary["1:a"].MatchInfo);
            Assert.Equal(DataMatch.MatchTypeEnum.NoRevit, data.MatchDictionary["2:z"].MatchType);
            Assert.Equal(new[] { "1:b", "1:d" }, data.AllDataMatches.Where(m => m.MatchType == DataMatch.MatchTypeEnum.NoData).Select(m => m.UniqueId));

            c.AddMissingDB(data);
            // The data is loaded again after AddMissingDB so that the newly added '1:b' row is in
            // the table before it is edited.
            data = c.GetData(table);
            data.Table.Select("UniqueId='1:b'")[0]["Notes"] = "edited";
            c.Update(data);

            var saved = DatabaseHelper.ExecuteGetQuery(_sql.ConnectionString(_projDb + "Additional"), "SELECT UniqueId, Notes FROM DoorsAdditional", false);
            var notes = saved.Rows.Cast<System.Data.DataRow>().ToDictionary(r => r["UniqueId"].ToString(), r => r["Notes"].ToString());
            // The five keys are the three seeded rows, with 'old' now stored as '1:c', plus the
            // two NoData doors that AddMissingDB added.
            Assert.Equal(new[] { "1:a", "1:b", "1:c", "1:d", "2:z" }, notes.Keys.OrderBy(k => k));
            Assert.Equal("edited", notes["1:b"]);
            // The row matched through its FamilyTypeHash was given the model's UniqueId, saved too.
            Assert.Equal("by hash", notes["1:c"]);
        }

        // Family hashes are not unique: a second row with the hash of an earlier one, and a row
        // matched directly by the id a hash already resolved to, load with the rest.
        [Fact]
        public void RowsSharingAModelRowThroughTheirHash_LoadAndMatch()
        {
            // Two more rows are added: a direct '1:c' that points at the same door the hash
            // already reached, and 'older', which has the same hash 77 as 'old'. This brings the
            // table to five rows.
            exec(_projDb + "Additional", "INSERT INTO DoorsAdditional (UniqueId, FamilyTypeHash, Notes) VALUES ('1:c', NULL, 'direct'), ('older', 77, 'also by hash')");
            var c = controller();

            var data = c.GetData(c.GetTables().Single(t => t.Name == "DoorsAdditional"));

            Assert.Equal(5, data.Table.Rows.Count);
            Assert.Equal("D3:3", data.MatchDictionary["1:c"].MatchInfo);
            Assert.Equal(new[] { "1:b", "1:d" }, data.AllDataMatches.Where(m => m.MatchType == DataMatch.MatchTypeEnum.NoData).Select(m => m.UniqueId));
        }

        // A table without a primary key is saved through its FamilyTypeHash: a row whose hash
        // was edited is written to its stored row, not to the row holding the new hash.
        [Fact]
        public void SoftKeyTable_SavesAnEditedRowWhereItWasStored()
        {
            exec(_projDb + "Additional",
                "CREATE TABLE DoorTypesAdditional (UniqueId NVARCHAR(100), FamilyTypeHash INT, Notes NVARCHAR(MAX))",
                "INSERT INTO DoorTypesAdditional (UniqueId, FamilyTypeHash, Notes) VALUES ('t:1', 5, 'five'), ('t:2', 6, 'six')");
            var c = controller();
            var data = c.GetData(c.GetTables().Single(t => t.Name == "DoorTypesAdditional"));

            var row = data.Table.Select("UniqueId='t:1'")[0];
            // The row's hash changes from 5 to 6, the hash t:2 already holds. Update counts one
            // saved row, and t:2 keeps 'six'.
            row["FamilyTypeHash"] = 6;
            row["Notes"] = "edited";
            Assert.Equal(1, c.Update(data));

            var saved = DatabaseHelper.ExecuteGetQuery(_sql.ConnectionString(_projDb + "Additional"), "SELECT UniqueId, Notes FROM DoorTypesAdditional", false);
            Assert.Equal(new[] { "t:1=edited", "t:2=six" }, saved.Rows.Cast<System.Data.DataRow>().Select(r => r["UniqueId"] + "=" + r["Notes"]).OrderBy(x => x));
        }

        // A table without a primary key gets the model rows it lacks added and saved too.
        [Fact]
        public void SoftKeyTable_AddMissingSavesTheAddedRows()
        {
            // The model table holds t:1 and t:2, but the Additional table holds only t:1.
            // AddMissingDB therefore adds one row, for t:2.
            exec(_projDb,
                "CREATE TABLE DoorTypes (UniqueId NVARCHAR(100) NOT NULL, FamilyName NVARCHAR(100), TypeName NVARCHAR(100))",
                "INSERT INTO DoorTypes (UniqueId, FamilyName, TypeName) VALUES ('t:1', 'Single', '900'), ('t:2', 'Double', '1800')");
            exec(_projDb + "Additional",
                "CREATE TABLE DoorTypesAdditional (UniqueId NVARCHAR(100), FamilyTypeHash INT, Notes NVARCHAR(MAX))",
                "INSERT INTO DoorTypesAdditional (UniqueId, FamilyTypeHash, Notes) VALUES ('t:1', 5, 'five')");
            var c = controller();
            var data = c.GetData(c.GetTables().Single(t => t.Name == "DoorTypesAdditional"));

            Assert.Equal(1, c.AddMissingDB(data));

            var saved = DatabaseHelper.ExecuteGetQuery(_sql.ConnectionString(_projDb + "Additional"), "SELECT UniqueId FROM DoorTypesAdditional", false);
            Assert.Equal(new[] { "t:1", "t:2" }, saved.Rows.Cast<System.Data.DataRow>().Select(r => r["UniqueId"].ToString()).OrderBy(x => x));
        }

        [Fact]
        public void ResolveModels_CountsRowsPerModelAndMovesTheirReferences()
        {
            var c = controller();
            var data = c.GetData(c.GetTables().Single(t => t.Name == "DoorsAdditional"));

            var models = c.GetExistingElementModels(data);

            // The expected counts are model 1, Tower.rvt, with two rows ('1:a' and the
            // hash-matched row) and found in RevitModels, and model 2 with one row ('2:z'). Model
            // 2 is absent from RevitModels, so it is named UNKNOWN1.
            Assert.Equal(new[] { "1:Tower.rvt:2:True", "2:UNKNOWN1:1:False" },
                models.Select(m => m.ModelRefId + ":" + m.ModelName + ":" + m.ElementCount + ":" + m.ExistsInDatabase).OrderBy(x => x));

            // Moving model 2's rows to model 1 changes one row. The expected result is '2:z'
            // rewritten as '1:z', so the assertions treat the part before the colon as the model
            // reference.
            Assert.Equal(1, c.ChangeElementRefIds(data, models.Single(m => m.ModelRefId == 2), models.Single(m => m.ModelRefId == 1)));
            var ids = DatabaseHelper.ExecuteGetQueryAndReturnStrings(_sql.ConnectionString(_projDb + "Additional"), "SELECT UniqueId FROM DoorsAdditional", false);
            Assert.Contains("1:z", ids);
        }
    }
}
