/*
 * Holds the user, project, license, tasks, navigation menu, report, query and data editor for the
 * column-selection step of the report editor.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportEditorController
{
    public class SelectColumnsViewModel
    {
        public SelectColumnsViewModel()
        {
            // Only the task list is created here; the report, query and data editor must be
            // assigned by the caller.
            AvailableTasks = new List<TaskSchedule>();
        }


        public Project CurrentProject { get; set; }

        public RevitUser CurrentUser { get; set; }

        public LicenseType LicenseType { get; set; }

        public IList<TaskSchedule> AvailableTasks { get; set; }

        public string ReportId { get; set; }

        public Report Report { get; set; }

        public ReportQuery ReportQuery { get; set; }

        public ReportDataEditor ReportDataEditor { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
