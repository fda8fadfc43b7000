/*
 * Carries what the new report page needs: the user, project, license type, task schedules, the
 * report, a message for a rejected report name, the chosen report type and the navigation menu
 * model.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportingController
{
	public class NewReportViewModel
	{
		public NewReportViewModel()
		{
			// A new report defaults to the "dataediting" type until the page sets another.
			ReportType = "dataediting";
		}
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public LicenseType LicenseType { get; set; }
		public List<TaskSchedule> TaskSchedules { get; set; }
		public Report Report { get; set; }
		public string ReportNameErrorMessage { get; set; }
		public string ReportType { get; set; }
		public MenuNavigationModel MenuNavigationModel { get; set; }
	}
}
