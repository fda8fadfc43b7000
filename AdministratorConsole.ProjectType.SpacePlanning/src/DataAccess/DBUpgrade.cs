/*
 * Applies pending embedded SQL scripts to the database named by the shared connection string using
 * DbUp, and logs the start and any failure. Upgrade is static, takes no arguments and returns
 * nothing, so a failed run shows only in the log.
 */
using AdministratorConsole.Core.Globals;
using DbUp;
using log4net;
using System.Reflection;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess
{
    /// <summary>
    /// Runs the SQL scripts embedded in this assembly, except a project database's ProgrammingScripts, against the main database.
    /// </summary>
    public class DBUpgrade
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void Upgrade()
        {
            _log.Info("Space Planning DB Upgrade");

            string connectionString = DatabaseConnectionStrings.DatabaseConnectionString;

            DbUp.Engine.DatabaseUpgradeResult result = DeployChanges.To
                .SqlDatabase(connectionString)
                .WithScriptsEmbeddedInAssembly(System.Reflection.Assembly.GetExecutingAssembly(), s => !s.Contains("ProgrammingScripts"))
                .Build()
                .PerformUpgrade();

            // The failure is logged with its exception and not thrown, so the caller carries on
            // after a failed upgrade.
            if (!result.Successful)
            {
                _log.Error("Error performing Space Planning DB Upgrade", result.Error);
            }
        }
    }
}
