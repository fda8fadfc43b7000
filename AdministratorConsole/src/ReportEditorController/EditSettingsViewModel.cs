/*
 * Holds what the settings step of the report editor shows: the user, project, license, tasks,
 * navigation menu, report query and the form fields to edit.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportEditorController
{
    public class EditSettingsViewModel
    {
        public EditSettingsViewModel()
        {
            // Only the task list starts non-null; FormFields and every other property stay null
            // until the caller assigns them.
            AvailableTasks = new List<TaskSchedule>();
        }

        public RevitUser CurrentUser { get; set; }

        public Project CurrentProject { get; set; }

        public LicenseType LicenseType { get; set; }

        public IList<TaskSchedule> AvailableTasks { get; set; }

        public string ReportId { get; set; }

        public ReportQuery ReportQuery { get; set; }

        public IList<FormField> FormFields { get; set; }
        
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
