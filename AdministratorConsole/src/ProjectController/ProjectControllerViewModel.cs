using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models
{
    /// <summary>
    /// Shared base for the pages of one project. User and project start null and must be filled before use.
    /// </summary>
    public class ProjectControllerViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public Project CurrentProject { get; set; }
        public LicenseType LicenseType { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        public List<TaskSchedule> AvailableTasks { get; set; } = new List<TaskSchedule>();
    }
}
