/*
 * Carries a project id, an optional layout number, start and end dates as unparsed strings, and a
 * DevExpress pivot drill-down data source.
 */
using DevExpress.XtraPivotGrid;

namespace AdministratorConsole.Models.Shared.TaskController
{
    public class DrillDownGridViewModel
    {
        public string ProjectId { get; set; }
        public int? SelectedLayout { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public PivotDrillDownDataSource PivotDrillDownDataSource { get; set; }
    }
}
