using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    /// <summary>
    /// One row of the current alerts grid.
    /// </summary>
    public class ModelAlertWrapper
    {
        public ModelAlertWrapper(ModelMetricAlert modelMetricAlert)
        {
            ModelMetricAlert = modelMetricAlert;
        }

        public ModelMetricAlert ModelMetricAlert { get; }
    }
}
