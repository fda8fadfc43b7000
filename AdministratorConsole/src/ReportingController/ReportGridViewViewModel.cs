/*
 * Builds DevExpress grid settings for a report from its ReportDetails: the callback route, width,
 * pager and panels, scroll bars, and one grid column plus any group summaries for each report
 * column. All the building happens in the static CreateExportGridViewSettings. The instance
 * properties only carry the project, query options and report details that a caller hands over.
 */
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using DevExpress.Data;
using DevExpress.Utils.Serializing;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using Owin;
using Unit = System.Web.UI.WebControls.Unit;

namespace AdministratorConsole.Models.ReportingController
{
	public class ReportGridViewViewModel
	{
		public Project CurrentProject { get; set; }
		public string QueryOptions { get; set; }
		public ReportDetails CurrentReportDetails { get; set; }

		public static GridViewSettings CreateExportGridViewSettings(string queryOptions, ReportDetails reportDetails)
		{
			var settings = new GridViewSettings();
			settings.Name = "gvDataBinding";
			// The callback action puts the project id and report filename in path segments. Query
			// options, when present, are URL-encoded and added as one more segment, so options
			// "a=1" for project 7 and file "Doors" give "ReportRebinding/7/Doors/a%3d1".
			if (!string.IsNullOrEmpty(queryOptions))
				settings.CallbackRouteValues = new {Controller = "Reporting", Action = "ReportRebinding" + "/" + reportDetails.ProjectId + "/" + reportDetails.ReportFilename + "/" + HttpUtility.UrlEncode(queryOptions) };
			else
				settings.CallbackRouteValues = new { Controller = "Reporting", Action = "ReportRebinding" + "/" + reportDetails.ProjectId + "/" + reportDetails.ReportFilename };

			// A value of -1 means the width is unset. A percentage width wins over a pixel width,
			// and when both are -1 the grid fills 100%.
			if (reportDetails.WidthPercent != -1)
			{
				settings.Width = Unit.Percentage(reportDetails.WidthPercent);
			}
			else if (reportDetails.WidthPixel != -1)
			{
				settings.Width = Unit.Pixel(reportDetails.WidthPixel);
			}
			else
			{
				settings.Width = Unit.Percentage(100);
			}
			settings.Settings.ShowTitlePanel = reportDetails.ShowTitlePanel;
			settings.SettingsPager.AllButton.Text = reportDetails.AllButtonText;
			settings.Settings.ShowGroupPanel = reportDetails.ShowGroupPanel;
			settings.Settings.ShowHeaderFilterButton = reportDetails.ShowHeaderFilterButton;
			settings.Settings.ShowFooter = reportDetails.ShowFooter;
			settings.SettingsPager.PageSize = reportDetails.PageSize;
			settings.SettingsBehavior.EnableCustomizationWindow = reportDetails.ShowCustomizationWindow;
			settings.SettingsPopup.CustomizationWindow.HorizontalAlign = PopupHorizontalAlign.LeftSides;
			settings.SettingsPopup.CustomizationWindow.VerticalAlign = PopupVerticalAlign.TopSides;
			settings.SettingsResizing.ColumnResizeMode = ColumnResizeMode.Control;
			// Counts the columns that have an explicit width. This count picks the scroll mode
			// here and how each column is sized below.
			int customWidthColumnsCount = reportDetails.Columns.Where(c => c.Width > 0).Count();
			// The grid scrolls horizontally only when every column has a width; otherwise each
			// column gets a 100 px minimum. With no columns the count is 0 of 0, so scrolling is
			// turned on.
			if (customWidthColumnsCount == reportDetails.Columns.Count)
			{
				settings.Settings.HorizontalScrollBarMode = ScrollBarMode.Auto;
			}
			else
			{
				settings.Settings.ColumnMinWidth = 100;
			}
			// A positive height turns on vertical scrolling at that height; zero or less leaves
			// the grid's default.
			if (reportDetails.Height > 0)
			{
				settings.Settings.VerticalScrollBarMode = ScrollBarMode.Auto;
				settings.Settings.VerticalScrollableHeight = reportDetails.Height;
			}
			foreach (var column in reportDetails.Columns)
			{
				settings.Columns.Add(c =>
				{
					c.FieldName = column.ColumnName;
					c.Caption = column.DisplayName;
					c.Visible = column.ColumnVisible;
					// Null, empty or whitespace formats are skipped, so the editor keeps its
					// default formatting.
					if (column.DisplayFormat != null && column.DisplayFormat.Trim().Length > 0)
					{
						c.PropertiesEdit.DisplayFormatString = column.DisplayFormat;
					}
					c.GroupIndex = reportDetails.GroupedIndex(column.ColumnName);
					// If any column has a width, the sized columns get fixed pixel widths, the
					// others keep their defaults, and all headers wrap. With widths 120 and 0, the
					// first column is 120 px and the second falls back to the 100 px minimum set
					// above. If no column has a width, every column is set to 100%.
					if (customWidthColumnsCount > 0)
					{
						if (column.Width > 0)
						{
							c.MinWidth = (int)column.Width;
							c.ExportWidth = (int)column.Width;
							c.Width = new Unit(column.Width, System.Web.UI.WebControls.UnitType.Pixel);
						}
						c.HeaderStyle.Wrap = DevExpress.Utils.DefaultBoolean.True;
					}
					else
					{
						c.Width = new Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
					}
				});
				// Summary holds a comma-separated list such as "sum, count", and each entry adds a
				// group summary on this column.
				if (column.Summary != null && column.Summary.Trim().Length > 0)
				{
					var summaryTypes = column.Summary.Split(new char[] { ',' });
					foreach (var summaryType in summaryTypes)
					{
						// Each entry is trimmed and lower-cased, so " Sum" matches "sum". Names
						// outside the five cases add nothing.
						switch (summaryType.Trim().ToLower())
						{
							case "count":
								settings.GroupSummary.Add(SummaryItemType.Count, column.ColumnName);
								break;
							case "sum":
								settings.GroupSummary.Add(SummaryItemType.Sum, column.ColumnName);
								break;
							case "min":
								settings.GroupSummary.Add(SummaryItemType.Min, column.ColumnName);
								break;
							case "max":
								settings.GroupSummary.Add(SummaryItemType.Max, column.ColumnName);
								break;
							case "average":
								settings.GroupSummary.Add(SummaryItemType.Average, column.ColumnName);
								break;
							default: break;
						}
					}
				}
			}
			return settings;
		}
	}
}
