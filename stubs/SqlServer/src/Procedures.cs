// Stand-in for SQL Server's stored procedures: CREATE PROCEDURE keeps the procedure's parameters
// and body in the database (table sqlitestandin_procedures, hidden from the catalog views); EXEC
// in a batch, or an RPC request by name (SqlCommand with CommandType.StoredProcedure), binds the
// arguments to the parameters (by name, else by position, else the default, else NULL) and runs
// the body as a batch with those variables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    internal sealed partial class SqlSession
    {
        private const string ProcedureTable = "sqlitestandin_procedures";

        /// <summary>CREATE [OR ALTER] PROC[EDURE] name [(]@p type [= default], ...[)] AS body: stored, replacing one of that name.</summary>
        private bool CreateProcedure(string sql, Run run)
        {
            if (sql.IndexOf("PROC", StringComparison.OrdinalIgnoreCase) < 0)
                return false;
            var t = TSql.Tokenize(sql);
            var s = Significant(t);
            int at = s.Count > 3 && s[1].Is("OR") && s[2].Is("ALTER") ? 3 : 1;
            if (s.Count < 3 || !s[0].Is("CREATE") || !(s[at].Is("PROC") || s[at].Is("PROCEDURE")))
                return false;
            int asAt = s.FindIndex(at, x => x.Is("AS"));
            if (asAt < 0)
                throw new SqlError(102, "Incorrect syntax near '" + s.Last().Text + "'.");
            int nameEnd = at + 1;
            while (nameEnd + 1 < asAt && s[nameEnd + 1].IsP(".")) nameEnd += 2;
            var parameters = s.GetRange(nameEnd + 1, asAt - nameEnd - 1);
            if (parameters.Count > 1 && parameters[0].IsP("(") && parameters.Last().IsP(")"))
                parameters = parameters.GetRange(1, parameters.Count - 2);
            var body = t.SkipWhile(x => x != s[asAt]).Skip(1);
            Exec("CREATE TABLE IF NOT EXISTS " + ProcedureTable + " (name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT)");
            Query(TSql.Tokenize("INSERT OR REPLACE INTO " + ProcedureTable + " VALUES (@name, @parameters, @body)"), new Run
            {
                Vars = new Dictionary<string, object> { ["@name"] = s[nameEnd].Text, ["@parameters"] = string.Join(" ", parameters.Select(x => x.Sql())), ["@body"] = TSql.Render(body) }
            }, out _);
            Done(run, 0, -1);
            return true;
        }

        /// <summary>The stored procedure's parameters (name, default expression) and body; null when there is none.</summary>
        private (List<(string Name, List<Tok> Default)> Parameters, string Body)? Procedure(string name)
        {
            List<object[]> rows;
            try
            {
                rows = Query(TSql.Tokenize("SELECT parameters, body FROM " + ProcedureTable + " WHERE name = @name"),
                    new Run { Vars = new Dictionary<string, object> { ["@name"] = name } }, out _);
            }
            catch (SqlError) { return null; }   // no procedure was ever created in this database
            if (rows.Count == 0)
                return null;
            var parameters = SplitTop(TSql.Tokenize((string)rows[0][0])).Where(p => p.Count > 0).Select(p =>
            {
                int eq = p.FindIndex(x => x.IsP("="));
                return (p[0].Text, eq < 0 ? null : TSql.Trim(p.Skip(eq + 1).Where(x => !x.Is("OUTPUT") && !x.Is("OUT")).ToList()));
            }).ToList();
            return (parameters, (string)rows[0][1]);
        }

        /// <summary>The procedure's variables: each parameter from the argument of its name, else the one at its position, else its default.</summary>
        private Dictionary<string, object> BindParameters(List<(string Name, List<Tok> Default)> parameters, IList<(string Name, Func<object> Value)> args, Run run)
        {
            var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < parameters.Count; i++)
            {
                var p = parameters[i];
                var named = args.FirstOrDefault(a => string.Equals(a.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                if (named.Value != null)
                    vars[p.Name] = named.Value();
                else if (i < args.Count && string.IsNullOrEmpty(args[i].Name))
                    vars[p.Name] = args[i].Value();
                else
                    vars[p.Name] = p.Default == null ? null : Scalar(Translate(TSql.Tokenize("SELECT ").Concat(p.Default).ToList(), out _), run);
            }
            return vars;
        }

        /// <summary>EXEC [schema.]name [@p =] value, ...: runs a stored procedure of this database; false when there is none.</summary>
        private bool ExecProcedure(List<Tok> s, Run run)
        {
            int nameEnd = 1;
            while (nameEnd + 2 < s.Count && s[nameEnd + 1].IsP(".")) nameEnd += 2;
            var proc = s.Count > 1 ? Procedure(s[nameEnd].Text) : null;
            if (proc == null)
                return false;
            var args = SplitTop(s.Skip(nameEnd + 1).ToList()).Where(a => a.Count > 0).Select(a =>
            {
                bool named = a.Count > 2 && a[0].Kind == TokKind.Var && a[1].IsP("=");
                var value = a.Skip(named ? 2 : 0).ToList();
                return (named ? a[0].Text : null, (Func<object>)(() => Scalar(Translate(TSql.Tokenize("SELECT ").Concat(value).ToList(), out _), run)));
            }).ToList();
            var vars = BindParameters(proc.Value.Parameters, args, run);
            var inner = new Run { W = run.W, Vars = vars, Rpc = run.Rpc, Tables = run.Tables };
            RunBatchText(proc.Value.Body, inner);
            return true;
        }

        /// <summary>An RPC request by procedure name (CommandType.StoredProcedure).</summary>
        internal void ExecuteProcedure(string name, List<(string Name, object Value)> values, TokenWriter w)
        {
            var proc = _db == null ? null : Procedure(name.Split('.').Last().Trim('[', ']'));
            if (proc == null)
            {
                w.Error(2812, "Could not find stored procedure '" + name + "'.", 16);
                w.Done(0xFE, 0x02, 0, 0);
                return;
            }
            var args = values.Select(v => (v.Name, (Func<object>)(() => v.Value))).ToList();
            var vars = BindParameters(proc.Value.Parameters, args, new Run { Vars = new Dictionary<string, object>() });
            Execute(proc.Value.Body, vars, w, true);
        }
    }
}
