using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>
    /// A grid report's data: its query run on the project's database on the reporting database
    /// server, with the columns it shows.
    /// </summary>
    public class ReportDetails
    {
        public ReportDetails(Project project, ReportQuery reportQuery, string reportingDbServer, string reportingDbUsername, string reportingDbPassword)
        {
            var connection = new SqlConnectionStringBuilder
            {
                DataSource = reportingDbServer,
                InitialCatalog = project.ProjectDatabase,
                UserID = reportingDbUsername,
                Password = reportingDbPassword
            };
            ReportData = DatabaseHelper.ExecuteGetQuery(connection.ConnectionString, reportQuery.Query, true);
            Columns = reportQuery.GetShownColumns(ReportData);
        }

        public DataTable ReportData { get; }

        public IList<ReportQueryColumn> Columns { get; }
    }
}
