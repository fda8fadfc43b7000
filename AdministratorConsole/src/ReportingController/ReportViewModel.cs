/*
 * Carries a report page's state: the report details, the query options and whether the diagram is
 * shown, which starts hidden. GetReportGridViewViewModel passes the project, query options and
 * details on to the grid model. BuildCategoryInstanceIds turns the unique ids that match a column
 * value into a quoted list.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportingController
{
	public class ReportViewModel
	{
		public ReportViewModel()
		{
			DiagramVisible = false;
			AvailableTasks = new List<TaskSchedule>();
		}
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public string ReportId { get; set; }
		public LicenseType LicenseType { get; set; }
		public List<TaskSchedule> AvailableTasks { get; set; }
		public string QueryOptions { get; set; }
		public ReportDetails CurrentReportDetails { get; set; }
		public bool DiagramVisible { get; set; }

		public MenuNavigationModel MenuNavigationModel { get; set; }

		/// <summary>
		/// Wraps each unique id found for the column value in single quotes and joins them with
		/// commas. Ids a and b give "'a','b'", and no ids give an empty string.
		/// </summary>
		public string BuildCategoryInstanceIds(string columnName, string columnValue)
		{
			var uniqueIds = new List<string>();
			foreach (var uniqueId in CurrentReportDetails.GetAssociateUniqueIds(columnName, columnValue))
			{
				uniqueIds.Add("'" + uniqueId + "'");
			}
			return string.Join(",", uniqueIds);
		}

		public ReportGridViewViewModel GetReportGridViewViewModel()
		{
			return new ReportGridViewViewModel() { CurrentProject = CurrentProject, QueryOptions = QueryOptions, CurrentReportDetails = CurrentReportDetails };
		}
	}
}
