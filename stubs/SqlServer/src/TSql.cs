// Stand-in for SQL Server's T-SQL front end: splits a batch into statements (no semicolons
// needed, IF/ELSE, BEGIN...END) and rewrites each statement into SQLite's dialect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal enum TokKind { Word, Name, Str, Num, Var, Punct, Space, Blob }

    internal sealed class Tok
    {
        internal TokKind Kind;
        internal string Text;
        internal Tok(TokKind kind, string text) { Kind = kind; Text = text; }
        internal bool Is(string word) => (Kind == TokKind.Word) && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
        internal bool IsP(string p) => Kind == TokKind.Punct && Text == p;
        internal bool IsName => Kind == TokKind.Word || Kind == TokKind.Name;
        public override string ToString() => Text;

        internal string Sql()
        {
            switch (Kind)
            {
                case TokKind.Name: return "\"" + Text.Replace("\"", "\"\"") + "\"";
                case TokKind.Str: return "'" + Text.Replace("'", "''") + "'";
                case TokKind.Blob: return "X'" + Text + "'";
                default: return Text;
            }
        }
    }

    internal sealed class Statement
    {
        internal List<Tok> Tokens;                 // a simple statement
        internal List<Tok> Condition;              // IF
        internal Statement Then, Else;
        internal List<Statement> Block;            // BEGIN ... END
    }

    internal static class TSql
    {
        internal static List<Tok> Tokenize(string sql)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    list.Add(new Tok(TokKind.Space, " "));
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    list.Add(new Tok(TokKind.Space, " "));
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    list.Add(new Tok(TokKind.Space, " "));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                {
                    // SQL Server types N'...' as nvarchar and a plain '...' as varchar; this stub
                    // drops the N and makes both the same Str token.
                    if (c != '\'') i++;
                    list.Add(new Tok(TokKind.Str, Quoted(sql, ref i, '\'', '\'')));
                }
                else if (c == '[')
                    list.Add(new Tok(TokKind.Name, Quoted(sql, ref i, '[', ']')));
                else if (c == '"')
                    list.Add(new Tok(TokKind.Name, Quoted(sql, ref i, '"', '"')));
                else if (c == '0' && i + 1 < sql.Length && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < sql.Length && Uri.IsHexDigit(sql[i])) i++;
                    var hex = sql.Substring(start + 2, i - start - 2);
                    list.Add(new Tok(TokKind.Blob, hex.Length % 2 == 1 ? "0" + hex : hex));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < sql.Length && (char.IsDigit(sql[i + 1]) || sql[i + 1] == '-' || sql[i + 1] == '+'))
                    {
                        i += 2;
                        while (i < sql.Length && char.IsDigit(sql[i])) i++;
                    }
                    list.Add(new Tok(TokKind.Num, sql.Substring(start, i - start)));
                }
                else if (c == '@' || c == '#' || char.IsLetter(c) || c == '_')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    var text = sql.Substring(start, i - start);
                    list.Add(new Tok(c == '@' ? TokKind.Var : TokKind.Word, text));
                }
                else
                {
                    string two = i + 1 < sql.Length ? sql.Substring(i, 2) : null;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "!<" || two == "!>")
                    {
                        list.Add(new Tok(TokKind.Punct, two == "!<" ? ">=" : two == "!>" ? "<=" : two));
                        i += 2;
                    }
                    else
                    {
                        list.Add(new Tok(TokKind.Punct, c.ToString()));
                        i++;
                    }
                }
            }
            return list;
        }

        private static string Quoted(string sql, ref int i, char open, char close)
        {
            var sb = new StringBuilder();
            i++;
            while (i < sql.Length)
            {
                if (sql[i] == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close) { sb.Append(close); i += 2; continue; }
                    i++;
                    return sb.ToString();
                }
                sb.Append(sql[i++]);
            }
            return sb.ToString();
        }

        // ---------------------------------------------------------------- splitting

        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "DECLARE", "SET", "USE", "EXEC", "EXECUTE",
            "TRUNCATE", "IF", "PRINT", "BEGIN", "COMMIT", "ROLLBACK", "WHILE", "RETURN", "GO", "MERGE", "GRANT", "RAISERROR", "THROW"
        };

        internal static List<Statement> Split(List<Tok> tokens)
        {
            var toks = tokens;
            int pos = 0;
            var list = new List<Statement>();
            while (true)
            {
                var s = ParseStatement(toks, ref pos, false);
                if (s == null)
                    break;
                list.Add(s);
            }
            return list;
        }

        private static void SkipSpace(List<Tok> t, ref int pos)
        {
            while (pos < t.Count && (t[pos].Kind == TokKind.Space || t[pos].IsP(";"))) pos++;
        }

        private static Tok NextSignificant(List<Tok> t, int pos)
        {
            for (int i = pos; i < t.Count; i++)
                if (t[i].Kind != TokKind.Space)
                    return t[i];
            return null;
        }

        private static Statement ParseStatement(List<Tok> t, ref int pos, bool inBlock)
        {
            SkipSpace(t, ref pos);
            if (pos >= t.Count)
                return null;
            var first = t[pos];
            if (inBlock && first.Is("END"))
                return null;
            if (first.Is("BEGIN"))
            {
                var next = NextSignificant(t, pos + 1);
                if (next != null && !next.Is("TRAN") && !next.Is("TRANSACTION") && !next.Is("DISTRIBUTED"))
                {
                    pos++;
                    bool tryBlock = next.Is("TRY");
                    if (tryBlock) { SkipSpace(t, ref pos); pos++; }
                    var block = new List<Statement>();
                    while (true)
                    {
                        var s = ParseStatement(t, ref pos, true);
                        if (s == null)
                            break;
                        block.Add(s);
                    }
                    SkipSpace(t, ref pos);
                    if (pos < t.Count && t[pos].Is("END")) pos++;
                    if (tryBlock)
                    {
                        // END TRY BEGIN CATCH ... END CATCH: the catch part is skipped
                        SkipSpace(t, ref pos); if (pos < t.Count && t[pos].Is("TRY")) pos++;
                        SkipSpace(t, ref pos);
                        // SQL Server runs the CATCH block when the TRY block raises an error; here
                        // the CATCH statements are passed over and never become part of the
                        // returned Statement.
                        if (pos < t.Count && t[pos].Is("BEGIN"))
                        {
                            int depth = 0;
                            for (; pos < t.Count; pos++)
                            {
                                if (t[pos].Is("BEGIN")) depth++;
                                else if (t[pos].Is("END")) { depth--; if (depth == 0) { pos++; SkipSpace(t, ref pos); if (pos < t.Count && t[pos].Is("CATCH")) pos++; break; } }
                            }
                        }
                    }
                    return new Statement { Block = block };
                }
            }
            if (first.Is("IF"))
            {
                pos++;
                var cond = Collect(t, ref pos, inBlock, true);
                var then = ParseStatement(t, ref pos, inBlock);
                Statement otherwise = null;
                SkipSpace(t, ref pos);
                if (pos < t.Count && t[pos].Is("ELSE"))
                {
                    pos++;
                    otherwise = ParseStatement(t, ref pos, inBlock);
                }
                return new Statement { Condition = cond, Then = then, Else = otherwise };
            }
            var tokens = Collect(t, ref pos, inBlock, false);
            return new Statement { Tokens = tokens };
        }

        /// <summary>Collects one statement's tokens (or an IF condition) up to the next statement start.</summary>
        private static List<Tok> Collect(List<Tok> t, ref int pos, bool inBlock, bool condition)
        {
            var result = new List<Tok>();
            int depth = 0;
            string firstWord = null;
            bool sawSelect = false, sawSet = false, sawValues = false;
            Tok prev = null;
            while (pos < t.Count)
            {
                var tok = t[pos];
                if (depth == 0)
                {
                    if (tok.IsP(";"))
                    {
                        pos++;
                        break;
                    }
                    if (tok.Kind == TokKind.Word && result.Count > 0 && (condition ? prev != null : firstWord != null))
                    {
                        if ((tok.Is("ELSE") || (inBlock && tok.Is("END"))) && !InCase(result))
                            break;
                        if (StatementStarts.Contains(tok.Text) && !Continues(tok, prev, NextSignificant(t, pos + 1), firstWord, sawSelect, sawSet, sawValues, result))
                            break;
                    }
                }
                if (tok.IsP("(")) depth++;
                if (tok.IsP(")")) depth--;
                if (depth == 0 && tok.Kind == TokKind.Word)
                {
                    if (firstWord == null) firstWord = tok.Text.ToUpperInvariant();
                    else if (tok.Is("SELECT")) sawSelect = true;
                    else if (tok.Is("SET")) sawSet = true;
                    else if (tok.Is("VALUES")) sawValues = true;
                }
                result.Add(tok);
                if (tok.Kind != TokKind.Space)
                    prev = tok;
                pos++;
            }
            while (result.Count > 0 && result[result.Count - 1].Kind == TokKind.Space)
                result.RemoveAt(result.Count - 1);
            while (result.Count > 0 && result[0].Kind == TokKind.Space)
                result.RemoveAt(0);
            return result;
        }

        private static bool InCase(List<Tok> tokens)
        {
            int open = 0;
            foreach (var tok in tokens)
            {
                if (tok.Is("CASE")) open++;
                else if (tok.Is("END")) open--;
            }
            return open > 0;
        }

        private static readonly HashSet<string> ObjectKinds = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "TABLE", "VIEW", "INDEX", "PROCEDURE", "PROC", "FUNCTION", "DATABASE", "TRIGGER", "SCHEMA", "TYPE", "STATISTICS"
        };

        private static bool Continues(Tok tok, Tok prev, Tok next, string firstWord, bool sawSelect, bool sawSet, bool sawValues, List<Tok> so)
        {
            if (prev == null)
                return true;
            if (prev.Is("ON") && (firstWord == "CREATE" || firstWord == "ALTER"))
                return true;
            if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("AS")
                || prev.Is("TABLE") || prev.Is("VIEW") || prev.Is("INDEX") || prev.Is("PROCEDURE") || prev.Is("FUNCTION")
                || prev.Is("DATABASE") || prev.Is("TRIGGER") || prev.Is("EXISTS"))
                return true;
            if (InCase(so))
                return true;
            if (firstWord == "MERGE")    // a MERGE ends only at its semicolon
                return true;
            if (tok.Is("SELECT") && (firstWord == "INSERT" || firstWord == "WITH") && !sawSelect && !sawValues)
                return true;
            if (tok.Is("SET") && firstWord == "UPDATE" && !sawSet)
                return true;
            if (tok.Is("SET") && (prev.Is("DELETE") || prev.Is("UPDATE")))
                return true;
            if (firstWord == "ALTER" && tok.Is("ALTER"))
                return next != null && next.Is("COLUMN");
            if (firstWord == "ALTER" && tok.Is("DROP"))
                return next != null && !(next.Kind == TokKind.Word && ObjectKinds.Contains(next.Text));
            if (firstWord == "ALTER" && tok.Is("SET"))
                return !sawSet && next != null && (next.IsP("(") || so.Any(x => x.Is("DATABASE")));
            if (firstWord == "WITH" && !sawSelect && (tok.Is("INSERT") || tok.Is("UPDATE") || tok.Is("DELETE")))
                return true;
            if (firstWord == "INSERT" && (tok.Is("EXEC") || tok.Is("EXECUTE")) && !sawValues && !sawSelect)
                return true;
            if ((firstWord == "CREATE" || firstWord == "ALTER") && (prev.Is("INSERT") || prev.Is("UPDATE") || prev.Is("DELETE") || prev.IsP(",")))
                return true;
            return false;
        }

        // ---------------------------------------------------------------- rewriting

        internal static string Render(IEnumerable<Tok> tokens)
        {
            var sb = new StringBuilder();
            foreach (var t in tokens)
                sb.Append(t.Sql());
            return sb.ToString();
        }

        internal static List<List<Tok>> Args(List<Tok> t, int open, out int close)
        {
            var args = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                var tok = t[i];
                if (tok.IsP("("))
                {
                    depth++;
                    if (depth == 1) continue;
                }
                else if (tok.IsP(")"))
                {
                    depth--;
                    if (depth == 0)
                    {
                        args.Add(Trim(cur));
                        close = i;
                        if (args.Count == 1 && args[0].Count == 0) args.Clear();
                        return args;
                    }
                }
                else if (tok.IsP(",") && depth == 1)
                {
                    args.Add(Trim(cur));
                    cur = new List<Tok>();
                    continue;
                }
                cur.Add(tok);
            }
            close = t.Count - 1;
            args.Add(Trim(cur));
            return args;
        }

        internal static List<Tok> Trim(List<Tok> t)
        {
            int a = 0, b = t.Count;
            while (a < b && t[a].Kind == TokKind.Space) a++;
            while (b > a && t[b - 1].Kind == TokKind.Space) b--;
            return t.GetRange(a, b - a);
        }

        internal static int NextIndex(List<Tok> t, int i)
        {
            for (int j = i + 1; j < t.Count; j++)
                if (t[j].Kind != TokKind.Space)
                    return j;
            return -1;
        }

        internal static string TypeName(List<Tok> type)
        {
            var first = type.FirstOrDefault(x => x.Kind != TokKind.Space);
            return first == null ? "" : first.Text.ToLowerInvariant();
        }

        internal static Column ColumnTypeOf(string declared)
        {
            if (string.IsNullOrEmpty(declared))
                return null;
            var d = declared.Trim().ToLowerInvariant();
            int paren = d.IndexOf('(');
            string name = (paren < 0 ? d : d.Substring(0, paren)).Trim();
            var c = new Column();
            switch (name)
            {
                case "int": case "integer": c.Type = SqlType.Int; break;
                case "bigint": c.Type = SqlType.BigInt; break;
                case "smallint": c.Type = SqlType.SmallInt; break;
                case "tinyint": c.Type = SqlType.TinyInt; break;
                case "bit": c.Type = SqlType.Bit; break;
                // In SQL Server float(n) with n from 1 to 24 is a four-byte real; here every float
                // maps to Float whatever its n, because the part in parentheses is not read for
                // this type.
                case "float": c.Type = SqlType.Float; break;
                case "real": c.Type = SqlType.Real; break;
                case "decimal": case "numeric": case "money": case "smallmoney":
                    c.Type = SqlType.Decimal;
                    c.Precision = 18; c.Scale = name.EndsWith("money") ? 4 : 0;
                    if (paren >= 0)
                    {
                        var parts = d.Substring(paren + 1).TrimEnd(')').Split(',');
                        if (int.TryParse(parts[0].Trim(), out var p) && p > 0) c.Precision = p;
                        if (parts.Length > 1 && int.TryParse(parts[1].Trim(), out var s)) c.Scale = s;
                    }
                    break;
                // SQL Server keeps these five types apart; this stub maps all of them to DateTime,
                // so a datetimeoffset loses its offset and a date is typed as a date and time.
                case "datetime": case "datetime2": case "smalldatetime": case "date": case "datetimeoffset": c.Type = SqlType.DateTime; break;
                case "uniqueidentifier": c.Type = SqlType.Guid; break;
                case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": case "blob": c.Type = SqlType.Binary; break;
                // The declared length, as in varchar(10), is dropped here, and the returned Column
                // has no field for it, so nothing in it limits text length the way SQL Server
                // does.
                case "nvarchar": case "varchar": case "nchar": case "char": case "text": case "ntext": case "xml": case "sysname": c.Type = SqlType.Text; break;
                case "time": c.Type = SqlType.Time; break;
                // Type names missing from this switch, such as sql_variant, geography or
                // hierarchyid, give null here, although SQL Server accepts them.
                default: return null;
            }
            return c;
        }
    }
}
