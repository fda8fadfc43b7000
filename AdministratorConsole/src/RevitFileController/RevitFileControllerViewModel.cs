/*
 * Holds the state shared by the file pages: project, license type, current user, task schedules
 * and menu navigation, which derived page models read.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.RevitFileController
{
    public class RevitFileControllerViewModel
    {
        public Project Project { get; set; }
        public LicenseType LicenseType { get; set; }
        public RevitUser CurrentUser { get; set; }
        public IList<TaskSchedule> TaskSchedules { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
