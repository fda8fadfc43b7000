namespace AdministratorConsole.Models.FirmStandardsController
{
    /// <summary>
    /// A firm metric guidance shared by the community of firms, as the metric sharing service
    /// sends it: the metric, the share of firms that use it and its limits.
    /// </summary>
    public class GlobalFirmMetricGuidance
    {
        public string name { get; set; }
        public float usagePercentage { get; set; }
        public int issueLower { get; set; }
        public int oKUpper { get; set; }
    }

    /// <summary>
    /// A community firm metric guidance with its full description, offered when one is added or
    /// edited.
    /// </summary>
    public class GlobalFirmMetricGuidanceDetailed : GlobalFirmMetricGuidance
    {
        public string description { get; set; }
    }
}
