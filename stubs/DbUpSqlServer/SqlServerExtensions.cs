// Stands in for dbup-sqlserver's SqlServerExtensions, SqlConnectionManager, SqlScriptExecutor and
// SqlTableJournal (its package needs Microsoft.Data.SqlClient, which does not run under Mono); the
// connection is System.Data.SqlClient's.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using DbUp.Builder;
using DbUp.Engine;
using DbUp.Engine.Output;
using DbUp.Engine.Transactions;
using DbUp.Support;

namespace DbUp
{
    public static class SqlServerExtensions
    {
        /// <summary>Upgrades the SQL Server database of the connection string; scripts are journalled in dbo.SchemaVersions.</summary>
        public static UpgradeEngineBuilder SqlDatabase(this SupportedDatabases supported, string connectionString, string schema = null)
        {
            var builder = new UpgradeEngineBuilder();
            builder.Configure(c => c.ConnectionManager = new SqlConnectionManager(connectionString));
            builder.Configure(c => c.ScriptExecutor = new SqlScriptExecutor(() => c.ConnectionManager, () => c.Log, schema, () => c.VariablesEnabled, c.ScriptPreprocessors, () => c.Journal));
            builder.Configure(c => c.Journal = new SqlTableJournal(() => c.ConnectionManager, () => c.Log, schema, "SchemaVersions"));
            return builder;
        }
    }

    public class SqlServerObjectParser : SqlObjectParser
    {
        public SqlServerObjectParser() : base("[", "]") { }
    }

    public class SqlConnectionManager : DatabaseConnectionManager
    {
        public SqlConnectionManager(string connectionString)
            : base(new DelegateConnectionFactory(log => new SqlConnection(connectionString))) { }

        /// <summary>Splits a script into batches on lines holding only GO.</summary>
        public override IEnumerable<string> SplitScriptIntoCommands(string scriptContents)
        {
            // Unlike dbup-sqlserver, whose splitter ignores GO inside comments and string
            // literals, this regex splits on any line holding only GO, even one within a block
            // comment or a quoted string, and trims each batch.
            return Regex.Split(scriptContents, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => s.Trim());
        }
    }

    public class SqlScriptExecutor : ScriptExecutor
    {
        public SqlScriptExecutor(Func<IConnectionManager> connectionManagerFactory, Func<IUpgradeLog> log, string schema,
            Func<bool> variablesEnabled, IEnumerable<IScriptPreprocessor> scriptPreprocessors, Func<IJournal> journalFactory)
            : base(connectionManagerFactory, new SqlServerObjectParser(), log, schema, variablesEnabled, scriptPreprocessors, journalFactory) { }

        protected override string GetVerifySchemaSql(string schema)
        {
            return $"IF NOT EXISTS (SELECT * FROM sys.schemas WHERE name = N'{schema}') EXEC('CREATE SCHEMA [{schema}]')";
        }

        protected override void ExecuteCommandsWithinExceptionHandler(int index, SqlScript script, Action executeCallback)
        {
            try
            {
                executeCallback();
            }
            catch (SqlException exception)
            {
                Log().LogError("SQL exception has occurred in script: '{0}'", script.Name);
                Log().LogError("Script block number: {0}; Error code {1}; Message: {2}", index, exception.Number, exception.Message);
                throw;
            }
        }
    }

    public class SqlTableJournal : TableJournal
    {
        public SqlTableJournal(Func<IConnectionManager> connectionManager, Func<IUpgradeLog> logger, string schema, string table)
            : base(connectionManager, logger, new SqlServerObjectParser(), schema, table) { }

        protected override string GetInsertJournalEntrySql(string scriptName, string applied)
        {
            return $"insert into {FqSchemaTableName} (ScriptName, Applied) values ({scriptName}, {applied})";
        }

        protected override string GetJournalEntriesSql()
        {
            return $"select [ScriptName] from {FqSchemaTableName} order by [ScriptName]";
        }

        protected override string CreateSchemaTableSql(string quotedPrimaryKeyName)
        {
            return $@"create table {FqSchemaTableName} (
    [Id] int identity(1,1) not null constraint {quotedPrimaryKeyName} primary key,
    [ScriptName] nvarchar(255) not null,
    [Applied] datetime not null
)";
        }
    }
}
