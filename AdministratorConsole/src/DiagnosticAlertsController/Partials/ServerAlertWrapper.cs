using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    /// <summary>
    /// One row of the current alerts grid.
    /// </summary>
    public class ServerAlertWrapper
    {
        public ServerAlertWrapper(ServerMetricAlert serverMetricAlert)
        {
            ServerMetricAlert = serverMetricAlert;
        }

        public ServerMetricAlert ServerMetricAlert { get; }
    }
}
