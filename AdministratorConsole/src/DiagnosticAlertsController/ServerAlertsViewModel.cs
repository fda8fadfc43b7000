/*
 * Page model for the server-alert list. It keeps the alerts and menu state, and builds the grid
 * partial's model from the alerts on request.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.DiagnosticAlertsController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.DiagnosticAlertsController
{
    public class ServerAlertsViewModel
    {
        public ServerAlertsViewModel()
        {
            ServerMetricAlerts = new List<ServerMetricAlert>();
        }

        public IList<ServerMetricAlert> ServerMetricAlerts { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public CurrentServerAlertsGridViewModel GetServerMetricAlerts()
        {
            // A new grid model is made on every call from the list as it stands then; a null list
            // throws in the grid constructor.
            return new CurrentServerAlertsGridViewModel(ServerMetricAlerts);
        }
    }
}
