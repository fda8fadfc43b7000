/*
 * Backs the main report edit page with the user, project, license, tasks, query options, category
 * query, layout manager, form fields and navigation menu. GetDataEditViewModel copies the parts
 * the data-editor partial needs into a DataEditorViewModel and picks its default sort column.
 * CategoryReportDataEditorLayoutManager must be set before that call.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Models.ReportEditorController.Partials;
using System.Linq;

namespace AdministratorConsole.Models.ReportEditorController
{
    public class EditViewModel
    {
        public EditViewModel()
        {
            AvailableTasks = new List<TaskSchedule>();
            FormFields = new List<FormField>();
        }

        public RevitUser CurrentUser { get; set; }

        public Project CurrentProject { get; set; }

        public LicenseType LicenseType { get; set; }

        public IList<TaskSchedule> AvailableTasks { get; set; }

        public string QueryOptions { get; set; }

        public string ReportId { get; set; }

        public ReportQuery CategoryReportQuery { get; set; }

        public ReportDataEditorLayoutManager CategoryReportDataEditorLayoutManager { get; set; }
        
        public IList<FormField> FormFields { get; set; }
        
        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// LicenseType, AvailableTasks, QueryOptions and MenuNavigationModel are not carried over,
        /// and FormFields is passed as the same list object, so edits through either model affect
        /// both.
        /// </summary>
        public DataEditorViewModel GetDataEditViewModel()
        {
            return new DataEditorViewModel
            {
                CurrentUser = CurrentUser,
                CurrentProject = CurrentProject,
                ReportId = ReportId,
                CategoryReportQuery = CategoryReportQuery,
                CategoryReportDataEditorLayoutManager = CategoryReportDataEditorLayoutManager,
                FormFields = FormFields,
                SortBy = CategoryReportDataEditorLayoutManager.GetColumns().FirstOrDefault() ?? string.Empty
            };
        }
    }
}
