/*
 * Builds the DevExpress MVC grid settings that display and export a report's rows, all driven by a
 * ReportDataEditorLayoutManager. The static builder sets the callback route, width, pager, panels,
 * scroll bars and per-column caption, format, grouping, width and group summaries. Two render
 * callbacks are attached: one marks every cell of a row with a pending change request, the other
 * colors a cell whose value breaks a data-edit rule. Those callbacks hold on to the layout
 * manager, so it must stay usable for as long as the grid renders.
 */
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Web;
using DevExpress.Web.Mvc;

namespace AdministratorConsole.Models.ReportEditorController
{
    public class ReportGridViewModel
    {
        public Project CurrentProject { get; set; }

        public string QueryOptions { get; set; }

        public ReportDataEditorLayoutManager ReportDataEditorLayoutManager { get; set; }

        /// <summary>
        /// The returned settings read the layout manager at build time, except GroupedIndex, which
        /// runs inside each column's setup action, and the rule check, which runs per cell while
        /// rendering.
        /// </summary>
        public static GridViewSettings CreateExportGridViewSettings(string queryOptions, ReportDataEditorLayoutManager reportDataEditorLayoutManager)
        {
            var settings = new GridViewSettings();

            settings.Name = "gvDataBinding";

            if (!string.IsNullOrEmpty(queryOptions))
            {
                // Callbacks go to ReportRebinding/{ProjectId}/{ReportFilename}, with the query
                // options appended as one URL-encoded segment when present; encoding keeps slashes
                // or spaces in the options from breaking the path.
                settings.CallbackRouteValues = new { Controller = "ReportEditor", Action = "ReportRebinding/" + reportDataEditorLayoutManager.ProjectId + "/" + reportDataEditorLayoutManager.ReportFilename + "/" + HttpUtility.UrlEncode(queryOptions) };
            }
            else
            {
                settings.CallbackRouteValues = new { Controller = "ReportEditor", Action = "ReportRebinding/" + reportDataEditorLayoutManager.ProjectId + "/" + reportDataEditorLayoutManager.ReportFilename };
            }

            //Set around the width of the page
            if (reportDataEditorLayoutManager.WidthPercent != -1)
            {
                // A value of -1 means a width is not set; a percentage wins over a pixel width, so
                // WidthPercent 80 with WidthPixel 600 gives 80%.
                settings.Width = Unit.Percentage(reportDataEditorLayoutManager.WidthPercent);
            }
            else if (reportDataEditorLayoutManager.WidthPixel != -1)
            {
                settings.Width = Unit.Pixel(reportDataEditorLayoutManager.WidthPixel);
            }
            else
            {
                // Neither width is set, so the grid spans the full width.
                settings.Width = Unit.Percentage(100);
            }

            settings.Settings.ShowTitlePanel = reportDataEditorLayoutManager.ShowTitlePanel;
            settings.SettingsPager.AllButton.Text = reportDataEditorLayoutManager.AllButtonText;
            settings.Settings.ShowGroupPanel = reportDataEditorLayoutManager.ShowGroupPanel;
            settings.Settings.ShowHeaderFilterButton = reportDataEditorLayoutManager.ShowHeaderFilterButton;
            settings.Settings.ShowFooter = reportDataEditorLayoutManager.ShowFooter;
            settings.SettingsPager.PageSize = reportDataEditorLayoutManager.PageSize;
            settings.SettingsBehavior.EnableCustomizationWindow = reportDataEditorLayoutManager.ShowCustomizationWindow;
            settings.SettingsPopup.CustomizationWindow.HorizontalAlign = PopupHorizontalAlign.WindowCenter;
            settings.SettingsPopup.CustomizationWindow.VerticalAlign = PopupVerticalAlign.WindowCenter;
            //Resizing
            settings.SettingsResizing.ColumnResizeMode = ColumnResizeMode.Control;

            // Counts the columns with an explicit width greater than zero; this count picks the
            // scroll mode here and the width handling of each column below.
            var customWidthColumnsCount =
                reportDataEditorLayoutManager.Columns.Where(c => c.Width > 0).Count();
            
            if (customWidthColumnsCount == reportDataEditorLayoutManager.Columns.Count)
            {
                // When every column has a fixed width the grid may be wider than the page, so a
                // horizontal scroll bar is shown; this branch is also taken when there are no
                // columns, since 0 equals 0.
                settings.Settings.HorizontalScrollBarMode = ScrollBarMode.Visible;
            }
            else
            {
                // With at least one column of no explicit width, columns stay at least 100 pixels
                // wide instead.
                settings.Settings.ColumnMinWidth = 100;
            }

            //Set the height and scroll bars
            if (reportDataEditorLayoutManager.Height > 0)
            {
                settings.Settings.VerticalScrollBarMode = ScrollBarMode.Visible;
                // A positive Height turns on vertical scrolling at that height; zero or less keeps
                // the grid at its natural height.
                settings.Settings.VerticalScrollableHeight = reportDataEditorLayoutManager.Height;
            }

            //Columns
            foreach (var column in reportDataEditorLayoutManager.Columns)
            {
                // The action runs later, when DevExpress builds the column, and captures this
                // iteration's column.
                settings.Columns.Add(col =>
                                         {
                                             col.FieldName = column.ColumnName;
                                             col.Caption = column.DisplayName;
                                             col.Visible = column.ColumnVisible;

                                             // A null, empty or whitespace-only format leaves the
                                             // editor's default display format in place.
                                             if (column.DisplayFormat != null && column.DisplayFormat.Trim().Length > 0)
                                             {
                                                 col.PropertiesEdit.DisplayFormatString = column.DisplayFormat;
                                             }

                                             col.GroupIndex = reportDataEditorLayoutManager.GroupedIndex(column.ColumnName);

                                             // Once any column has an explicit width, columns with
                                             // no width get none set but still wrap their headers;
                                             // only when none has a width does each column get
                                             // 100%.
                                             if (customWidthColumnsCount > 0)
                                             {
                                                 if (column.Width > 0)
                                                 {
                                                     // The same pixel width is used as minimum, export
                                                     // width and display width, so a column of width 150
                                                     // shows and exports at 150 pixels.
                                                     col.MinWidth = (int)column.Width;
                                                     col.ExportWidth = (int)column.Width;
                                                     col.Width = new Unit(column.Width, UnitType.Pixel);
                                                 }

                                                 col.HeaderStyle.Wrap = DefaultBoolean.True;
                                             }
                                             else
                                             {
                                                 col.Width = new Unit(100, UnitType.Percentage);
                                             }
                                         });

                if (column.Summary != null && column.Summary.Trim().Length > 0)
                {
                    // The summary text is a comma-separated list; "Sum, max" adds a Sum and a Max
                    // group summary for this column.
                    var summaries = column.Summary.Split(',');

                    foreach (var summary in summaries)
                    {
                        // Names are trimmed and lowercased before matching, and any name other
                        // than the five below is skipped without error.
                        switch (summary.Trim().ToLower())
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
                        }

                    }
                }
            }

