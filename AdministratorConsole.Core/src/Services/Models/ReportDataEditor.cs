using System.Collections.Generic;
using System.Data;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>
    /// A form report's data: its query run on the project's database through the application's
    /// own connection, with the rows its filter keeps.
    /// </summary>
    public class ReportDataEditor
    {
        private readonly ReportQuery _reportQuery;

        public ReportDataEditor(Project project, ReportQuery reportQuery, string databaseConnectionString, string projectConnectionString)
        {
            _reportQuery = reportQuery;
            ReportData = DatabaseHelper.ExecuteGetQuery(projectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase), reportQuery.Query, true);
            Columns = reportQuery.GetShownColumns(ReportData);
        }

        public DataTable ReportData { get; }

        public IList<ReportQueryColumn> Columns { get; }

        /// <summary>The rows the report's filter keeps; every row when it has none.</summary>
        public DataRow[] GetFilteredReportRows()
        {
            return string.IsNullOrWhiteSpace(_reportQuery.Filter) ? ReportData.Select() : ReportData.Select(_reportQuery.Filter);
        }
    }
}
