namespace AdministratorConsole.Models.CurrentModelDiagnosticsController
{
    /// <summary>Which firm guidance status marks the projects of the summary.</summary>
    public enum FirmGuidanceMarker
    {
        Status,
        Issue,
        Concern,
        OK
    }

    /// <summary>
    /// The value of one firm metric guidance for a model.
    /// </summary>
    public class FirmMetricGuidenceValue
    {
        public string Metric { get; set; }
        public string Value { get; set; }
        public string Status { get; set; }
    }
}
