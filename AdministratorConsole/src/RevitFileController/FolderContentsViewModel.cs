/*
 * Pairs a selected project with one artifact folder, so a view can list that folder's contents.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.RevitFileController
{
    public class FolderContentsViewModel
    {
        public Project SelectedProject { get; set; }
        public ArtifactFolder ArtifactFolder { get; set; }
    }
}
