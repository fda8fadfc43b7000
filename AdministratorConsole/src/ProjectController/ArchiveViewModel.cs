/*
 * Holds server processes for the archive page and builds the list partial's model from them.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using AdministratorConsole.Models.ProjectController.Partials;

namespace AdministratorConsole.Models.ProjectController
{
    public class ArchiveViewModel : ProjectControllerViewModel
    {
        public ArchiveViewModel()
        {
            ServerProcesses = new List<ServerProcess>();
        }


        public IList<ServerProcess> ServerProcesses { get; set; }

        public ArchiveListViewModel GetArchiveListViewModel()
        {
            ArchiveListViewModel archiveListViewModel = new ArchiveListViewModel();
            // The partial receives the same project and list references, not copies, so changes
            // made through either model appear in both.
            archiveListViewModel.Project = this.CurrentProject;
            archiveListViewModel.ServerProcesses = this.ServerProcesses;
            return archiveListViewModel; 
        }   
    }
}
