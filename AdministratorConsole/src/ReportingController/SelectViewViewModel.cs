/*
 * Carries what the report view selection page needs: the user, project, license type, task
 * schedules, the report being built, the project's database views and the navigation menu model.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportingController
{
	public class SelectViewViewModel
	{
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public LicenseType LicenseType { get; set; }
		public List<TaskSchedule> TaskSchedules { get; set; }
		public Report Report { get; set; }
		public ProjectDatabaseViews ProjectDatabaseViews { get; set; }
		public MenuNavigationModel MenuNavigationModel { get; set; }
	}
}
