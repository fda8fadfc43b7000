/*
 * Carries the form state for adding metric guidance: whether community sharing is on, the
 * application and metric, the guidance being built, and community guidance that only this assembly
 * can set.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.FirmStandardsController.Partials
{
    public class AddFirmMetricGuidanceViewModel
    {
        #region PROPERTIES
        public bool IsMetricSharingEnabled { get; set; }
        public string SourceApplication { get; set; }
        public string Metric { get; set; }
        public FirmMetricGuidance FirmMetricGuidance { get; set; }
        public GlobalFirmMetricGuidanceDetailed CommunityFirmMetricGuidance { get; internal set; }
        #endregion
    }
}
