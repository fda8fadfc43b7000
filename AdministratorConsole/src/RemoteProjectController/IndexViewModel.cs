/*
 * Page model for the remote-project list: the user, the projects and the menu state, with a
 * builder for the project-list partial's model.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.RemoteProjectController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.RemoteProjectController 
{
    public class IndexViewModel
    {
        public IndexViewModel()
        {
            RemoteProjects = new List<RemoteProject>();
        }
        public RevitUser DalrafenUser { get; set; }
        public IList<RemoteProject> RemoteProjects { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public ProjectListPartialViewModel GetProjectListPartialViewModel()
        {
            // Passes the same list and user objects to the partial, replacing the partial's empty
            // default list, so both models share one list instance.
            return new ProjectListPartialViewModel
            {
                RemoteProjects = RemoteProjects,
                DalrafenUser = DalrafenUser
            };
        }
    }
}
