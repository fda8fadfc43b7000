/*
 * Holds the data for the external-model form and the add-project form, pairing a new project with
 * the choices the form offers. AddViewModel starts with an empty project-type array and an empty
 * parameter list, but AvailableOffices and AvailableProjects stay null until the caller fills
 * them.
 */
using AdministratorConsole.Core.Models.DB;
using System.Web.UI.WebControls;

namespace AdministratorConsole.Models.ProjectController
{
    public class AddExternalModelViewModel
    {
        public Core.Models.DB.Project Project { get; set; }

    }

    public class AddViewModel : ProjectControllerViewModel
    {
        public AddViewModel()
        {
            // An empty array lets the type list be walked before any types are loaded.
            AvailableProjectTypes = new ProjectType[0];
        }

        public ProjectType[] AvailableProjectTypes { get; set; }
        public Office []AvailableOffices { get; set; }
        public Core.Models.DB.Project NewProject { get; set; }
        public System.Collections.Generic.IList<ServerController.ProjectParameterSettingsViewModel> ProjectParameters { get; set; } = new System.Collections.Generic.List<ServerController.ProjectParameterSettingsViewModel>();
        public System.Collections.Generic.List<Core.Models.DB.Project> AvailableProjects { get; set; }

        public string AddProjectMessage { get; set; }

    }
}
