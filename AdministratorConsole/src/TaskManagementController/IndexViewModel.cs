/*
 * Holds the license type, the current server and the menu model for the task management index
 * page.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskManagementController
{
    public class IndexViewModel
    {
        public LicenseType LicenseType { get; set; }

        public RevitServer CurrentRevitServer { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
