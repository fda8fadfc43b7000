/*
 * Wraps each model alert in a ModelAlertWrapper so a grid partial can bind to the wrappers.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class CurrentModelAlertsGridViewModel
    {
        public CurrentModelAlertsGridViewModel(IList<ModelMetricAlert> modelMetricAlerts)
        {
            ModelAlertWrappers = new List<ModelAlertWrapper>();

            // One wrapper per alert, in input order; an empty list gives an empty grid, and a null
            // list throws here.
            foreach (ModelMetricAlert modelMetricAlert in modelMetricAlerts)
            {
                ModelAlertWrappers.Add(new ModelAlertWrapper(modelMetricAlert));
            }
        }

        public IList<ModelAlertWrapper> ModelAlertWrappers { get; set; }
    }
}
