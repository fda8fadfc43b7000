// Stand-in for SQL Server's T-SQL dialect: rewrites one statement's tokens into SQLite's
// (names, TOP, CONVERT/CAST, identity functions, table DDL).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    internal sealed class Translator
    {
        internal string Database;
        internal Func<string, string> Attach;            // database name -> SQLite schema name
        internal readonly Dictionary<string, Column> Hints = new Dictionary<string, Column>(StringComparer.OrdinalIgnoreCase);

        private static readonly HashSet<string> SpecialViews = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "tables", "columns", "objects", "foreign_keys", "foreign_key_columns", "databases", "schemas", "views", "indexes", "master_files"
        };

        internal Func<string, string, string> ColumnDeclaration;    // table, column -> declared type
        private List<Tok> _statement = new List<Tok>();

        internal List<Tok> Translate(List<Tok> tokens)
        {
            _statement = Apply(Names(tokens));
            return Rewrite(_statement);
        }

        /// <summary>
        /// OUTER/CROSS APPLY (subquery) AS x, which SQLite lacks: each x.column becomes a correlated
        /// scalar subquery. Right for the one-row subqueries (aggregates) that LINQ to SQL applies.
        /// </summary>
        private static List<Tok> Apply(List<Tok> t)
        {
            while (true)
            {
                int k = t.FindIndex(x => x.Is("APPLY"));
                if (k < 0) return t;
                int start = k - 1;
                while (start >= 0 && t[start].Kind == TokKind.Space) start--;
                if (start < 0 || !(t[start].Is("OUTER") || t[start].Is("CROSS"))) return t;
                int open = TSql.NextIndex(t, k);
                if (open < 0 || !t[open].IsP("(")) return t;
                int close = Close(t, open);
                int aliasAt = TSql.NextIndex(t, close);
                if (aliasAt >= 0 && t[aliasAt].Is("AS")) aliasAt = TSql.NextIndex(t, aliasAt);
                if (aliasAt < 0 || !t[aliasAt].IsName) return t;
                var alias = t[aliasAt].Text;
                var subquery = t.GetRange(open, close - open + 1);
                var rest = t.Take(start).Concat(new[] { new Tok(TokKind.Space, " ") }).Concat(t.Skip(aliasAt + 1)).ToList();
                var o = new List<Tok>();
                for (int i = 0; i < rest.Count; i++)
                {
                    if (rest[i].IsName && rest[i].Text.Equals(alias, StringComparison.OrdinalIgnoreCase) && i + 2 < rest.Count && rest[i + 1].IsP(".") && rest[i + 2].IsName)
                    {
                        o.Add(new Tok(TokKind.Punct, "("));
                        o.AddRange(TSql.Tokenize("SELECT "));
                        o.Add(new Tok(TokKind.Name, rest[i + 2].Text));
                        o.AddRange(TSql.Tokenize(" FROM "));
                        o.AddRange(subquery);
                        o.Add(new Tok(TokKind.Punct, ")"));
                        i += 2;
                        continue;
                    }
                    o.Add(rest[i]);
                }
                t = o;
            }
        }

        // ------------------------------------------------------------ multi-part names

        internal List<Tok> Names(List<Tok> t)
        {
            var o = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                var tok = t[i];
                if (!tok.IsName || (i > 0 && t[i - 1].IsP(".")))
                {
                    o.Add(tok.Kind == TokKind.Word && tok.Text.StartsWith("#") ? new Tok(TokKind.Name, tok.Text) : tok);
                    continue;
                }
                var parts = new List<Tok> { tok };
                int j = i + 1;
                while (j + 1 < t.Count && t[j].IsP("."))
                {
                    if (t[j + 1].IsName) { parts.Add(t[j + 1]); j += 2; }
                    else if (t[j + 1].IsP(".") && j + 2 < t.Count && t[j + 2].IsName) { parts.Add(null); j += 1; }
                    else break;
                }
                i = j - 1;
                o.AddRange(Resolve(parts));
            }
            return o;
        }

        private IEnumerable<Tok> Resolve(List<Tok> parts)
        {
            string P(int k) => parts[k]?.Text;
            bool IsSchema(string s) => s == null || s.Equals("dbo", StringComparison.OrdinalIgnoreCase);
            if (parts.Count == 4)
                parts.RemoveAt(0);
            if (parts.Count == 2 && (P(0).Equals("sys", StringComparison.OrdinalIgnoreCase) || P(0).Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)))
                return Special(P(0), P(1), parts);
            if (parts.Count == 2 && IsSchema(P(0)))
                return new[] { parts[1] };
            if (parts.Count == 3)
            {
                if (P(2).Equals("sysdatabases", StringComparison.OrdinalIgnoreCase))
                    return new[] { new Tok(TokKind.Name, "sys_databases") };
                if (P(2).Equals("sysprocesses", StringComparison.OrdinalIgnoreCase))
                    return new[] { new Tok(TokKind.Name, "sysprocesses") };
                if (P(1) != null && (P(1).Equals("sys", StringComparison.OrdinalIgnoreCase) || P(1).Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)))
                    return Special(P(1), P(2), parts);
                if (IsSchema(P(0)))
                    return new[] { parts[1], new Tok(TokKind.Punct, "."), parts[2] };
                if (IsSchema(P(1)))
                {
                    if (P(0).Equals(Database, StringComparison.OrdinalIgnoreCase))
                        return new[] { parts[2] };
                    return new[] { new Tok(TokKind.Name, Attach(P(0))), new Tok(TokKind.Punct, "."), parts[2] };
                }
            }
            if (parts.Count == 1 && P(0).Equals("sysdatabases", StringComparison.OrdinalIgnoreCase))
                return new[] { new Tok(TokKind.Name, "sys_databases") };
            var r = new List<Tok>();
            foreach (var p in parts)
            {
                if (r.Count > 0) r.Add(new Tok(TokKind.Punct, "."));
                r.Add(p);
            }
            return r;
        }

        private static IEnumerable<Tok> Special(string schema, string name, List<Tok> parts)
        {
            string prefix = schema.Equals("sys", StringComparison.OrdinalIgnoreCase) ? "sys_" : "information_schema_";
            if (!SpecialViews.Contains(name))
                throw new SqlError(208, "Invalid object name '" + schema + "." + name + "'.");
            return new[] { new Tok(TokKind.Name, prefix + name.ToLowerInvariant()) };
        }

        // ------------------------------------------------------------ expressions

        internal List<Tok> Rewrite(List<Tok> t)
        {
            var o = new List<Tok>();
            List<Tok> limit = null;
            int exprStart = 0;                   // where the additive expression now being written began
            for (int i = 0; i < t.Count; i++)
            {
                var tok = t[i];
                int next = TSql.NextIndex(t, i);
                var nt = next >= 0 ? t[next] : null;

                if (tok.Is("TOP") && nt != null)
                {
                    int end;
                    List<Tok> value;
                    if (nt.IsP("("))
                    {
                        var args = TSql.Args(t, next, out end);
                        value = Rewrite(args.Count > 0 ? args[0] : new List<Tok>());
                    }
                    else { value = new List<Tok> { nt }; end = next; }
                    i = end;
                    int after = TSql.NextIndex(t, i);
                    // TOP ... PERCENT drops the row count, so no LIMIT is added and every row
                    // comes back, unlike SQL Server, which returns only that percentage of the
                    // rows.
                    if (after >= 0 && t[after].Is("PERCENT")) { i = after; value = null; }
                    after = TSql.NextIndex(t, i);
                    // WITH TIES is skipped, so LIMIT stops at exactly n rows, unlike SQL Server,
                    // which also returns the rows that tie with the last one on the ORDER BY
                    // values.
                    if (after >= 0 && t[after].Is("WITH") && TSql.NextIndex(t, after) >= 0 && t[TSql.NextIndex(t, after)].Is("TIES"))
                        i = TSql.NextIndex(t, after);
                    if (limit == null && value != null) limit = value;
                    exprStart = o.Count;
                    continue;
                }
                if (tok.Is("OFFSET") && nt != null)
                {
                    // OFFSET n ROWS [FETCH NEXT m ROWS ONLY] -> LIMIT m OFFSET n
                    int rows = i + 1;
                    while (rows < t.Count && !t[rows].Is("ROWS") && !t[rows].Is("ROW")) rows++;
                    var offset = Rewrite(t.GetRange(i + 1, rows - i - 1));
                    List<Tok> fetch = new List<Tok> { new Tok(TokKind.Num, "-1") };
                    int after = TSql.NextIndex(t, rows);
                    i = rows;
                    if (after >= 0 && t[after].Is("FETCH"))
                    {
                        int from = TSql.NextIndex(t, after) + 1, to = from;
                        while (to < t.Count && !t[to].Is("ROWS") && !t[to].Is("ROW")) to++;
                        fetch = Rewrite(t.GetRange(from, to - from));
                        i = TSql.NextIndex(t, to) >= 0 && t[TSql.NextIndex(t, to)].Is("ONLY") ? TSql.NextIndex(t, to) : to;
                    }
                    o.Add(new Tok(TokKind.Word, "LIMIT "));
                    o.AddRange(fetch);
                    o.Add(new Tok(TokKind.Word, " OFFSET "));
                    o.AddRange(offset);
                    continue;
                }
                if (tok.Is("WITH") && nt != null && nt.IsP("("))
                {
                    var args = TSql.Args(t, next, out int end);
                    // Locking hints such as NOLOCK or UPDLOCK are removed and have no effect here,
                    // unlike SQL Server, where they change how the statement locks or reads rows.
                    if (args.Count > 0 && args[0].Count > 0 && IsTableHint(args[0][0]))
                    {
                        i = end;
                        continue;
                    }
                }
                if (tok.IsP("("))
                {
                    int close = Close(t, i);
                    var inner = t.GetRange(i + 1, close - i - 1);
                    var trimmed = TSql.Trim(inner);
                    var before = o.LastOrDefault(x => x.Kind != TokKind.Space);
                    while (before != null && (before.Is("EXISTS") || before.Is("IN")) && trimmed.Count > 2 && trimmed[0].IsP("(") && Close(trimmed, 0) == trimmed.Count - 1)
                    {
                        // EXISTS((SELECT ...)): SQLite takes one pair of parentheses only
                        inner = trimmed.GetRange(1, trimmed.Count - 2);
                        trimmed = TSql.Trim(inner);
                    }
                    if (trimmed.Count == 1 && trimmed[0].Is("MAX"))
                        o.AddRange(new[] { tok, new Tok(TokKind.Num, "-1"), t[close] });
                    else if (trimmed.Count == 1 && IsTableHint(trimmed[0]) && o.Count > 0 && o.Last(x => x.Kind != TokKind.Space).IsName)
                        o.Add(new Tok(TokKind.Space, " "));
                    else
                    {
                        o.Add(tok);
                        o.AddRange(Rewrite(inner));
                        o.Add(t[close]);
                    }
                    i = close;
                    continue;
                }
                if (tok.Kind == TokKind.Word && nt != null && nt.IsP("(") && !IsKeywordBeforeParen(tok))
                {
                    i = Function(t, i, next, o);
                    continue;
                }
                if (tok.Kind == TokKind.Var && tok.Text.StartsWith("@@"))
                {
                    o.Add(GlobalVariable(tok.Text));
                    continue;
                }
                if (tok.Is("CURRENT_TIMESTAMP"))
                {
                    o.Add(new Tok(TokKind.Word, "GETDATE()"));
                    continue;
                }
                if (tok.IsP("+") && TSql.Trim(o.GetRange(exprStart, o.Count - exprStart)).Count > 0)
                {
                    // a + b is a sum or a concatenation by the operands' types: SQLADD decides per row
                    int end = i + 1, depth = 0;
                    for (; end < t.Count; end++)
                    {
                        var x = t[end];
                        if (x.IsP("(")) depth++;
                        else if (x.IsP(")")) { if (depth == 0) break; depth--; }
                        else if (depth == 0 && (x.IsP("+") || x.IsP("-") || IsBoundary(x)) && TSql.Trim(t.GetRange(i + 1, end - i - 1)).Count > 0)
                            break;
                    }
                    var left = o.GetRange(exprStart, o.Count - exprStart);
                    o.RemoveRange(exprStart, o.Count - exprStart);
                    o.Add(new Tok(TokKind.Word, " SQLADD"));
                    o.Add(new Tok(TokKind.Punct, "("));
                    o.AddRange(left);
                    o.Add(new Tok(TokKind.Punct, ","));
                    o.AddRange(Rewrite(t.GetRange(i + 1, end - i - 1)));
                    o.Add(new Tok(TokKind.Punct, ")"));
                    i = end - 1;
                    continue;
                }
                o.Add(tok);
                if (IsBoundary(tok))
                    exprStart = o.Count;
            }
            if (limit != null)
            {
                o.Add(new Tok(TokKind.Word, " LIMIT "));
                o.AddRange(limit);
            }
            return o;
        }

        private static readonly HashSet<string> Boundaries = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "AS", "THEN", "ELSE", "WHEN", "END", "CASE", "ON", "IS", "IN", "LIKE", "BETWEEN",
            "ESCAPE", "BY", "SET", "VALUES", "HAVING", "ORDER", "GROUP", "JOIN", "INNER", "LEFT", "RIGHT", "OUTER", "CROSS", "FULL", "UNION",
            "ALL", "DESC", "ASC", "DISTINCT", "TOP", "RETURN", "EXISTS", "INTO", "UPDATE", "DELETE", "INSERT", "DEFAULT", "EXCEPT", "INTERSECT"
        };

        private static bool IsBoundary(Tok t) =>
            (t.Kind == TokKind.Word && Boundaries.Contains(t.Text)) || t.IsP(",") || t.IsP("=") || t.IsP("<") || t.IsP(">") || t.IsP("<=")
            || t.IsP(">=") || t.IsP("<>") || t.IsP("!=") || t.IsP("||") || t.IsP(";");

        private static bool IsTableHint(Tok t) =>
            t.Is("NOLOCK") || t.Is("READUNCOMMITTED") || t.Is("UPDLOCK") || t.Is("ROWLOCK") || t.Is("HOLDLOCK") || t.Is("TABLOCK") || t.Is("TABLOCKX") || t.Is("READPAST") || t.Is("XLOCK");

        private static bool IsKeywordBeforeParen(Tok t) =>
            t.Is("IN") || t.Is("EXISTS") || t.Is("AS") || t.Is("VALUES") || t.Is("ON") || t.Is("AND") || t.Is("OR") || t.Is("NOT")
            || t.Is("FROM") || t.Is("JOIN") || t.Is("WHERE") || t.Is("SELECT") || t.Is("OVER") || t.Is("KEY") || t.Is("REFERENCES")
            || t.Is("THEN") || t.Is("ELSE") || t.Is("WHEN") || t.Is("INTO") || t.Is("TABLE") || t.Is("UNIQUE") || t.Is("CHECK")
            || t.Is("DEFAULT") || t.Is("IS") || t.Is("BY") || t.Is("SET") || t.Is("INCLUDE") || t.Is("RETURN") || t.Is("CASE")
            || t.Is("LIKE") || t.Is("BETWEEN") || t.Is("ALL") || t.Is("ANY") || t.Is("SOME") || t.Is("UNION") || t.Is("WITH");

        internal static int Close(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsP("(")) depth++;
                else if (t[i].IsP(")")) { depth--; if (depth == 0) return i; }
            }
            throw new SqlError(102, "Incorrect syntax near '('.");
        }

        private Tok GlobalVariable(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "@@IDENTITY": return new Tok(TokKind.Word, "last_insert_rowid()");
                case "@@ROWCOUNT": return new Tok(TokKind.Word, "changes()");
                // @@VERSION is a fixed string here, unlike SQL Server, which reports the running
                // server's own version text.
                case "@@VERSION": return new Tok(TokKind.Str, "Microsoft SQL Server 2012 (SQLite stand-in)");
                // @@SPID is always 51 in this stub, unlike SQL Server, which gives the current
                // session's own id.
                case "@@SPID": return new Tok(TokKind.Num, "51");
                // @@SERVERNAME is always 'localhost' here, unlike SQL Server, which gives the
                // instance's name.
                case "@@SERVERNAME": return new Tok(TokKind.Str, "localhost");
                default: return new Tok(TokKind.Num, "0");
            }
        }

        private int Function(List<Tok> t, int nameIndex, int open, List<Tok> o)
        {
            var args = TSql.Args(t, open, out int close);
            string name = t[nameIndex].Text.ToUpperInvariant();
            List<Tok> A(int k) => Rewrite(args[k]);
            void Emit(string sql) => o.AddRange(TSql.Tokenize(sql));
            void EmitCall(string fn, params List<Tok>[] parts)
            {
                o.Add(new Tok(TokKind.Word, fn));
                o.Add(new Tok(TokKind.Punct, "("));
                for (int k = 0; k < parts.Length; k++)
                {
                    if (k > 0) o.Add(new Tok(TokKind.Punct, ","));
                    o.AddRange(parts[k]);
                }
                o.Add(new Tok(TokKind.Punct, ")"));
            }
            switch (name)
            {
                case "CONVERT":
                case "TRY_CONVERT":
                    // The optional third style argument of CONVERT is ignored, unlike SQL Server,
                    // where the style picks the date or number format of the result.
                    if (args.Count >= 2)
                    {
                        Cast(args[0], A(1), o);
                        Hint(args[0], t, close);
                        return close;
                    }
                    break;
                case "CAST":
                case "TRY_CAST":
                    if (args.Count == 1)
                    {
                        int asAt = LastAs(args[0]);
                        if (asAt > 0)
                        {
                            var type = args[0].GetRange(asAt + 1, args[0].Count - asAt - 1);
                            Cast(TSql.Trim(type), Rewrite(TSql.Trim(args[0].GetRange(0, asAt))), o);
                            Hint(TSql.Trim(type), t, close);
                            return close;
                        }
                    }
                    break;
                case "ISNULL":
                    EmitCall("IFNULL", args.Select((x, k) => A(k)).ToArray());
                    return close;
                case "SCOPE_IDENTITY":
                // IDENT_CURRENT ignores its table argument and gives this connection's last
                // inserted rowid. SQL Server instead gives that table's last identity value from
                // any session.
                case "IDENT_CURRENT":
                    Emit("last_insert_rowid()");
                    return close;
                case "COUNT_BIG":
                    EmitCall("COUNT", args.Select((x, k) => A(k)).ToArray());
                    Hint(TSql.Tokenize("bigint"), t, close);
                    return close;
                case "LEFT":
                    if (args.Count == 2) { EmitCall("substr", A(0), TSql.Tokenize("1"), A(1)); return close; }
                    break;
                case "RIGHT":
                    if (args.Count == 2) { EmitCall("SQLRIGHT", A(0), A(1)); return close; }
                    break;
                case "DATEADD":
                case "DATEDIFF":
                case "DATEPART":
                case "DATENAME":
                    if (args.Count >= 2 && args[0].Count == 1 && args[0][0].Kind == TokKind.Word)
                    {
                        var parts = new List<List<Tok>> { new List<Tok> { new Tok(TokKind.Str, args[0][0].Text) } };
                        for (int k = 1; k < args.Count; k++) parts.Add(A(k));
                        EmitCall(name, parts.ToArray());
                        return close;
                    }
                    break;
                case "OBJECT_ID":
                    if (args.Count >= 1 && args[0].Count == 1 && args[0][0].Kind == TokKind.Str)
                    {
                        // Only the last dotted part of the name is used, and any object-type
                        // argument is ignored. The result is the sqlite_master rowid, unlike SQL
                        // Server, which checks schema and type and returns its own object id.
                        var obj = LastNamePart(args[0][0].Text);
                        o.Add(new Tok(TokKind.Punct, "("));
                        o.AddRange(TSql.Tokenize("SELECT rowid FROM sqlite_master WHERE name = "));
                        o.Add(new Tok(TokKind.Str, obj));
                        o.AddRange(TSql.Tokenize(" COLLATE NOCASE)"));
                        return close;
                    }
                    break;
                case "COL_LENGTH":
                    // The result is 1 for an existing column, unlike SQL Server, which returns the
                    // column's defined length in bytes, for example 100 for nvarchar(50).
                    if (args.Count == 2 && args[0].Count == 1 && args[1].Count == 1)
                    {
                        o.Add(new Tok(TokKind.Punct, "("));
                        o.AddRange(TSql.Tokenize("SELECT 1 FROM pragma_table_info("));
                        o.Add(new Tok(TokKind.Str, LastNamePart(args[0][0].Text)));
                        o.AddRange(TSql.Tokenize(") WHERE name = "));
                        o.AddRange(A(1));
                        o.AddRange(TSql.Tokenize(" COLLATE NOCASE)"));
                        return close;
                    }
                    break;
                // Any database id passed to DB_NAME is ignored and the current database name is
                // returned, unlike SQL Server, which names the database with that id.
                case "DB_NAME":
                    o.Add(new Tok(TokKind.Str, Database));
                    return close;
            }
            if ((name == "SUM" || name == "MIN" || name == "MAX" || name == "AVG") && args.Count == 1)
                AggregateHint(args[0], t, close);
            o.Add(t[nameIndex]);
            o.Add(t[open]);
            if (args.Count == 1 && args[0].Count == 1 && args[0][0].Is("MAX"))
                args[0] = new List<Tok> { new Tok(TokKind.Num, "-1") };
            for (int k = 0; k < args.Count; k++)
            {
                if (k > 0) o.Add(new Tok(TokKind.Punct, ","));
                o.AddRange(A(k));
            }
            o.Add(t[close]);
            return close;
        }

        /// <summary>SUM/MIN/MAX of a table column answer in the column's own type (decimal stays decimal).</summary>
        private void AggregateHint(List<Tok> arg, List<Tok> t, int close)
        {
            if (ColumnDeclaration == null) return;
            string alias = null, column;
            if (arg.Count == 1 && arg[0].IsName) column = arg[0].Text;
            else if (arg.Count == 3 && arg[0].IsName && arg[1].IsP(".") && arg[2].IsName) { alias = arg[0].Text; column = arg[2].Text; }
            else return;
            string table = null;
            var s = _statement.Where(x => x.Kind != TokKind.Space).ToList();
            for (int i = 0; i + 1 < s.Count && table == null; i++)
            {
                if (alias == null && s[i].Is("FROM") && s[i + 1].IsName) table = s[i + 1].Text;
                else if (alias != null && i + 2 < s.Count && s[i].IsName && s[i + 1].Is("AS") && s[i + 2].IsName && s[i + 2].Text.Equals(alias, StringComparison.OrdinalIgnoreCase)) table = s[i].Text;
                else if (alias != null && s[i].IsName && s[i].Text.Equals(alias, StringComparison.OrdinalIgnoreCase) && i > 0 && (s[i - 1].Is("FROM") || s[i - 1].Is("JOIN"))) table = s[i].Text;
            }
            if (table == null) return;
            var declared = ColumnDeclaration(table, column);
            if (declared != null)
                Hint(TSql.Tokenize(declared), t, close);
        }

        private static string LastNamePart(string text)
        {
            var parts = text.Split('.');
            return parts[parts.Length - 1].Trim('[', ']', '"');
        }

        private static int LastAs(List<Tok> t)
        {
            int depth = 0, at = -1;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsP("(")) depth++;
                else if (t[i].IsP(")")) depth--;
                else if (depth == 0 && t[i].Is("AS")) at = i;
            }
            return at;
        }

        private void Hint(List<Tok> type, List<Tok> t, int close)
        {
            int k = TSql.NextIndex(t, close);
            if (k < 0 || !t[k].Is("AS")) return;
            int n = TSql.NextIndex(t, k);
            var column = TSql.ColumnTypeOf(TSql.Render(type).Replace("\"", ""));
            if (n >= 0 && t[n].IsName && column != null)
                Hints[t[n].Text] = column;
        }

        private static void Cast(List<Tok> type, List<Tok> expr, List<Tok> o)
        {
            var name = TSql.TypeName(type);
            string fn = null, castAs = null;
            switch (name)
            {
                case "int": case "bigint": case "smallint": case "tinyint": case "integer": castAs = "INTEGER"; break;
                case "bit": fn = "SQLBIT"; break;
                case "float": case "real": case "decimal": case "numeric": case "money": case "smallmoney": castAs = "REAL"; break;
                case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset": fn = "SQLDATETIME"; break;
                case "date": fn = "SQLDATE"; break;
                case "uniqueidentifier": fn = "lower"; break;
                case "varbinary": case "binary": case "image": castAs = "BLOB"; break;
                case "nvarchar": case "varchar": case "nchar": case "char": case "text": case "ntext": case "xml": case "sysname": fn = "SQLTEXT"; break;
            }
            int length = 0;
            // A character type with no length is not truncated at all, unlike SQL Server, where
            // CAST or CONVERT to char, varchar, nchar or nvarchar with no length defaults to 30
            // characters.
            if (fn == "SQLTEXT" && type.Count >= 3 && type[1].IsP("(") && int.TryParse(type[2].Text, out length) && length > 0)
            {
                o.AddRange(TSql.Tokenize("substr("));
                Cast(new List<Tok> { type[0] }, expr, o);
                o.AddRange(TSql.Tokenize(", 1, " + length + ")"));
                return;
            }
            if (fn != null)
            {
                o.Add(new Tok(TokKind.Word, fn));
                o.Add(new Tok(TokKind.Punct, "("));
                o.AddRange(expr);
                o.Add(new Tok(TokKind.Punct, ")"));
            }
            else if (castAs != null)
            {
                o.Add(new Tok(TokKind.Word, "CAST"));
                o.Add(new Tok(TokKind.Punct, "("));
                o.AddRange(expr);
                o.Add(new Tok(TokKind.Word, " AS " + castAs));
                o.Add(new Tok(TokKind.Punct, ")"));
            }
            else
            {
                o.Add(new Tok(TokKind.Punct, "("));
                o.AddRange(expr);
                o.Add(new Tok(TokKind.Punct, ")"));
            }
        }

        // ------------------------------------------------------------ DDL

        private static readonly string[] ColumnConstraintWords =
            { "NOT", "NULL", "CONSTRAINT", "DEFAULT", "PRIMARY", "UNIQUE", "CHECK", "REFERENCES", "COLLATE", "IDENTITY", "ROWGUIDCOL", "FOREIGN", "SPARSE", "CLUSTERED", "NONCLUSTERED", "FILESTREAM" };

        /// <summary>CREATE TABLE name ( defs ) [ON [PRIMARY] ...]: column types kept as declared, IDENTITY as AUTOINCREMENT.</summary>
        internal List<Tok> CreateTable(List<Tok> t)
        {
            int open = t.FindIndex(x => x.IsP("("));
            if (open < 0)
                return t;
            var head = t.GetRange(0, open);
            var defs = TSql.Args(t, open, out int close);
            string identity = null;
            var columns = new List<string>();
            foreach (var def in defs)
            {
                if (def.Count > 0 && def.Any(x => x.Is("IDENTITY")) && !IsTableConstraint(def))
                    identity = def[0].Text;
            }
            foreach (var def in defs)
            {
                if (def.Count == 0) continue;
                if (IsTableConstraint(def))
                {
                    var c = TableConstraint(def, identity);
                    if (c != null) columns.Add(TSql.Render(c));
                }
                else
                    columns.Add(TSql.Render(ColumnDef(def, false)));
            }
            bool temp = head.Any(x => x.Kind == TokKind.Name && x.Text.StartsWith("#"));
            var sql = TSql.Render(Rewrite(head)) + "(" + string.Join(", ", columns) + ")";
            var tableName = head.LastOrDefault(x => x.IsName);
            foreach (var def in defs.Where(d => d.Count > 1 && !IsTableConstraint(d)))
            {
                // rowversion / timestamp: a new value on every update of the row
                var typeName = TSql.TypeName(def.Skip(1).ToList());
                // The trigger stores 8 random bytes on each update, unlike SQL Server, where
                // rowversion takes the next value of a counter for the whole database, so its
                // values only ever grow.
                if (tableName != null && (typeName == "rowversion" || typeName == "timestamp"))
                    sql += "; CREATE TRIGGER " + new Tok(TokKind.Name, tableName.Text + "." + def[0].Text).Sql() + " AFTER UPDATE ON " + tableName.Sql()
                        + " BEGIN UPDATE " + tableName.Sql() + " SET " + def[0].Sql() + " = randomblob(8) WHERE rowid = NEW.rowid; END";
            }
            if (temp)
                sql = sql.Replace("CREATE TABLE", "CREATE TEMP TABLE").Replace("create table", "CREATE TEMP TABLE");
            return TSql.Tokenize(sql);
        }

        private static bool IsTableConstraint(List<Tok> def)
        {
            var w = def[0];
            return w.Kind == TokKind.Word && (w.Is("CONSTRAINT") || w.Is("PRIMARY") || w.Is("UNIQUE") || w.Is("FOREIGN") || w.Is("CHECK") || w.Is("INDEX"));
        }

        private List<Tok> TableConstraint(List<Tok> def, string identity)
        {
            var d = def.ToList();
            if (d[0].Is("CONSTRAINT"))
            {
                int n = TSql.NextIndex(d, 0);
                d = TSql.Trim(d.GetRange(n + 1, d.Count - n - 1));
            }
            if (d.Count == 0 || d[0].Is("INDEX"))
                return null;
            d = d.Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED")).ToList();
            d = CutOptions(d);
            if (d[0].Is("PRIMARY") && identity != null)
            {
                // the IDENTITY column is SQLite's rowid key already; a key on other columns stays unique
                var keyColumns = d.Where(x => x.IsName && !x.Is("PRIMARY") && !x.Is("KEY") && !x.Is("ASC") && !x.Is("DESC")).ToList();
                if (keyColumns.Count == 1 && keyColumns[0].Text.Equals(identity, StringComparison.OrdinalIgnoreCase))
                    return null;
                d = new List<Tok> { new Tok(TokKind.Word, "UNIQUE") }.Concat(d.SkipWhile(x => !x.IsP("("))).ToList();
            }
            return Rewrite(d);
        }

        /// <summary>Drops WITH (...) options and ON [filegroup] that follow a key's column list.</summary>
        private static List<Tok> CutOptions(List<Tok> d)
        {
            int depth = 0;
            for (int i = 0; i < d.Count; i++)
            {
                if (d[i].IsP("(")) depth++;
                else if (d[i].IsP(")")) depth--;
                else if (depth == 0 && (d[i].Is("WITH") || (d[i].Is("ON") && i > 0 && d.Take(i).Any(x => x.IsP(")")) && !d.Take(i).Any(x => x.Is("REFERENCES")))))
                    return TSql.Trim(d.GetRange(0, i));
            }
            return d;
        }

        internal List<Tok> ColumnDef(List<Tok> def, bool adding)
        {
            var name = def[0];
            int typeEnd = 1;
            while (typeEnd < def.Count && !(def[typeEnd].Kind == TokKind.Word && ColumnConstraintWords.Any(w => def[typeEnd].Is(w))))
                typeEnd++;
            var type = TSql.Trim(def.GetRange(1, typeEnd - 1));
            if (type.Count > 0 && type[0].Is("AS"))
                return Rewrite(def);                     // computed column
            var rest = def.GetRange(typeEnd, def.Count - typeEnd);
            var o = new List<Tok> { name, new Tok(TokKind.Space, " ") };
            string typeName = TSql.TypeName(type);
            if (rest.Any(x => x.Is("IDENTITY")))
            {
                // IDENTITY's seed and increment are ignored, so IDENTITY(100,5) still numbers rows
                // from 1 by 1, unlike SQL Server, which starts at 100 and steps by 5.
                o.AddRange(TSql.Tokenize("INTEGER PRIMARY KEY AUTOINCREMENT"));
                return o;
            }
            o.AddRange(Rewrite(type));
            var columnType = TSql.ColumnTypeOf(typeName)?.Type;
            bool isText = columnType == SqlType.Text || columnType == SqlType.Guid;
            bool hasDefault = false, notNull = false;
            for (int i = 0; i < rest.Count; i++)
            {
                var tok = rest[i];
                if (tok.Kind == TokKind.Space) continue;
                if (tok.Is("ROWGUIDCOL") || tok.Is("SPARSE") || tok.Is("CLUSTERED") || tok.Is("NONCLUSTERED") || tok.Is("FILESTREAM"))
                    continue;
                if (tok.Is("COLLATE")) { i = TSql.NextIndex(rest, i); continue; }
                if (tok.Is("NOT") && TSql.NextIndex(rest, i) > 0 && rest[TSql.NextIndex(rest, i)].Is("NULL"))
                {
                    notNull = true;
                    i = TSql.NextIndex(rest, i);
                    continue;
                }
                if (tok.Is("CONSTRAINT")) { i = TSql.NextIndex(rest, i); continue; }
                if (tok.Is("DEFAULT"))
                {
                    hasDefault = true;
                    int n = TSql.NextIndex(rest, i);
                    List<Tok> expr;
                    if (rest[n].IsP("(")) { int c = Close(rest, n); expr = rest.GetRange(n, c - n + 1); i = c; }
                    else if (n + 1 < rest.Count && rest[n + 1].IsP("(")) { int c = Close(rest, n + 1); expr = rest.GetRange(n, c - n + 1); i = c; }
                    else { expr = new List<Tok> { rest[n] }; i = n; }
                    o.AddRange(TSql.Tokenize(" DEFAULT ("));
                    o.AddRange(Rewrite(expr));
                    o.Add(new Tok(TokKind.Punct, ")"));
                    continue;
                }
                if (tok.Is("PRIMARY") || tok.Is("UNIQUE") || tok.Is("NULL") || tok.Is("KEY") || tok.Is("REFERENCES") || tok.Is("CHECK") || tok.Is("FOREIGN"))
                {
                    if (tok.Is("REFERENCES") || tok.Is("CHECK"))
                    {
                        // keep REFERENCES t(col) / CHECK (expr) as written
                        o.Add(new Tok(TokKind.Space, " "));
                        o.AddRange(Rewrite(TSql.Trim(rest.GetRange(i, rest.Count - i))));
                        break;
                    }
                    o.Add(new Tok(TokKind.Space, " "));
                    o.Add(tok);
                    continue;
                }
                o.Add(new Tok(TokKind.Space, " "));
                o.Add(tok);
            }
            // When a column is added with NOT NULL but no DEFAULT, it is left nullable. SQL Server
            // keeps it NOT NULL and refuses the change on a table that already has rows.
            if (notNull && !(adding && !hasDefault))
                o.AddRange(TSql.Tokenize(" NOT NULL"));
            if ((typeName == "rowversion" || typeName == "timestamp") && !hasDefault)
                o.AddRange(TSql.Tokenize(" DEFAULT (randomblob(8))"));
            // Text and uniqueidentifier columns always compare case-insensitively here, and any
            // declared COLLATE is dropped, unlike SQL Server, which compares by the column's
            // declared or default collation.
            if (isText)
                o.AddRange(TSql.Tokenize(" COLLATE NOCASE"));
            return o;
        }
    }

    internal sealed class SqlError : Exception
    {
        internal readonly int Number;
        internal readonly byte Class;
        internal SqlError(int number, string message, byte severity = 16) : base(message) { Number = number; Class = severity; }
    }
}
