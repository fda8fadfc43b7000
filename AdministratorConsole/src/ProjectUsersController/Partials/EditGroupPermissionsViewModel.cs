/*
 * Holds the project, the user group whose permissions are being edited, and that group's current
 * permission as text.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectUsersController.Partials
{
    public class EditGroupPermissionsViewModel
    {
        public Project CurrentProject { get; set; }
        public UserGroup SelectedGroup { get; set; }
        public string CurrentPermission { get; set; }

    }
}
