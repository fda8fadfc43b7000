// Stand-in for SQL Server's engine: one client connection's databases, each a SQLite file
// "<name>.db" in the data folder; runs the translated statements and writes TDS results.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SQLitePCL;

namespace SqlServerStandIn
{
    internal sealed partial class SqlSession : IDisposable
    {
        private readonly string _folder;
        private sqlite3 _db;
        private string _loginDatabase;
        private bool _noCount;
        private bool _formatOnly;       // SET FMTONLY ON: column metadata only
        private bool _browse;           // SET NO_BROWSETABLE ON: base tables and key columns too
        private bool _inTransaction;
        private readonly Dictionary<string, string> _attached = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal string Database { get; private set; }
        private static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";

        internal SqlSession(string folder)
        {
            _folder = folder;
            _spid = System.Threading.Interlocked.Increment(ref _lastSpid);
            Sessions[this] = _spid;
        }

        // ------------------------------------------------------------ databases

        private string FileOf(string database)
        {
            if (string.IsNullOrEmpty(database) || database.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            foreach (var file in Directory.GetFiles(_folder, "*.db"))
                if (Path.GetFileNameWithoutExtension(file).Equals(database, StringComparison.OrdinalIgnoreCase))
                    return file;
            return null;
        }

        internal string Login(string database)
        {
            if (string.IsNullOrEmpty(database))
                database = "master";
            var file = FileOf(database);
            if (file == null)
                return "Cannot open database \"" + database + "\" requested by the login. The login failed.";
            Open(file);
            _loginDatabase = Database;
            return null;
        }

        private void Open(string file)
        {
            Close();
            Check(raw.sqlite3_open(file, out _db));
            // Waits for a lock give up after 30 seconds with a busy error, unlike SQL Server,
            // whose default LOCK_TIMEOUT of -1 waits without limit.
            raw.sqlite3_busy_timeout(_db, 30000);
            Database = Path.GetFileNameWithoutExtension(file);
            _attached.Clear();
            SqlFunctions.Register(_db);
            Exec("PRAGMA journal_mode=WAL");
            foreach (var view in SystemViews)
                Exec(view.Replace("{db}", Database.Replace("'", "''")));
        }

        private void Close()
        {
            if (_db == null) return;
            if (_inTransaction) { Exec("ROLLBACK"); _inTransaction = false; }
            raw.sqlite3_close_v2(_db);
            _db = null;
        }

        public void Dispose()
        {
            Sessions.TryRemove(this, out _);
            Close();
        }

        internal void ResetConnection()
        {
            try { Reset(); }
            catch (SqlError) { }
        }

        /// <summary>
        /// Temporary tables, including #temp tables, survive a reset here while the login database
        /// is still the current one, unlike SQL Server, where sp_reset_connection drops the
        /// session's temporary tables.
        /// </summary>
        private void Reset()
        {
            if (_inTransaction) { Exec("ROLLBACK"); _inTransaction = false; }
            _noCount = false;
            if (_loginDatabase != null && Database != _loginDatabase)
            {
                var file = FileOf(_loginDatabase);
                if (file != null) Open(file);
            }
        }

        internal string Transaction(string verb)
        {
            try
            {
                if (verb == "BEGIN")
                {
                    // BEGIN IMMEDIATE takes the write lock of the whole database file, so only one
                    // session at a time can be inside a transaction. A nested BEGIN does not nest:
                    // the first COMMIT or ROLLBACK ends everything. SQL Server counts @@TRANCOUNT
                    // and commits only at the outermost COMMIT.
                    if (!_inTransaction) Exec("BEGIN IMMEDIATE");
                    _inTransaction = true;
                }
                else
                {
                    if (_inTransaction) Exec(verb);
                    _inTransaction = false;
                }
                return null;
            }
            catch (SqlError e) { return e.Message; }
        }

        private string AttachDatabase(string name)
        {
            if (_attached.TryGetValue(name, out var schema))
                return schema;
            var file = FileOf(name);
            if (file == null)
                throw new SqlError(208, "Invalid object name: database '" + name + "' does not exist.");
            schema = Path.GetFileNameWithoutExtension(file);
            Exec("ATTACH DATABASE '" + file.Replace("'", "''") + "' AS \"" + schema + "\"");
            _attached[name] = schema;
            return schema;
        }

        /// <summary>
        /// These catalog views put every table and view in schema dbo with schema_id 1 and take
        /// object_id from the SQLite rowid. They report any integer primary key column as an
        /// identity column, while SQL Server marks only columns declared IDENTITY.
        /// </summary>
        private static readonly string[] SystemViews =
        {
            "CREATE TEMP VIEW sys_tables AS SELECT name, rowid AS object_id, 1 AS schema_id, 'U' AS type, 'USER_TABLE' AS type_desc FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'",
            "CREATE TEMP VIEW sys_views AS SELECT name, rowid AS object_id, 1 AS schema_id, 'V' AS type FROM main.sqlite_master WHERE type = 'view'",
            "CREATE TEMP VIEW sys_objects AS SELECT name, rowid AS object_id, 1 AS schema_id, CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS type FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%'",
            "CREATE TEMP VIEW sys_schemas AS SELECT 'dbo' AS name, 1 AS schema_id",
            "CREATE TEMP VIEW sys_columns AS SELECT m.rowid AS object_id, p.name AS name, p.cid + 1 AS column_id, p.type AS type_name, CASE p.\"notnull\" WHEN 1 THEN 0 ELSE 1 END AS is_nullable, CASE WHEN p.pk > 0 AND lower(p.type) = 'integer' THEN 1 ELSE 0 END AS is_identity FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND m.name NOT LIKE 'sqlite%'",
            "CREATE TEMP VIEW sys_foreign_keys AS SELECT DISTINCT m.rowid * 1000 + f.id AS object_id, 'FK_' || m.name || '_' || f.\"table\" AS name, m.rowid AS parent_object_id, (SELECT r.rowid FROM main.sqlite_master r WHERE r.name = f.\"table\" COLLATE NOCASE) AS referenced_object_id FROM main.sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table'",
            "CREATE TEMP VIEW sys_foreign_key_columns AS SELECT m.rowid * 1000 + f.id AS constraint_object_id, f.seq + 1 AS constraint_column_id, m.rowid AS parent_object_id, (SELECT p.cid + 1 FROM pragma_table_info(m.name) p WHERE p.name = f.\"from\" COLLATE NOCASE) AS parent_column_id, (SELECT r.rowid FROM main.sqlite_master r WHERE r.name = f.\"table\" COLLATE NOCASE) AS referenced_object_id, (SELECT p.cid + 1 FROM pragma_table_info(f.\"table\") p WHERE p.name = f.\"to\" COLLATE NOCASE OR (f.\"to\" IS NULL AND p.pk = f.seq + 1)) AS referenced_column_id FROM main.sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table'",
            "CREATE TEMP VIEW sys_indexes AS SELECT i.name AS name, m.rowid AS object_id, i.\"unique\" AS is_unique, CASE i.origin WHEN 'pk' THEN 1 ELSE 0 END AS is_primary_key FROM main.sqlite_master m JOIN pragma_index_list(m.name) i WHERE m.type = 'table'",
            "CREATE TEMP VIEW information_schema_tables AS SELECT '{db}' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%'",
            "CREATE TEMP VIEW information_schema_views AS SELECT '{db}' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, sql AS VIEW_DEFINITION FROM main.sqlite_master WHERE type = 'view'",
            "CREATE TEMP VIEW information_schema_columns AS SELECT '{db}' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE p.\"notnull\" WHEN 1 THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, lower(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END) AS DATA_TYPE, CASE WHEN instr(p.type, '(') > 0 THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) END AS CHARACTER_MAXIMUM_LENGTH FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND m.name NOT LIKE 'sqlite%'",
            "CREATE TEMP TABLE sys_databases (name NVARCHAR(128) COLLATE NOCASE, database_id INT, dbid SMALLINT, state TINYINT, state_desc NVARCHAR(60), create_date DATETIME)",
            "CREATE TEMP TABLE sys_master_files (database_id INT, file_id INT, name NVARCHAR(128) COLLATE NOCASE, physical_name NVARCHAR(260), type TINYINT, size INT)",
            "CREATE TEMP TABLE sysprocesses (spid SMALLINT, status NCHAR(30), blocked SMALLINT, dbid SMALLINT)",
        };

        // ------------------------------------------------------------ batches

        private sealed class Run
        {
            internal TokenWriter W;
            internal Dictionary<string, object> Vars;
            internal bool Rpc;
            internal HashSet<string> Tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);   // DECLARE @v TABLE: temp table "#v"
        }

