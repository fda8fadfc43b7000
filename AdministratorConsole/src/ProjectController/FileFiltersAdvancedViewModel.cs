/*
 * Holds the file filter being edited and packages it with the current project for the action
 * partial.
 */
using AdministratorConsole.Models.ProjectController.Partials;

namespace AdministratorConsole.Models.ProjectController
{
    public class FileFiltersAdvancedViewModel : ProjectControllerViewModel
    {
        public Core.Models.DB.FileFilter FileFilter { get; set; }

        public FileFilterActionViewModel GetFileFilterActionViewModel()
        {
            FileFilterActionViewModel viewModel = new FileFilterActionViewModel();
            viewModel.Project = this.CurrentProject;
            viewModel.FileFilter = this.FileFilter;
            return viewModel;
        }
    }
}
