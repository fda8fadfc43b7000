using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.RevitContentController.Partials
{
    /// <summary>
    /// One row of the Revit content grid, with the project the content belongs to (null for
    /// content of no project).
    /// </summary>
    public class RevitContentWrapper
    {
        public RevitContentWrapper(RevitContent revitContent) : this(null, revitContent)
        {
        }

        public RevitContentWrapper(Project project, RevitContent revitContent)
        {
            Project = project;
            RevitContent = revitContent;
        }

        public Project Project { get; }
        public RevitContent RevitContent { get; }
    }
}