        private sealed class StopBatch : Exception { }

        internal void Execute(string sql, Dictionary<string, object> vars, TokenWriter w, bool rpc)
        {
            var run = new Run { W = w, Vars = vars, Rpc = rpc };
            if (Trace)
                Console.WriteLine("[" + Database + "] " + sql);
            bool failed = false;
            try
            {
                if (_db == null)
                    throw new SqlError(4060, "Not logged in.");
                if (!CreateProcedure(sql, run))
                    foreach (var statement in TSql.Split(TSql.Tokenize(sql)))
                        RunStatement(statement, run);
            }
            catch (SqlError e)
            {
                // Any error here ends the whole batch, while SQL Server ends only the failing
                // statement for most errors, such as a duplicate key, and goes on with the rest of
                // the batch.
                if (Trace) Console.WriteLine("  error " + e.Number + ": " + e.Message);
                w.Error(e.Number, e.Message, e.Class);
                failed = true;
            }
            catch (StopBatch) { }
            catch (Exception e)
            {
                w.Error(50000, e.GetType().Name + ": " + e.Message, 16);
                failed = true;
            }
            foreach (var table in run.Tables)
                Exec("DROP TABLE IF EXISTS temp." + new Tok(TokKind.Name, "#" + table.Substring(1)).Sql(), quiet: true);
            if (rpc)
            {
                w.ReturnStatus(failed ? -6 : 0);
                w.Done(0xFE, failed ? 0x02 : 0, 0, 0);
            }
            else
                w.Done(0xFD, failed ? 0x02 : 0, 0, 0);
        }

        private void RunStatement(Statement s, Run run)
        {
            if (s.Block != null)
            {
                foreach (var inner in s.Block)
                    RunStatement(inner, run);
                return;
            }
            if (s.Condition != null)
            {
                var cond = new List<Tok>();
                cond.AddRange(TSql.Tokenize("SELECT CASE WHEN "));
                cond.AddRange(s.Condition);
                cond.AddRange(TSql.Tokenize(" THEN 1 ELSE 0 END"));
                var value = Scalar(Translate(cond, out _), run);
                var branch = Convert.ToInt64(value ?? 0L) == 1 ? s.Then : s.Else;
                if (branch != null)
                    RunStatement(branch, run);
                return;
            }
            if (s.Tokens.Count > 0)
                RunSimple(s.Tokens, run);
        }

        private List<Tok> Translate(List<Tok> tokens, out Translator tr)
        {
            tr = new Translator { Database = Database, Attach = AttachDatabase, ColumnDeclaration = ColumnDeclaration };
            return tr.Translate(tokens);
        }

        private static string Word(List<Tok> t, int n)
        {
            int seen = 0;
            foreach (var tok in t)
            {
                if (tok.Kind == TokKind.Space) continue;
                if (seen++ == n) return tok.Kind == TokKind.Word ? tok.Text.ToUpperInvariant() : tok.Text;
            }
            return "";
        }

        private static List<Tok> Significant(List<Tok> t) => t.Where(x => x.Kind != TokKind.Space).ToList();

