/*
 * Backs the report column editing page and splits the report's columns by whether a column with
 * the same name exists among the report's database views. The two properties recompute their lists
 * on each read, so reading them again repeats the lookups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportingController
{
	public class EditColumnsViewModel
	{
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public LicenseType LicenseType { get; set; }
		public List<TaskSchedule> TaskSchedules { get; set; }
		public MenuNavigationModel MenuNavigationModel { get; set; }
		
		public Report Report { get; set; }

		/// <summary>
		/// Keeps only the report columns whose DataColumn matches no view column's RealName,
		/// ignoring case. For example, report column "Level" against view column "LEVEL" counts as
		/// a match, so it is removed here and kept by UsedColumns.
		/// </summary>
		public IList<ReportDataColumn> MissingColumns
		{
			get
			{
				var viewColumns = Report.DatabaseViews.GetAllDataColumns();
				var reportColumns = Report.GetReportDataColumns();

				// Walks backwards so that RemoveAt does not shift the indexes that are still to be
				// visited.
				for (int i = reportColumns.Count - 1; i >= 0; i--)
				{
					if (viewColumns.Where(ac => ac.RealName.ToLower() == reportColumns[i].DataColumn.ToLower()).Count() > 0)
					{
						reportColumns.RemoveAt(i);
					}
				}

				return reportColumns;
			}
		}

		/// <summary>
		/// The complement of MissingColumns: keeps only the report columns that match a view
		/// column's RealName, ignoring case.
		/// </summary>
		public IList<ReportDataColumn> UsedColumns
		{
			get
			{
				var viewColumns = Report.DatabaseViews.GetAllDataColumns();
				var reportColumns = Report.GetReportDataColumns();

				for (int i = reportColumns.Count - 1; i >= 0; i--)
				{
					if (viewColumns.Where(ac => ac.RealName.ToLower() == reportColumns[i].DataColumn.ToLower()).Count() == 0)
					{
						reportColumns.RemoveAt(i);
					}
				}

				return reportColumns;
			}
		}
	}
}
