/*
 * Adds the current server name and a list of remote projects to the inherited project view model.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ProjectController
{
    public class AllProjectsViewModel : ProjectControllerViewModel
    {
        public AllProjectsViewModel()
        {

        }

        public string CurrentServer { get; set; }
        public List<RemoteProject> AllRemoteProjects { get; set; }
    }
}
