using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    /// <summary>
    /// One card of the project list.
    /// </summary>
    public class ProjectListWrapper
    {
        public ProjectListWrapper(Project project)
        {
            Project = project;
        }

        public Project Project { get; }
    }
}