            // Runs for each rendered row; a HasChangeRequest value whose text is "True", as a
            // boolean true gives, marks every cell with the pendingChangeRequest CSS class, and a
            // missing or other value leaves the row unchanged.
            settings.HtmlRowPrepared = (sender, e) =>
                                           {
                                               if (e.GetValue("HasChangeRequest") != null &&
                                                   e.GetValue("HasChangeRequest").ToString() == "True")
                                               {
                                                   foreach (var cell in e.Row.Cells)
                                                   {
                                                       ((TableCell)cell).CssClass = "pendingChangeRequest";
                                                   }
                                               }
                                           };

            settings.HtmlDataCellPrepared = (sender, e) =>
                                                {
                                                    // A null cell value is checked as an empty string.
                                                    var rule = reportDataEditorLayoutManager.CheckForBrokenDataEditRule(e.DataColumn.FieldName, System.Convert.ToString(e.GetValue(e.DataColumn.FieldName)));
                                                    // A null rule means the value breaks no rule, so the
                                                    // cell keeps its normal color.
                                                    if (rule != null)
                                                    {
                                                        // FromHtml reads the rule's color text, such as
                                                        // "#FF0000" or a named color like "Red".
                                                        e.Cell.BackColor = System.Drawing.ColorTranslator.FromHtml(rule.DisplayColor);
                                                    }
                                                };

            return settings;
        }
    }
}
