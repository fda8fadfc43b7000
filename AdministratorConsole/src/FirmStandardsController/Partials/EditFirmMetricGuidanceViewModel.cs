/*
 * Carries the edit form state for metric guidance: the sharing flag, the guidance itself, and
 * community details that only this assembly can set.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.FirmStandardsController.Partials
{
    public class EditFirmMetricGuidanceViewModel
    {
        #region PROPERTIES
        public bool IsMetricSharingEnabled { get; set; }
        public FirmMetricGuidance FirmMetricGuidance { get; set; }
        public GlobalFirmMetricGuidanceDetailed CommunityFirmMetricGuidance { get; internal set; }
        #endregion
    }
}
