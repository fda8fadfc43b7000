/*
 * Holds the state for a page that shows one DWF artifact of a file: the artifact list, the
 * selected DWF and the file path. From these it builds the file explorer and layout container
 * partial models.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.RevitFileController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.RevitFileController
{
    public class DWFViewModel : RevitFileControllerViewModel
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public ArtifactFile[] DwfPaths { get; set; }
        public string CurrentDWF { get; set; }
        public int SelectedIndex { get; set; }
        public RevitFile RevitFile { get; set; }

        public FileExplorerViewModel GetFileExplorerViewModel()
        {
            return new FileExplorerViewModel(string.Empty, DwfPaths);
        }

        public ObjectLayoutContainerViewModel GetObjectLayoutContainer()
        {
            // Project is inherited from the base model and must be set before this call, because
            // its ExternalId is read here.
            return new ObjectLayoutContainerViewModel(Project.ExternalId, FilePath, CurrentDWF);
        }
    }
}
