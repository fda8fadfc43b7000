/*
 * Page model for the model-alert list. It carries the alerts and the menu state, and turns the
 * alerts into the grid partial's model when asked.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.DiagnosticAlertsController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.DiagnosticAlertsController
{
    public class ModelAlertsViewModel
    {
        public ModelAlertsViewModel()
        {
            ModelMetricAlerts = new List<ModelMetricAlert>();
        }

        public IList<ModelMetricAlert> ModelMetricAlerts { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public CurrentModelAlertsGridViewModel GetModelMetricAlerts()
        {
            // Builds a fresh grid model from whatever list is set at call time, so later changes
            // to ModelMetricAlerts show up on the next call; a null list throws inside the grid
            // constructor's loop.
            return new CurrentModelAlertsGridViewModel(ModelMetricAlerts);
        }
    }
}
