/*
 * Carries the single metric guidance that a delete confirmation acts on.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.FirmStandardsController.Partials
{
    public class DeleteFirmMetricGuidanceViewModel
    {
        #region PROPERTIES
        public FirmMetricGuidance FirmMetricGuidance { get; set; }
        #endregion
    }
}
