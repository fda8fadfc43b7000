/*
 * Supplies the column-editing step of the report editor with the user, project, license, tasks,
 * navigation menu, report, query and data editor. Three computed properties compare the editor's
 * current columns with full column sets by name, ignoring case. The report's data columns are
 * split into those not yet shown and those already shown, and the editor's database columns are
 * reduced to those not yet shown. Report and ReportDataEditor must be set before these properties
 * are read, or they throw.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportEditorController
{
    public class EditColumnsViewModel
    {
        public EditColumnsViewModel()
        {
            AvailableTasks = new List<TaskSchedule>();
        }

        public RevitUser CurrentUser { get; set; }

        public Project CurrentProject { get; set; }

        public LicenseType LicenseType { get; set; }

        public IList<TaskSchedule> AvailableTasks { get; set; }

        public string ReportId { get; set; }

        public Report Report { get; set; }

        public ReportQuery ReportQuery { get; set; }

        public ReportDataEditor ReportDataEditor { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        public IList<ReportDataColumn> MissingColumns
        {
            get
            {
                var dataColumns = Report.GetReportDataColumns();
                var currentColumns = ReportDataEditor.Columns;

                // Walks backwards so RemoveAt never shifts an entry still to be checked; with
                // three columns, removing index 2 and then 1 leaves index 0 where it was.
                for (int i = dataColumns.Count - 1; i >=0; i-- )
                {
                    if (currentColumns.Where(sc => sc.ColumnName.ToLower() == dataColumns[i].DataColumn.ToLower()).Count() > 0)
                    {
                        dataColumns.RemoveAt(i);
                    }
                }

                return dataColumns;
            }
        }

        public IList<ReportDataColumn> UsedColumns
        {
            get
            {
                var dataColumns = Report.GetReportDataColumns();
                var currentColumns = ReportDataEditor.Columns;

                for (int i = dataColumns.Count - 1; i >= 0; i--)
                {
                    // Keeps a column only when some editor column has the same name, the reverse
                    // of MissingColumns; the list from GetReportDataColumns is trimmed in place
                    // and returned.
                    if (currentColumns.Where(sc => sc.ColumnName.ToLower() == dataColumns[i].DataColumn.ToLower()).Count() == 0)
                    {
                        dataColumns.RemoveAt(i);
                    }
                }

                return dataColumns;
            }
        }

        public IList<DatabaseColumn> AvailableColumns
        {
            get
            {
                var currentColumns = ReportDataEditor.Columns;
                var allColumns = ReportDataEditor.GetAllColumns();
                var availableColumns = new List<DatabaseColumn>();

                foreach (var dataColumn in allColumns)
                {
                    // Compares against TableColumn rather than DataColumn; a TableColumn "Level"
                    // is dropped when the editor already has "LEVEL".
                    if (currentColumns.Where(sc => sc.ColumnName.ToLower() == dataColumn.TableColumn.ToLower()).Count() == 0)
                    {
                        availableColumns.Add(dataColumn);
                    }
                }

                return availableColumns;
            }
        }
    }
}
