/*
 * Holds the input of the data-editor partial: user, project, report id, sort column, selected
 * value, category query, layout manager and form fields.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.ReportEditorController.Partials
{
    public class DataEditorViewModel
    {
        public DataEditorViewModel()
        {
            // Gives SortBy and FormFields non-null defaults, so a view can read them even when the
            // model is filled only partly.
            SortBy = string.Empty;
            FormFields = new List<FormField>();
        }

        public RevitUser CurrentUser { get; set; }

        public Project CurrentProject { get; set; }

        public string ReportId { get; set; }

        public string SortBy { get; set; }

        public string Selected { get; set; }

        public ReportQuery CategoryReportQuery { get; set; }

        public ReportDataEditorLayoutManager CategoryReportDataEditorLayoutManager { get; set; }

        public IList<FormField> FormFields { get; set; }
    }
}
