/*
 * Passes the project id, folder location, selected id and delete type of a delete request to a
 * partial view; the constructor stores each argument as given, with no checks.
 */
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class DeleteFolderViewModel
    {
        public DeleteFolderViewModel(string projectId, string folderLocation, string selectedId, string deleteType) {
            ProjectId = projectId;
            FolderLocation = folderLocation;
            SelectedId = selectedId;
            DeleteType = deleteType;
        }

        public string ProjectId { get; set; }
        public string FolderLocation { get; set; }
        public string SelectedId { get; set; }
        public string DeleteType { get; set; }

        
    }
}
