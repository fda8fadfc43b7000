/*
 * Builds a program service for one project on each call, with nothing cached. It reads the project
 * row through the console's repository, puts the project's database name into the project
 * connection string template, and gives every project-database repository that string.
 * ParametersRepository is built without a connection string.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Service;

namespace AdministratorConsole.ProjectType.SpacePlanning.Helpers
{
    /// <summary>
    /// The program service of one project (by its external id), on the project's own database.
    /// </summary>
    public static class ProjectProgramServiceHelper
    {
        public static IProjectProgramService GetProgramServiceInstance(string projectId)
        {
            var project = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString).GetProject(projectId);
            // If GetProject returns null, reading ProjectDatabase throws a NullReferenceException
            // before any repository exists.
            var projectDatabase = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
            return new ProjectProgramService(
                new RequirementsRepository(projectDatabase),
                new ActualSpaceRepository(projectDatabase),
                new ScenarioRepository(projectDatabase),
                new AdjacencyRuleRepository(projectDatabase),
                new ParametersRepository());
        }
    }
}
