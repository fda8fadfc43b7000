/*
 * Holds the project, the user whose permissions are being edited, and that user's current
 * permission as text.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectUsersController.Partials
{
    public class EditUserPermissionsViewModel
    {
        public Project CurrentProject { get; set; }
        public RevitUser SelectedUser { get; set; }
        public string CurrentPermission { get; set; }

    }
}
