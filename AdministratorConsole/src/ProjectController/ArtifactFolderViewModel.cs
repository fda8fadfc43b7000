/*
 * Pairs a selected project with one artifact folder for the folder view.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController
{
    public class ArtifactFolderViewModel
    {
        public Project SelectedProject { get; set; }
        public ArtifactFolder SelectedArtifactFolder { get; set; }
    }
}
