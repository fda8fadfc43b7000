/*
 * Form model holding the single task-server alert being added.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class AddTaskServerAlertViewModel
    {
        public TaskServerMetricAlert TaskServerMetricAlert { get; set; }
    }
}
