using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    /// <summary>
    /// One row of the current alerts grid.
    /// </summary>
    public class TaskServerAlertWrapper
    {
        public TaskServerAlertWrapper(TaskServerMetricAlert taskServerMetricAlert)
        {
            TaskServerMetricAlert = taskServerMetricAlert;
        }

        public TaskServerMetricAlert TaskServerMetricAlert { get; }
    }
}
