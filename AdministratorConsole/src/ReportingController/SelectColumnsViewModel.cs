/*
 * Carries what the report column selection page needs: the user, project, license type, task
 * schedules, the report being built and the navigation menu model.
 */
using System.Collections.Generic;
using System.Web;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportingController
{
	public class SelectColumnsViewModel
	{
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public LicenseType LicenseType { get; set; }
		public List<TaskSchedule> TaskSchedules { get; set; }
		public Report Report { get; set; }
		public MenuNavigationModel MenuNavigationModel { get; set; }
	}
}
