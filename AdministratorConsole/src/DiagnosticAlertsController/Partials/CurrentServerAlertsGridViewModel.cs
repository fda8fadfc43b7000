/*
 * Wraps each server alert in a ServerAlertWrapper for the server-alert grid partial to bind to.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class CurrentServerAlertsGridViewModel
    {
        public CurrentServerAlertsGridViewModel(IList<ServerMetricAlert> serverMetricAlerts)
        {
            ServerAlertWrappers = new List<ServerAlertWrapper>();

            // One wrapper per alert, in input order; an empty input gives no rows, and a null
            // input throws on the foreach.
            foreach (ServerMetricAlert serverMetricAlert in serverMetricAlerts)
            {
                ServerAlertWrappers.Add(new ServerAlertWrapper(serverMetricAlert));
            }
        }

        public IList<ServerAlertWrapper> ServerAlertWrappers { get; set; }
    }
}
