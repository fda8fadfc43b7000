/*
 * Describes a pending paste of a copied or cut file or folder from a source location to a target
 * location, and maps the kind of item and the operation to the action name the form posts to.
 */
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class PasteFolderViewModel
    {
        public PasteFolderViewModel(string projectId, string sourceLocation, string targetLocation, string selectedId, string sourceType, string sourceAction) {
            ProjectId = projectId;
            SourceLocation = sourceLocation;
            TargetLocation = targetLocation;
            SelectedId = selectedId;
            SourceType = sourceType;
            SourceAction = sourceAction;
        }

        public string ProjectId { get; set; }
        public string SourceLocation { get; set; }
        public string TargetLocation { get; set; }
        public string SelectedId { get; set; }
        public string SourceType { get; set; }   //file or folder
        public string SourceAction { get; set; } //copy or cut

        /// <summary>
        /// The comparisons are exact: only a SourceType of "file" picks a file action, and any
        /// SourceAction other than "copy" counts as cut, so "Copy" with "folder" gives
        /// PasteCutFolder.
        /// </summary>
        public string GetPostLocation() {
            string postAction = string.Empty;
            if (SourceType == "file") {
                if (SourceAction == "copy") { postAction = "PasteCopyFile"; } else { postAction = "PasteCutFile"; }
            } else {
                if (SourceAction == "copy") { postAction = "PasteCopyFolder"; } else { postAction = "PasteCutFolder"; }
            }
            return postAction;
        }
    }
}
