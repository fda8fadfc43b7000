/*
 * Turns the task-server alerts into TaskServerAlertWrapper rows for the grid partial that lists
 * the current task-server alerts.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class CurrentTaskServerAlertsGridViewModel
    {
        public CurrentTaskServerAlertsGridViewModel(IList<TaskServerMetricAlert> taskServerMetricAlerts)
        {
            TaskServerAlertWrappers = new List<TaskServerAlertWrapper>();

            // Order is kept and every alert gets exactly one wrapper; an empty list yields an
            // empty grid, and a null list throws a NullReferenceException.
            foreach (TaskServerMetricAlert taskServerMetricAlert in taskServerMetricAlerts)
            {
                TaskServerAlertWrappers.Add(new TaskServerAlertWrapper(taskServerMetricAlert));
            }
        }

        public IList<TaskServerAlertWrapper> TaskServerAlertWrappers { get; set; }
    }
}
