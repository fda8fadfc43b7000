/*
 * Carries a project id, a folder's relative path, the user groups and the folder permissions to a
 * permissions partial view; the constructor stores each value as passed.
 */
using System.Web;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class FolderPermissionsViewModel
    {
        public FolderPermissionsViewModel(string projectId, string relativePath, UserGroup[] userGroups, FolderPermission[] folderPermissions) {
            ProjectId = projectId;
            RelativePath = relativePath;
            UserGroups = userGroups;
            FolderPermissions = folderPermissions;
        }

        public string ProjectId { get; set; }
        public string RelativePath { get; set; }
        public UserGroup[] UserGroups { get; set; }
        public FolderPermission[] FolderPermissions { get; set; }
    }
}
