using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Models.ProjectController
{
    /// <summary>
    /// Base of the plug-in's project pages: the console's project page model with the project's home data.
    /// </summary>
    public class MainViewModel : ProjectControllerViewModel
    {
        public AdministratorConsole.Core.Services.Models.ProjectHome ProjectHome { get; set; }
    }
}

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>The project a plug-in page is about.</summary>
    public class ProjectHome
    {
        public ProjectHome(Project project, string databaseConnectionString, string projectConnectionString, ILog log)
        {
            Project = project;
        }

        public Project Project { get; }
    }
}
