using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    /// <summary>
    /// Shared base for the task pages. The user starts null and must be filled before use.
    /// </summary>
    public class TaskControllerViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public LicenseType LicenseType { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
