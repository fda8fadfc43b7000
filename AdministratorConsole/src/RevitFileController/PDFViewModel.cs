/*
 * Mirrors the DWF page model for PDF artifacts. It holds the PDF list, the selected PDF and the
 * file path, and builds the explorer and layout partial models from them.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.RevitFileController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.RevitFileController
{
    public class PDFViewModel : RevitFileControllerViewModel
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public ArtifactFile[] FilePdfs { get; set; }
        public string CurrentPDF { get; set; }
        public int SelectedIndex { get; set; }
        public RevitFile RevitFile { get; set; }
        /// <summary>
        /// Decides by the ending of the name alone, and the check is case-sensitive, so "model.RVT"
        /// returns false; RevitFile and its Name must be non-null.
        /// </summary>
        public bool IsRevitFile()
        {
            return RevitFile.Name.EndsWith(".rvt");
        }

        public FileExplorerViewModel GetFileExplorerViewModel()
        {
            return new FileExplorerViewModel(string.Empty, FilePdfs);
        }

        public ObjectLayoutContainerViewModel GetObjectLayoutContainer()
        {
            return new ObjectLayoutContainerViewModel(Project.ExternalId, FilePath, CurrentPDF);
        }
    }
}
