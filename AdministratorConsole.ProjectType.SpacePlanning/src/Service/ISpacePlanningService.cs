/*
 * Sets up space planning for a project, given its database name and id.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    public interface ISpacePlanningService
    {
        void InitializeProjectSpacePlanning(string databaseName, int projectId);
    }
}
