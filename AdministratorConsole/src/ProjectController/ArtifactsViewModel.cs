/*
 * Keeps the artifact root path, start path and file filters for a project and turns them into a
 * folder model on request.
 */
using AdministratorConsole.Core.DataAccess.Factories;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;

namespace AdministratorConsole.Models.ProjectController
{
    public class ArtifactsViewModel : ProjectControllerViewModel
    {
        /// <summary>
        /// Logger named after the declaring type.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FileFilter[] FileFilters { get; set; }
        public string StartPath { get; set; }
        public string ProjectArtifactPath { get; set; }

        /// <summary>
        /// CurrentProject, ProjectArtifactPath and StartPath must be set before this is called,
        /// because all three go straight to the factory.
        /// </summary>
        public ArtifactFolderViewModel GenerateArtifactFolderModel()
        {
            ArtifactFolderViewModel viewModel = new ArtifactFolderViewModel();
            viewModel.SelectedProject = this.CurrentProject;
            // The folder is read from ProjectArtifactPath, starting at StartPath and labelled
            // "Root"; the result becomes the model's selected folder.
            viewModel.SelectedArtifactFolder = ArtifactFactory.GetArtifactDirectoryContents(this.ProjectArtifactPath, this.CurrentProject, "Root", this.StartPath);
            return viewModel;
        }
    }
}
