/*
 * Passes the project id, the target location for a new folder and the selected item's id to a
 * partial view, stored as given.
 */
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class NewFolderViewModel
    {
        public NewFolderViewModel(string projectId, string targetLocation, string selectedId) {
            ProjectId = projectId;
            TargetLocation = targetLocation;
            SelectedId = selectedId;
        }

        public string ProjectId { get; set; }
        public string TargetLocation { get; set; }
        public string SelectedId { get; set; }
        
    }
}