        private void RunSimple(List<Tok> t, Run run)
        {
            if (run.Tables.Count > 0)
                t = t.Select(x => x.Kind == TokKind.Var && run.Tables.Contains(x.Text) ? new Tok(TokKind.Name, "#" + x.Text.Substring(1)) : x).ToList();
            string w0 = Word(t, 0), w1 = Word(t, 1);
            switch (w0)
            {
                case "MERGE":
                    Merge(t, run);
                    return;
                case "USE":
                    UseDatabase(Significant(t)[1].Text, run);
                    return;
                case "CREATE":
                    if (w1 == "DATABASE") { CreateDatabase(Significant(t)[2].Text); Done(run, 0, -1); return; }
                    // CREATE SCHEMA, DROP SCHEMA and ALTER DATABASE only write DONE and change
                    // nothing; SQL Server creates, drops or alters the object.
                    if (w1 == "SCHEMA") { Done(run, 0, -1); return; }
                    if (w1 == "TABLE")
                    {
                        var ddl = new Translator { Database = Database, Attach = AttachDatabase };
                        RunSql(ddl.CreateTable(ddl.Names(t)), run, null);
                        return;
                    }
                    if (w1 == "INDEX" || w1 == "UNIQUE" || w1 == "CLUSTERED" || w1 == "NONCLUSTERED") { CreateIndex(t, run); return; }
                    if (w1 == "VIEW") break;
                    throw new SqlError(156, "The stand-in does not support CREATE " + w1 + ".");
                case "DROP":
                    if (w1 == "DATABASE") { DropDatabase(Significant(t).Last().Text); Done(run, 0, -1); return; }
                    if (w1 == "INDEX") { DropIndex(t, run); return; }
                    if (w1 == "TABLE" || w1 == "VIEW")
                    {
                        var sig = Significant(Translate(t, out _));
                        bool ifExists = sig.Count > 3 && sig[2].Is("IF");
                        var names = sig.Skip(ifExists ? 4 : 2).ToList();
                        var one = new List<Tok>();
                        foreach (var tok in names.Append(new Tok(TokKind.Punct, ",")))
                        {
                            if (tok.IsP(","))
                            {
                                RunSql(TSql.Tokenize("DROP " + w1 + (ifExists ? " IF EXISTS " : " ") + TSql.Render(one)), run, null);
                                one.Clear();
                            }
                            else one.Add(tok);
                        }
                        return;
                    }
                    if (w1 == "SCHEMA") { Done(run, 0, -1); return; }
                    throw new SqlError(156, "The stand-in does not support DROP " + w1 + ".");
                case "ALTER":
                    if (w1 == "TABLE") { AlterTable(t, run); return; }
                    if (w1 == "DATABASE") { Done(run, 0, -1); return; }
                    throw new SqlError(156, "The stand-in does not support ALTER " + w1 + ".");
                case "TRUNCATE":
                {
                    var name = TSql.Render(Significant(Translate(t, out _)).Skip(2));
                    RunSql(TSql.Tokenize("DELETE FROM " + name), run, null, countRows: false);
                    Exec("DELETE FROM sqlite_sequence WHERE name = '" + name.Trim('"').Replace("'", "''") + "'", quiet: true);
                    return;
                }
                case "BACKUP":
                    if (w1 == "DATABASE") { Backup(t, run); return; }
                    break;
                case "SET":
                    SetStatement(t, run);
                    return;
                case "DECLARE":
                    Declare(t, run);
                    return;
                // PRINT sends no message and GRANT changes no permission, and neither writes any
                // token, whereas SQL Server returns PRINT text to the client as an INFO message.
                case "PRINT":
                case "GRANT":
                    return;
                case "RETURN":
                    throw new StopBatch();
                case "RAISERROR":
                case "THROW":
                {
                    // The error number is always 50000, the message is the first string literal,
                    // and severity and state are ignored. So any RAISERROR stops the batch, even
                    // one with severity 10 or less, which SQL Server sends only as an
                    // informational message and which does not stop a SQL Server batch.
                    var msg = t.FirstOrDefault(x => x.Kind == TokKind.Str)?.Text ?? "Error raised.";
                    throw new SqlError(50000, msg);
                }
                case "BEGIN":
                    if (!_inTransaction) { Exec("BEGIN IMMEDIATE"); _inTransaction = true; }
                    Done(run, 0, -1);
                    return;
                case "COMMIT":
                case "ROLLBACK":
                    // ROLLBACK TRANSACTION with a savepoint name rolls back the whole transaction
                    // here, while SQL Server rolls back only to that savepoint.
                    if (_inTransaction) { Exec(w0); _inTransaction = false; }
                    Done(run, 0, -1);
                    return;
                case "EXEC":
                case "EXECUTE":
                    Exec(t, run);
                    return;
                case "SELECT":
                    if (AssignmentSelect(t, run))
                        return;
                    break;
                case "INSERT":
                    if (w1 != "INTO")
                        t = InsertWord(t, "INTO");
                    break;
                case "DELETE":
                    if (w1 != "FROM")
                        t = DeleteJoin(new Translator { Database = Database, Attach = AttachDatabase }.Names(t)) ?? InsertWord(t, "FROM");
                    break;
            }
            RunSql(Translate(t, out var tr), run, tr);
        }

        /// <summary>Puts the optional INTO / FROM after the statement's first word.</summary>
        private static List<Tok> InsertWord(List<Tok> t, string word)
        {
            var r = t.ToList();
            int idx = r.FindIndex(x => x.Kind != TokKind.Space);
            r.Insert(idx + 1, new Tok(TokKind.Word, " " + word + " "));
            return r;
        }

        /// <summary>DELETE alias FROM table alias JOIN ... WHERE ...: deletes the rows the join selects.</summary>
        private static List<Tok> DeleteJoin(List<Tok> t)
        {
            var s = Significant(t);
            if (s.Count < 4 || !s[2].Is("FROM"))
                return null;
            string target = s[1].Text;
            int fromAt = t.IndexOf(s[2]);
            var from = Significant(t.Skip(fromAt + 1).ToList());
            string table = null, alias = null;
            for (int i = 0; i < from.Count && table == null; i++)
            {
                if (!from[i].IsName || from[i].Kind == TokKind.Word && IsClauseWord(from[i])) continue;
                int a = i + 1 < from.Count && from[i + 1].Is("AS") ? i + 2 : i + 1;
                bool hasAlias = a < from.Count && from[a].IsName && !(from[a].Kind == TokKind.Word && IsClauseWord(from[a]));
                bool afterSource = i == 0 || from[i - 1].Is("JOIN") || from[i - 1].IsP(",");
                if (!afterSource) continue;
                if (from[i].Text.Equals(target, StringComparison.OrdinalIgnoreCase)) { table = from[i].Text; alias = hasAlias ? from[a].Text : table; }
                else if (hasAlias && from[a].Text.Equals(target, StringComparison.OrdinalIgnoreCase)) { table = from[i].Text; alias = from[a].Text; }
            }
            if (table == null)
                return null;
            var r = TSql.Tokenize("DELETE FROM ");
            r.Add(new Tok(TokKind.Name, table));
            r.AddRange(TSql.Tokenize(" WHERE rowid IN (SELECT "));
            r.Add(new Tok(TokKind.Name, alias));
            r.AddRange(TSql.Tokenize(".rowid "));
            r.AddRange(t.Skip(fromAt));
            r.Add(new Tok(TokKind.Punct, ")"));
            return r;
        }

        private static bool IsClauseWord(Tok t) =>
            t.Is("INNER") || t.Is("LEFT") || t.Is("RIGHT") || t.Is("OUTER") || t.Is("JOIN") || t.Is("ON") || t.Is("WHERE") || t.Is("CROSS") || t.Is("FULL") || t.Is("AS");

        private void UseDatabase(string name, Run run)
        {
            var file = FileOf(name);
            if (file == null)
                throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            var old = Database;
            bool tx = _inTransaction;
            if (tx) throw new SqlError(226, "USE is not allowed within a transaction in the stand-in.");
            Open(file);
            run.W.EnvChange(1, Database, old);
            Done(run, 0, -1);
        }

        private void CreateDatabase(string name)
        {
            if (FileOf(name) != null)
                throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new SqlError(102, "Invalid database name '" + name + "'.");
            Check(raw.sqlite3_open(Path.Combine(_folder, name + ".db"), out var db));
            raw.sqlite3_exec(db, "PRAGMA journal_mode=WAL");
            raw.sqlite3_close_v2(db);
        }

