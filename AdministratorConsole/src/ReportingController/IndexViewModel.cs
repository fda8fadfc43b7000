/*
 * Holds the report queries for the reporting index page and sorts them for display. Group names
 * come from GetGroupings, each group's queries from GetGrouping, and queries without a group from
 * GetUngrouped.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportingController
{
	public class IndexViewModel
	{
		public IndexViewModel()
		{
			ValidReportQueries = new List<ReportQuery>();
		}
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public List<TaskSchedule> TaskSchedules { get; set; }
		public LicenseType LicenseType { get; set; }
		public int ChangeRequestCount { get; set; }
		public IList<ReportQuery> ValidReportQueries { get; set; }
		public MenuNavigationModel MenuNavigationModel { get; set; }

		/// <summary>
		/// Gives distinct non-empty group names in ascending order; a null or empty Grouping counts
		/// as no group and is left out.
		/// </summary>
		public IList<string> GetGroupings()
		{
			return ValidReportQueries.Where(rq => !string.IsNullOrEmpty(rq.Grouping)).Select(rq => rq.Grouping).Distinct().OrderBy(rq => rq).ToList();
		}

		/// <summary>
		/// Matches Grouping exactly and case-sensitively, then sorts by Name. Null matches only
		/// null, not empty, so use GetUngrouped for queries without a group.
		/// </summary>
		public IList<ReportQuery> GetGrouping(string grouping)
		{
			return ValidReportQueries.Where(rq => rq.Grouping == grouping).OrderBy(rq => rq.Name).ToList();
		}

		/// <summary>
		/// Treats both null and empty Grouping as ungrouped, sorted by Name.
		/// </summary>
		public IList<ReportQuery> GetUngrouped()
		{
			return ValidReportQueries.Where(rq => string.IsNullOrEmpty(rq.Grouping)).OrderBy(rq => rq.Name).ToList();
		}
	}
}
