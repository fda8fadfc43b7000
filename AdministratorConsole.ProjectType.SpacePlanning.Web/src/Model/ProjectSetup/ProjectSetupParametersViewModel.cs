using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    /// <summary>
    /// Project Setup Parameters
    /// </summary>
    public class ProjectSetupParametersViewModel : SpacePlanningViewModel
    {
        /// <summary>
        /// The section currently being viewed
        /// </summary>
        public string Section { get; set; }
        /// <summary>
        /// Flag for allowing/restricting access to area only users
        /// </summary>
        public bool HasAdministratorAccess { get; set; }
    }
}
