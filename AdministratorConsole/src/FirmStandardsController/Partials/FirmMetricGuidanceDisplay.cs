using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.FirmStandardsController.Partials
{
    /// <summary>
    /// One firm metric guidance row with the points available over all guidances.
    /// </summary>
    public class FirmMetricGuidanceDisplay
    {
        public FirmMetricGuidanceDisplay(FirmMetricGuidance firmMetricGuidance)
        {
            FirmMetricGuidance = firmMetricGuidance;
        }

        public FirmMetricGuidance FirmMetricGuidance { get; }
        public int TotalPointsAvailable { get; set; }
    }
}
