/*
 * Carries the project id, file path and selected file name that a layout container partial needs
 * to locate and show one file.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.RevitFileController.Partials
{
    public class ObjectLayoutContainerViewModel
    {
        /// <summary>
        /// Every string starts empty rather than null, so a view can read these values without null
        /// checks.
        /// </summary>
        public ObjectLayoutContainerViewModel()
        {
            ProjectId = string.Empty;
            FilePath = string.Empty;
            SelectedFile = string.Empty;
        }

        /// <summary>
        /// Values are stored as given, so unlike the parameterless form, null arguments stay null.
        /// </summary>
        public ObjectLayoutContainerViewModel(string projectId, string filePath, string selectedFile)
        {
            ProjectId = projectId;
            FilePath = filePath;
            SelectedFile = selectedFile;
        }

        public string ProjectId { get; set; }
        public string FilePath { get; set; }
        public string SelectedFile { get; set; }
    }
}
