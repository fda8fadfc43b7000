/*
 * Page model for the task-server-alert list. It holds the alerts and the menu state, and creates
 * the grid partial's model from those alerts whenever the view asks.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.DiagnosticAlertsController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.DiagnosticAlertsController
{
    public class TaskServerAlertsViewModel
    {
        public TaskServerAlertsViewModel()
        {
            TaskServerMetricAlerts = new List<TaskServerMetricAlert>();
        }

        public IList<TaskServerMetricAlert> TaskServerMetricAlerts { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public CurrentTaskServerAlertsGridViewModel GetTaskServerMetricAlerts()
        {
            // Reads TaskServerMetricAlerts at call time and returns a new grid model each time; a
            // null list throws in the grid constructor.
            return new CurrentTaskServerAlertsGridViewModel(TaskServerMetricAlerts);
        }
    }
}
