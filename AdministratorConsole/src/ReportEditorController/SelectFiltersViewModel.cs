/*
 * Holds the user, project, license, task schedules, report and navigation menu for the
 * filter-selection step; with no constructor, every property starts null.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportEditorController
{
    public class SelectFiltersViewModel
    {
        public RevitUser CurrentUser { get; set; }

        public Project CurrentProject { get; set; }

        public LicenseType LicenseType { get; set; }

        public List<TaskSchedule> TaskSchedules { get; set; }

        public Report Report { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
