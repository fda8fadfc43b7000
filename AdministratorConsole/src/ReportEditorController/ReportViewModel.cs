/*
 * Backs the report view page with the user, project, license, tasks, query options, category
 * query, diagram flag, layout manager and navigation menu. GetReportGridViewViewModel passes the
 * project, query options and layout manager on to the grid model.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ReportEditorController
{
    public class ReportViewModel
    {
        public ReportViewModel()
        {
            // The diagram starts hidden and the task list empty; everything else stays null until
            // assigned.
            DiagramVisible = false;
            AvailableTasks = new List<TaskSchedule>();
        }

        public RevitUser CurrentUser { get; set; }

        public Project CurrentProject { get; set; }

        public LicenseType LicenseType { get; set; }

        public IList<TaskSchedule> AvailableTasks { get; set; }

        public string QueryOptions { get; set; }

        public string ReportId { get; set; }

        public ReportQuery CategoryReportQuery { get; set; }

        public bool DiagramVisible { get; set; }

        public ReportDataEditorLayoutManager CategoryReportDataEditorLayoutManager { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// The grid model shares the same layout manager object rather than a copy, and its
        /// QueryOptions decide whether the grid's callback route carries a query segment.
        /// </summary>
        public ReportGridViewModel GetReportGridViewViewModel()
        {
            return new ReportGridViewModel
                       {
                           CurrentProject = CurrentProject,
                           QueryOptions = QueryOptions,
                           ReportDataEditorLayoutManager = CategoryReportDataEditorLayoutManager
                       };
        }
    }
}
