/*
 * Form model holding the single task-server alert being edited.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class EditTaskServerAlertViewModel
    {
        public TaskServerMetricAlert TaskServerMetricAlert { get; set; }
    }
}
