/*
 * Holds the absolute artifact path for a project and builds the edit-artifacts control model from
 * it.
 */
using AdministratorConsole.Models.ProjectController.Partials;
using System.IO;

namespace AdministratorConsole.Models.ProjectController
{
    public class EditArtifactsViewModel : ProjectControllerViewModel
    {
        public string AbsolutePath { get; set; }

        public bool ArtifactPathExists()
        {
            // Directory.Exists returns false rather than throwing when the path is null, malformed
            // or unreachable.
            return Directory.Exists(this.AbsolutePath);
        }

        public EditArtifactsControlViewModel GetEditArtifactsControlViewModel()
        {
            EditArtifactsControlViewModel viewModel = new EditArtifactsControlViewModel();
            // CurrentProject must be set, or reading ExternalId throws.
            viewModel.ProjectId = this.CurrentProject.ExternalId;
            viewModel.RootPath = this.AbsolutePath;
            return viewModel;
        }
    }
}
