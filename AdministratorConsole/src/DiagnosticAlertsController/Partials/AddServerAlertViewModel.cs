/*
 * Form model for adding a server alert: the alert plus the metric names to choose from.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class AddServerAlertViewModel
    {
        public AddServerAlertViewModel()
        {
            // Starts empty so a view can loop before the list is filled.
            AllMetrics = new List<string>();
        }

        public IList<string> AllMetrics { get; set; }
        public ServerMetricAlert ServerMetricAlert { get; set; }
    }
}
