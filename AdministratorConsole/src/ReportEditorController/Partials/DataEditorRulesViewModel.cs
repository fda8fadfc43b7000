/*
 * Holds the user, project, report id, category query and layout manager that the data-editor rules
 * partial works from; nothing is set up by the constructor.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.ReportEditorController.Partials
{
    public class DataEditorRulesViewModel
    {
        public DataEditorRulesViewModel()
        {
        }

        public RevitUser CurrentUser { get; set; }

        public Project CurrentProject { get; set; }

        public string ReportId { get; set; }

        public ReportQuery CategoryReportQuery { get; set; }

        public ReportDataEditorLayoutManager CategoryReportDataEditorLayoutManager { get; set; }
    }
}
