/*
 * Brings a project database's space planning schema up to date with DbUp. It fills the database
 * name into the shared connection template and selects the embedded scripts whose resource names
 * contain ProgrammingScripts. It runs those scripts with projectId as a variable, only when some
 * are pending, and logs and rethrows any failure.
 */
using DbUp;
using DbUp.Engine;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Globals;
using log4net;

namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    public class SetupService : ISpacePlanningService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void InitializeProjectSpacePlanning(string databaseName, int projectId)
        {
            // For databaseName "Proj7", the "[DatabaseName]" token becomes "Proj7". The projectId
            // integer reaches the scripts in its string form.
            var upgrader = DeployChanges.To
                .SqlDatabase(DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", databaseName))
                .WithScriptsEmbeddedInAssembly(System.Reflection.Assembly.GetExecutingAssembly(), it => it.Contains("ProgrammingScripts"))
                .WithVariable("projectId", projectId.ToString())
                .LogToConsole()
                .Build();


            // When every selected script is already journaled, the method returns without logging
            // or running anything.
            if (upgrader.IsUpgradeRequired())
            {
                _Log.Info("Initialize Project Level Space Planning Settings [DBUp]");
                _Log.Info("Scripts to execute: " + string.Join(",", upgrader.GetScriptsToExecute().Select(s => s.Name)));
                var result = upgrader.PerformUpgrade();
                if (!result.Successful)
                {
                    _Log.Error(result.Error);
                    // Throwing stops initialization, and the DbUp error is kept as the inner
                    // exception.
                    throw new System.InvalidOperationException("Space planning database initialization failed.", result.Error);
                }
            }
        }
    }
}
