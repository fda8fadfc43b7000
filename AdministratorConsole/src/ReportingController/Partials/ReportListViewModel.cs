/*
 * Holds one report query, together with the user and project it is listed for, all set through the
 * constructor.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.ReportingController.Partials
{
	public class ReportListViewModel
	{
		public ReportListViewModel(RevitUser revitUser, Project project, ReportQuery reportQuery)
		{
			CurrentUser = revitUser;
			CurrentProject = project;
			ReportQuery = reportQuery;
		}
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public ReportQuery ReportQuery { get; set; }
	}
}