        private void DropDatabase(string name)
        {
            var file = FileOf(name);
            if (file == null)
                throw new SqlError(3701, "Cannot drop the database '" + name + "', because it does not exist.");
            // Only this session's current database counts as in use; SQL Server refuses with 3702
            // while any connection is using the database.
            if (name.Equals(Database, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3702, "Cannot drop database \"" + name + "\" because it is currently in use.");
            foreach (var f in new[] { file, file + "-wal", file + "-shm" })
                if (File.Exists(f)) File.Delete(f);
        }

        /// <summary>BACKUP DATABASE name TO DISK = path: a copy of the database's SQLite file at that path.</summary>
        private void Backup(List<Tok> t, Run run)
        {
            var s = Significant(t);
            int eq = s.FindIndex(x => x.IsP("="));
            if (eq < 0 || eq + 1 >= s.Count)
                throw new SqlError(102, "Incorrect syntax near 'BACKUP'.");
            var name = s[2].Text;
            var schema = name.Equals(Database, StringComparison.OrdinalIgnoreCase) ? "main" : AttachDatabase(name);
            var target = new List<Tok> { s[eq + 1] };
            var path = Scalar(Translate(TSql.Tokenize("SELECT ").Concat(target).ToList(), out _), run) as string;
            // An existing file at the path is deleted and replaced by a copy of the SQLite file,
            // and WITH options are ignored. SQL Server writes its own backup format and by default
            // (NOINIT) appends to an existing media file.
            if (File.Exists(path)) File.Delete(path);
            Query(TSql.Tokenize("VACUUM \"" + schema + "\" INTO @path"), new Run { Vars = new Dictionary<string, object> { ["@path"] = path } }, out _);
            Done(run, 0, -1);
        }

        private void CreateIndex(List<Tok> t, Run run)
        {
            var tr = new Translator { Database = Database, Attach = AttachDatabase };
            var s = Significant(tr.Names(t)).Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED")).ToList();
            bool unique = s[1].Is("UNIQUE");
            int nameAt = unique ? 3 : 2;
            var index = s[nameAt].Text;
            var table = s[nameAt + 2];
            int open = nameAt + 3;
            int close = Translator.Close(s, open);
            var columns = TSql.Render(s.GetRange(open, close - open + 1).Select(x => x.Kind == TokKind.Word && !x.Is("ASC") && !x.Is("DESC") ? new Tok(TokKind.Name, x.Text) : x)).Replace(",", ", ");
            var rest = s.Skip(close + 1).ToList();
            string where = "";
            int w = rest.FindIndex(x => x.Is("WHERE"));
            if (w >= 0)
            {
                var cond = rest.Skip(w + 1).TakeWhile(x => !x.Is("WITH") && !x.Is("ON") && !x.Is("INCLUDE")).ToList();
                where = " WHERE " + string.Join(" ", cond.Select(x => x.Sql()));
            }
            var sql = "CREATE " + (unique ? "UNIQUE " : "") + "INDEX \"" + table.Text + "." + index + "\" ON " + table.Sql() + " " + columns + where;
            RunSql(TSql.Tokenize(sql), run, null);
        }

        private void DropIndex(List<Tok> t, Run run)
        {
            var s = Significant(t);
            string table, index;
            int on = s.FindIndex(x => x.Is("ON"));
            bool ifExists = s.Count > 3 && s[2].Is("IF");
            int at = ifExists ? 4 : 2;
            if (on > 0) { index = s[at].Text; table = s.Last().Text; }
            else { index = s.Last().Text; table = s[s.Count - 3].Text; }
            RunSql(TSql.Tokenize("DROP INDEX " + (ifExists ? "IF EXISTS " : "") + "\"" + table + "." + index + "\""), run, null);
        }

        private void AlterTable(List<Tok> t, Run run)
        {
            var tr = new Translator { Database = Database, Attach = AttachDatabase };
            var names = tr.Names(t);
            var s = Significant(names);
            var table = s[2];
            int i = 3;
            if (s.Count > i && s[i].Is("WITH")) i += 2;
            if (s.Count <= i) { Done(run, 0, -1); return; }
            var action = s[i];
            int actionAt = names.IndexOf(action);
            var rest = TSql.Trim(names.GetRange(actionAt + 1, names.Count - actionAt - 1));
            if (action.Is("ADD"))
            {
                var defs = SplitTop(rest);
                foreach (var def in defs)
                {
                    var d = Significant(def);
                    if (d.Count > 2 && d[0].Is("CONSTRAINT")) d = d.Skip(2).ToList();
                    if (d.Count > 0 && d[0].Is("FOREIGN"))
                        AddForeignKey(table.Text, TSql.Render(tr.Rewrite(def)));
                    if (d.Count > 0 && d[0].Is("UNIQUE"))
                    {
                        int open = d.FindIndex(x => x.IsP("("));
                        var cols = TSql.Render(d.GetRange(open, Translator.Close(d, open) - open + 1).Where(x => !x.Is("ASC") && !x.Is("DESC")));
                        var name = def[0].Is("CONSTRAINT") ? Significant(def)[1].Text : "UQ_" + Guid.NewGuid().ToString("N");
                        Exec("CREATE UNIQUE INDEX \"" + table.Text + "." + name + "\" ON " + table.Sql() + cols);
                    }
                    if (def.Count == 0 || def[0].Is("CONSTRAINT") || def[0].Is("PRIMARY") || def[0].Is("FOREIGN") || def[0].Is("UNIQUE") || def[0].Is("CHECK") || def[0].Is("DEFAULT") || def[0].Is("INDEX"))
                        continue;
                    var col = tr.ColumnDef(def, true);
                    RunSql(TSql.Tokenize("ALTER TABLE " + table.Sql() + " ADD COLUMN " + TSql.Render(col)), run, null);
                }
                Done(run, 0, -1);
                return;
            }
            if (action.Is("DROP"))
            {
                if (rest.Count > 0 && rest[0].Is("COLUMN"))
                {
                    foreach (var def in SplitTop(TSql.Trim(rest.Skip(1).ToList())))
                    {
                        var d = Significant(def);
                        if (d.Count == 0) continue;
                        RunSql(TSql.Tokenize("ALTER TABLE " + table.Sql() + " DROP COLUMN " + d.Last().Sql()), run, null);
                    }
                }
                Done(run, 0, -1);
                return;
            }
            // ALTER COLUMN, CHECK / NOCHECK CONSTRAINT, SET (...): SQLite keeps no such detail.
            Done(run, 0, -1);
        }

        /// <summary>
        /// SQLite cannot add a constraint to a table, but a foreign key leaves the stored rows as they
        /// are: it is written into the table's recorded CREATE TABLE text (recorded, not enforced).
        /// </summary>
        private void AddForeignKey(string table, string constraint)
        {
            var version = Convert.ToInt64(Query(TSql.Tokenize("PRAGMA schema_version"), new Run { Vars = new Dictionary<string, object>() }, out _)[0][0]);
            Exec("PRAGMA writable_schema = ON");
            try
            {
                Query(TSql.Tokenize("UPDATE sqlite_master SET sql = substr(rtrim(sql), 1, length(rtrim(sql)) - 1) || ', ' || @c || ')' WHERE type = 'table' AND name = @t COLLATE NOCASE"),
                    new Run { Vars = new Dictionary<string, object> { ["@c"] = constraint, ["@t"] = table } }, out _);
            }
            finally
            {
                Exec("PRAGMA writable_schema = OFF");
            }
            Exec("PRAGMA schema_version = " + (version + 1));
        }

        private static List<List<Tok>> SplitTop(List<Tok> t)
        {
            var list = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            foreach (var tok in t)
            {
                if (tok.IsP("(")) depth++;
                if (tok.IsP(")")) depth--;
                if (depth == 0 && tok.IsP(",")) { list.Add(TSql.Trim(cur)); cur = new List<Tok>(); continue; }
                cur.Add(tok);
            }
            list.Add(TSql.Trim(cur));
            return list;
        }

        private void SetStatement(List<Tok> t, Run run)
        {
            var s = Significant(t);
            if (s.Count >= 2 && s[1].Kind == TokKind.Var && !s[1].Text.StartsWith("@@"))
            {
                int eq = t.FindIndex(x => x.IsP("="));
                var expr = TSql.Trim(t.GetRange(eq + 1, t.Count - eq - 1));
                var select = TSql.Tokenize("SELECT ");
                select.AddRange(expr);
                run.Vars[s[1].Text] = Scalar(Translate(select, out _), run);
                return;
            }
            if (s.Count >= 3 && s[1].Is("NOCOUNT"))
                _noCount = s[2].Is("ON");
            // Any other SET option, such as XACT_ABORT or IDENTITY_INSERT, is accepted and
            // ignored, unlike SQL Server, where these options change later statements.
            if (s.Count >= 3 && s[1].Is("FMTONLY"))
                _formatOnly = s[2].Is("ON");
            if (s.Count >= 3 && s[1].Is("NO_BROWSETABLE"))
                _browse = s[2].Is("ON");
        }

        private void Declare(List<Tok> t, Run run)
        {
            var s = TSql.Trim(t.Skip(t.FindIndex(x => x.Is("DECLARE")) + 1).ToList());
            foreach (var def in SplitTop(s))
            {
                var d = Significant(def);
                if (d.Count == 0 || d[0].Kind != TokKind.Var) continue;
                if (d.Count > 1 && d[1].Is("TABLE"))
                {
                    var name = new Tok(TokKind.Name, "#" + d[0].Text.Substring(1));
                    var create = TSql.Tokenize("CREATE TABLE ");
                    create.Add(name);
                    create.AddRange(def.Skip(def.IndexOf(d[1]) + 1));
                    var ddl = new Translator { Database = Database, Attach = AttachDatabase };
                    Exec("DROP TABLE IF EXISTS temp." + name.Sql(), quiet: true);
                    Exec(TSql.Render(ddl.CreateTable(ddl.Names(create))));
                    run.Tables.Add(d[0].Text);
                    continue;
                }
                int eq = def.FindIndex(x => x.IsP("="));
                object value = null;
                if (eq >= 0)
                {
                    var select = TSql.Tokenize("SELECT ");
                    select.AddRange(TSql.Trim(def.GetRange(eq + 1, def.Count - eq - 1)));
                    value = Scalar(Translate(select, out _), run);
                }
                run.Vars[d[0].Text] = value;
            }
        }

        /// <summary>
        /// MERGE target USING (VALUES (...), ...) AS alias (columns) ON ... WHEN NOT MATCHED THEN INSERT (columns) VALUES (...)
        /// [OUTPUT ... INTO table]: inserts the source rows in order, each one's OUTPUT values after it.
        /// </summary>
        private void Merge(List<Tok> t, Run run)
        {
            var s = Significant(t);
            int at = s[1].Is("INTO") ? 2 : 1, usingAt = s.FindIndex(x => x.Is("USING")), k = usingAt + 3;
            if (usingAt < 0 || !s[usingAt + 1].IsP("(") || !s[usingAt + 2].Is("VALUES"))
                throw new SqlError(156, "The stand-in supports only MERGE ... USING (VALUES ...).");
            var target = s.GetRange(at, usingAt - at);
            var rows = new List<List<List<Tok>>>();
            while (s[k].IsP("("))
            {
                rows.Add(TSql.Args(s, k, out int close));
                k = s[close + 1].IsP(",") ? close + 2 : close + 1;
            }
            k += s[k + 1].Is("AS") ? 2 : 1;
            string alias = s[k].Text;
            var columns = TSql.Args(s, k + 1, out _);
            int insertAt = s.FindIndex(k, x => x.Is("INSERT"));
            var insertColumns = TSql.Args(s, insertAt + 1, out int c1);
            var values = TSql.Args(s, c1 + 2, out int c2);
            int outputAt = c2 + 1 < s.Count && s[c2 + 1].Is("OUTPUT") ? c2 + 1 : -1, intoAt = outputAt < 0 ? -1 : s.FindIndex(outputAt, x => x.Is("INTO"));
            if (outputAt >= 0 && intoAt < 0)
                throw new SqlError(156, "The stand-in supports only MERGE ... OUTPUT ... INTO.");
            List<Tok> Row(List<Tok> expr, List<List<Tok>> row)
            {
                var r = new List<Tok>();
                for (int i = 0; i < expr.Count; i++)
                {
                    int c = i + 2 < expr.Count && expr[i].Text.Equals(alias, StringComparison.OrdinalIgnoreCase) && expr[i + 1].IsP(".")
                        ? columns.FindIndex(x => x[0].Text.Equals(expr[i + 2].Text, StringComparison.OrdinalIgnoreCase)) : -1;
                    if (c < 0) { r.Add(expr[i]); continue; }
                    r.Add(new Tok(TokKind.Punct, "("));
                    r.AddRange(row[c]);
                    r.Add(new Tok(TokKind.Punct, ")"));
                    i += 2;
                }
                return r;
            }
            // The ON condition is never evaluated, so every source row is inserted, while SQL
            // Server inserts only the source rows with no match in the target.
            foreach (var row in rows)
            {
                var insert = Spaced(TSql.Tokenize("INSERT INTO").Concat(target).Append(new Tok(TokKind.Punct, "(")).Concat(Listed(insertColumns))
                    .Concat(TSql.Tokenize(") VALUES (")).Concat(Listed(values.Select(v => Row(v, row)))).Append(new Tok(TokKind.Punct, ")")));
                Query(Translate(insert, out _), run, out _);
                if (outputAt < 0) continue;
                var output = Spaced(TSql.Tokenize("INSERT INTO").Concat(s.Skip(intoAt + 1)).Append(new Tok(TokKind.Word, "SELECT"))
                    .Concat(Row(s.GetRange(outputAt + 1, intoAt - outputAt - 1), row)).Append(new Tok(TokKind.Word, "FROM")).Concat(target).Concat(TSql.Tokenize("AS INSERTED")));
                var sql = Translate(output, out _);
                sql.AddRange(TSql.Tokenize(" WHERE INSERTED.rowid = last_insert_rowid()"));
                Query(sql, run, out _);
            }
            Done(run, 0xC3, rows.Count);
        }

        /// <summary>The tokens with one space between each two, none around a dot.</summary>
        private static List<Tok> Spaced(IEnumerable<Tok> tokens)
        {
            var r = new List<Tok>();
            foreach (var tok in tokens.Where(x => x.Kind != TokKind.Space))
            {
                if (r.Count > 0 && !tok.IsP(".") && !r[r.Count - 1].IsP("."))
                    r.Add(new Tok(TokKind.Space, " "));
                r.Add(tok);
            }
            return r;
        }

        private static IEnumerable<Tok> Listed(IEnumerable<List<Tok>> items) =>
            items.SelectMany((x, i) => i == 0 ? x : x.Prepend(new Tok(TokKind.Punct, ",")));

        private void Exec(List<Tok> t, Run run)
        {
            var s = Significant(t);
            // Dynamic SQL runs with the caller's variables and table variables in scope, and
            // sp_executesql parameter lists are ignored. In SQL Server, dynamic SQL runs in its
            // own scope, sees none of the caller's variables, and gets values only through
            // sp_executesql parameters.
            if (s.Count >= 2 && s[1].IsP("("))
            {
                var args = TSql.Args(s, 1, out _);
                var select = TSql.Tokenize("SELECT ");
                select.AddRange(args.Count > 0 ? args[0] : new List<Tok>());
                var sql = Scalar(Translate(select, out _), run) as string;
                RunBatchText(sql ?? "", run);
                return;
            }
            if (s.Count >= 3 && s[1].Text.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var stmt = s[2].Kind == TokKind.Str ? s[2].Text : run.Vars.TryGetValue(s[2].Text, out var v) ? v as string : null;
                RunBatchText(stmt ?? "", run);
                return;
            }
            if (ExecProcedure(s, run))
                return;
            throw new SqlError(2812, "Could not find stored procedure '" + (s.Count > 1 ? s[1].Text : "") + "'.");
        }

        private void RunBatchText(string sql, Run run)
        {
            foreach (var statement in TSql.Split(TSql.Tokenize(sql)))
                RunStatement(statement, run);
        }

        /// <summary>SELECT @a = expr, @b = expr FROM ...: sets the variables from the last row.</summary>
        private bool AssignmentSelect(List<Tok> t, Run run)
        {
            var s = Significant(t);
            if (s.Count < 3 || s[1].Kind != TokKind.Var || s[1].Text.StartsWith("@@") || !s[2].IsP("="))
                return false;
            int selectAt = t.FindIndex(x => x.Is("SELECT"));
            var body = t.Skip(selectAt + 1).ToList();
            int depth = 0, end = body.Count;
            for (int i = 0; i < body.Count; i++)
            {
                if (body[i].IsP("(")) depth++;
                else if (body[i].IsP(")")) depth--;
                else if (depth == 0 && (body[i].Is("FROM") || body[i].Is("WHERE") || body[i].Is("ORDER") || body[i].Is("GROUP"))) { end = i; break; }
            }
            var items = SplitTop(body.Take(end).ToList());
            var names = new List<string>();
            var select = TSql.Tokenize("SELECT ");
            foreach (var item in items)
            {
                int eq = item.FindIndex(x => x.IsP("="));
                names.Add(item[0].Text);
                if (names.Count > 1) select.Add(new Tok(TokKind.Punct, ","));
                select.AddRange(item.Skip(eq + 1));
            }
            select.Add(new Tok(TokKind.Space, " "));
            select.AddRange(body.Skip(end));
            var rows = Query(Translate(select, out _), run, out _);
            if (rows.Count > 0)
            {
                var last = rows[rows.Count - 1];
                for (int k = 0; k < names.Count; k++)
                    run.Vars[names[k]] = last[k];
            }
            Done(run, 0, -1);
            return true;
        }

        // ------------------------------------------------------------ SQLite

        private void Exec(string sql, bool quiet = false)
        {
            int rc = raw.sqlite3_exec(_db, sql);
            if (rc != raw.SQLITE_OK && !quiet)
                throw Error(raw.sqlite3_errmsg(_db).utf8_to_string());
        }

        private static void Check(int rc)
        {
            if (rc != raw.SQLITE_OK)
                throw new SqlError(50000, "SQLite error " + rc);
        }

        internal static SqlError Error(string message)
        {
            string Quote(string m, string prefix) => m.Substring(m.IndexOf(prefix, StringComparison.Ordinal) + prefix.Length).Trim();
            if (message.StartsWith("no such table:"))
                return new SqlError(208, "Invalid object name '" + Quote(message, "no such table:") + "'.");
            if (message.StartsWith("no such column:"))
                return new SqlError(207, "Invalid column name '" + Quote(message, "no such column:") + "'.");
            // Every unique failure becomes error 2627, while SQL Server reports a duplicate key in
            // a unique index, as opposed to a constraint, as 2601.
            if (message.StartsWith("UNIQUE constraint failed"))
                return new SqlError(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key (" + message + ").", 14);
            if (message.StartsWith("NOT NULL constraint failed"))
                return new SqlError(515, "Cannot insert the value NULL into column '" + Quote(message, "failed:") + "'; column does not allow nulls.");
            if (message.Contains("already exists"))
                return new SqlError(2714, "There is already an object named in the database (" + message + ").");
            if (message.Contains("syntax error") || message.StartsWith("near"))
                return new SqlError(102, "Incorrect syntax: " + message);
            return new SqlError(50000, message);
        }

        private object Scalar(List<Tok> select, Run run)
        {
            var rows = Query(select, run, out _);
            return rows.Count > 0 && rows[0].Length > 0 ? rows[0][0] : null;
        }

        /// <summary>Runs one translated statement and returns its rows (raw SQLite values).</summary>
        private List<object[]> Query(List<Tok> tokens, Run run, out List<Column> columns)
        {
            columns = null;
            var rows = new List<object[]>();
            var sql = TSql.Render(tokens);
            if (NeedsServerTables(sql))
                RefreshDatabases();
            int rc = raw.sqlite3_prepare_v2(_db, sql, out var stmt, out string tail);
            if (rc != raw.SQLITE_OK)
                throw Error(raw.sqlite3_errmsg(_db).utf8_to_string());
            using (stmt)
            {
                Bind(stmt, run.Vars);
                columns = new List<Column>();
                rows = ReadRows(stmt);
            }
            return rows;
        }

        private List<object[]> ReadRows(sqlite3_stmt stmt)
        {
            int n = raw.sqlite3_column_count(stmt), rc;
            var rows = new List<object[]>();
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
            {
                var row = new object[n];
                for (int i = 0; i < n; i++)
                    row[i] = ColumnValue(stmt, i);
                rows.Add(row);
            }
            if (rc != raw.SQLITE_DONE)
                throw Error(raw.sqlite3_errmsg(_db).utf8_to_string());
            return rows;
        }

        private string ColumnDeclaration(string table, string column)
        {
            var rows = Query(TSql.Tokenize("SELECT type FROM pragma_table_info(@t) WHERE name = @c COLLATE NOCASE"), new Run { Vars = new Dictionary<string, object> { ["@t"] = table, ["@c"] = column } }, out _);
            return rows.Count > 0 ? rows[0][0] as string : null;
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<SqlSession, int> Sessions = new System.Collections.Concurrent.ConcurrentDictionary<SqlSession, int>();
        private static int _lastSpid = 50;
        private int _spid;

        private bool _refreshing;

        private bool NeedsServerTables(string sql) => !_refreshing && (
            sql.Contains("sys_databases", StringComparison.OrdinalIgnoreCase) || sql.Contains("sys_master_files", StringComparison.OrdinalIgnoreCase) || sql.Contains("sysprocesses", StringComparison.OrdinalIgnoreCase));

        /// <summary>Fills the server-wide catalog (databases, their files, sessions) from the data folder.</summary>
        private void RefreshDatabases()
        {
            _refreshing = true;
            try { FillServerTables(); } finally { _refreshing = false; }
        }

        private void FillServerTables()
        {
            Exec("DELETE FROM temp.sys_databases; DELETE FROM temp.sys_master_files; DELETE FROM temp.sysprocesses");
            // database_id follows the alphabetical order of the files, so the ids shift when a
            // database is created or dropped, while SQL Server keeps a database's id for as long
            // as the database exists.
            int id = 1;
            var ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(_folder, "*.db").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                ids[name] = id;
                var created = SqlFunctions.Text(File.GetCreationTime(file));
                var rows = new Run { Vars = new Dictionary<string, object> { ["@n"] = name, ["@id"] = (long)id, ["@f"] = file, ["@c"] = created, ["@s"] = new FileInfo(file).Length / 8192 } };
                Query(TSql.Tokenize("INSERT INTO temp.sys_databases VALUES (@n, @id, @id, 0, 'ONLINE', @c)"), rows, out _);
                // Each database gets a single data-file row (type 0) and no log-file row (type 1),
                // unlike SQL Server, which lists the log file as well.
                Query(TSql.Tokenize("INSERT INTO temp.sys_master_files VALUES (@id, 1, @n, @f, 0, @s)"), rows, out _);
                id++;
            }
            foreach (var session in Sessions.Keys)
            {
                var db = session.Database;
                var row = new Run { Vars = new Dictionary<string, object> { ["@spid"] = (long)session._spid, ["@st"] = session == this ? "runnable" : "sleeping", ["@db"] = db != null && ids.TryGetValue(db, out var d) ? d : 0L } };
                Query(TSql.Tokenize("INSERT INTO temp.sysprocesses VALUES (@spid, @st, 0, @db)"), row, out _);
            }
        }

        private static object ColumnValue(sqlite3_stmt stmt, int i)
        {
            switch (raw.sqlite3_column_type(stmt, i))
            {
                case raw.SQLITE_INTEGER: return raw.sqlite3_column_int64(stmt, i);
                case raw.SQLITE_FLOAT: return raw.sqlite3_column_double(stmt, i);
                case raw.SQLITE_TEXT: return raw.sqlite3_column_text(stmt, i).utf8_to_string();
                case raw.SQLITE_BLOB: return raw.sqlite3_column_blob(stmt, i).ToArray();
                default: return null;
            }
        }

        private static void Bind(sqlite3_stmt stmt, Dictionary<string, object> vars)
        {
            int count = raw.sqlite3_bind_parameter_count(stmt);
            for (int k = 1; k <= count; k++)
            {
                var name = raw.sqlite3_bind_parameter_name(stmt, k).utf8_to_string();
                if (name == null || !vars.TryGetValue(name, out var value))
                    throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
                switch (ToSqlite(value))
                {
                    case null: raw.sqlite3_bind_null(stmt, k); break;
                    case long l: raw.sqlite3_bind_int64(stmt, k, l); break;
                    case double d: raw.sqlite3_bind_double(stmt, k, d); break;
                    case byte[] b: raw.sqlite3_bind_blob(stmt, k, b); break;
                    case string s: raw.sqlite3_bind_text(stmt, k, s); break;
                }
            }
        }

        internal static object ToSqlite(object value)
        {
            switch (value)
            {
                case null: return null;
                case bool b: return b ? 1L : 0L;
                case byte or short or int or long or sbyte or ushort or uint: return Convert.ToInt64(value);
                case float or double: return Convert.ToDouble(value);
                // A decimal becomes a double and keeps only about 15 to 17 significant digits,
                // whereas SQL Server's decimal holds up to 38 exact digits.
                case decimal m: return (double)m;
                case DateTime d: return SqlFunctions.Text(d);
                case Guid g: return g.ToString();
                case byte[] bytes: return bytes;
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private void Done(Run run, int command, long rows)
        {
            int status = 0x01;
            if (rows >= 0 && !_noCount) status |= 0x10;
            run.W.Done(run.Rpc ? (byte)0xFF : (byte)0xFD, status, command, rows < 0 ? 0 : rows);
        }

        /// <summary>Runs a translated statement (or several, where the translation made more) and writes its results.</summary>
        private void RunSql(List<Tok> tokens, Run run, Translator tr, bool countRows = true)
        {
            var sql = TSql.Render(tokens).Trim();
            if (NeedsServerTables(sql))
                RefreshDatabases();
            while (!string.IsNullOrWhiteSpace(sql))
            {
                int rc = raw.sqlite3_prepare_v2(_db, sql, out var stmt, out string tail);
                if (rc != raw.SQLITE_OK)
                    throw Error(raw.sqlite3_errmsg(_db).utf8_to_string());
                if (stmt == null || stmt.IsInvalid)
                    break;
                using (stmt)
                {
                    var verb = sql.TrimStart().Split(' ', '\r', '\n', '\t', '(')[0].ToUpperInvariant();
                    Bind(stmt, run.Vars);
                    int n = raw.sqlite3_column_count(stmt);
                    if (_formatOnly && n == 0)
                    {
                        sql = tail?.Trim();
                        continue;
                    }
                    if (n > 0)
                    {
                        var rows = _formatOnly ? new List<object[]>() : ReadRows(stmt);
                        var columns = Columns(stmt, n, rows, tr);
                        var browse = _browse ? BrowseInfo(stmt, columns) : null;
                        run.W.ColumnMetadata(columns);
                        if (browse != null)
                            run.W.Bytes(browse);
                        foreach (var row in rows)
                        {
                            var values = new object[n];
                            for (int i = 0; i < n; i++)
                                values[i] = FromSqlite(row[i], columns[i]);
                            run.W.Row(columns, values);
                        }
                        Done(run, 0xC1, rows.Count);
                    }
                    else
                    {
                        rc = raw.sqlite3_step(stmt);
                        if (rc != raw.SQLITE_DONE && rc != raw.SQLITE_ROW)
                            throw Error(raw.sqlite3_errmsg(_db).utf8_to_string());
                        bool dml = verb == "INSERT" || verb == "UPDATE" || verb == "DELETE" || verb == "REPLACE";
                        int command = verb == "INSERT" ? 0xC3 : verb == "UPDATE" ? 0xC5 : verb == "DELETE" ? 0xC4 : 0;
                        Done(run, command, dml && countRows ? raw.sqlite3_changes(_db) : -1);
                    }
                }
                sql = tail?.Trim();
            }
        }

        /// <summary>TABNAME and COLINFO tokens: each column's base table, base name and whether it is a key.</summary>
        private byte[] BrowseInfo(sqlite3_stmt stmt, List<Column> columns)
        {
            int n = columns.Count;
            var w = new TokenWriter();
            var tables = new List<string>();
            var info = new List<(int Table, string Name, bool Key)>();
            for (int i = 0; i < n; i++)
            {
                var table = raw.sqlite3_column_table_name(stmt, i).utf8_to_string();
                var origin = raw.sqlite3_column_origin_name(stmt, i).utf8_to_string();
                if (table == null || origin == null) { info.Add((0, null, false)); continue; }
                if (!tables.Contains(table)) tables.Add(table);
                var pk = Query(TSql.Tokenize("SELECT pk, \"notnull\", lower(type) FROM pragma_table_info(@t) WHERE name = @c"), new Run { Vars = new Dictionary<string, object> { ["@t"] = table, ["@c"] = origin } }, out _);
                bool key = pk.Count > 0 && Convert.ToInt64(pk[0][0]) > 0;
                columns[i].NotNull = key || (pk.Count > 0 && Convert.ToInt64(pk[0][1]) == 1);
                columns[i].Identity = key && (pk[0][2] as string) == "integer";
                info.Add((tables.IndexOf(table) + 1, origin, key));
            }
            var names = new TokenWriter();
            foreach (var table in tables) { names.Byte(1); names.USVarChar(table); }
            var b = names.ToArray();
            w.Byte(0xA4); w.UShort(b.Length); w.Bytes(b);
            var cols = new TokenWriter();
            for (int i = 0; i < n; i++)
            {
                var c = info[i];
                var name = raw.sqlite3_column_name(stmt, i).utf8_to_string();
                bool different = c.Name != null && !c.Name.Equals(name, StringComparison.Ordinal);
                cols.Byte((byte)(i + 1)); cols.Byte((byte)c.Table);
                cols.Byte((byte)((c.Table == 0 ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (different ? 0x20 : 0)));
                if (different) cols.BVarChar(c.Name);
            }
            b = cols.ToArray();
            w.Byte(0xA5); w.UShort(b.Length); w.Bytes(b);
            return w.ToArray();
        }

        private static List<Column> Columns(sqlite3_stmt stmt, int n, List<object[]> rows, Translator tr)
        {
            var list = new List<Column>();
            for (int i = 0; i < n; i++)
            {
                var name = raw.sqlite3_column_name(stmt, i).utf8_to_string() ?? "";
                var declared = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
                Column c = TSql.ColumnTypeOf(declared);
                if (c == null && tr != null && tr.Hints.TryGetValue(name, out var hint))
                    c = new Column { Type = hint.Type, Precision = hint.Precision, Scale = hint.Scale };
                if (c == null)
                    c = Infer(rows, i);
                c.Name = name;
                list.Add(c);
            }
            return list;
        }

        private static Column Infer(List<object[]> rows, int i)
        {
            bool anyLong = false, big = false, anyDouble = false, anyText = false, anyBlob = false;
            foreach (var row in rows)
            {
                switch (row[i])
                {
                    case long l: anyLong = true; if (l > int.MaxValue || l < int.MinValue) big = true; break;
                    case double: anyDouble = true; break;
                    case string: anyText = true; break;
                    case byte[]: anyBlob = true; break;
                }
            }
            var c = new Column();
            if (anyText) c.Type = SqlType.Text;
            else if (anyBlob) c.Type = SqlType.Binary;
            else if (anyDouble) c.Type = SqlType.Float;
            else if (anyLong) c.Type = big ? SqlType.BigInt : SqlType.Int;
            else c.Type = rows.Count == 0 ? SqlType.Int : SqlType.Text;
            return c;
        }

        private static object FromSqlite(object v, Column c)
        {
            if (v == null) return null;
            try
            {
                switch (c.Type)
                {
                    case SqlType.Text:
                        return v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : v is byte[] b ? Encoding.UTF8.GetString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);
                    case SqlType.Binary:
                        return v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    case SqlType.Bit:
                        if (v is string s1) return s1 == "1" || s1.Equals("true", StringComparison.OrdinalIgnoreCase);
                        return Convert.ToDouble(v) != 0;
                    case SqlType.Decimal:
                        return v is string s2 ? decimal.Parse(s2, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToDecimal(v);
                    case SqlType.DateTime:
                        return v is string s3 ? SqlFunctions.ParseDate(s3) : DateTime.FromOADate(Convert.ToDouble(v));
                    case SqlType.Time:
                        return TimeSpan.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    case SqlType.Guid:
                        return v is byte[] g && g.Length == 16 ? new Guid(g) : Guid.Parse(v.ToString());
                    case SqlType.Float:
                    case SqlType.Real:
                        return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    default:
                        // Text such as '1.5' becomes 1 because everything from the dot is dropped,
                        // whereas SQL Server fails when converting '1.5' to int.
                        return v is string s4 ? long.Parse(s4.Split('.')[0], CultureInfo.InvariantCulture) : Convert.ToInt64(v);
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                throw new SqlError(245, "Conversion failed when converting the value '" + v + "' to data type " + c.Type.ToString().ToLowerInvariant() + ".");
            }
        }
    }
}
