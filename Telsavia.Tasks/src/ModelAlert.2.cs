/*
 * Groups a scheduled model metric alert with its performance reading, project name and firm
 * standard.
 */
namespace Telsavia.Tasks
{
    internal class ModelAlert
    {
        internal ModelMetricAlertSched Alert { get; set; }

        internal RevitPerformance Metric { get; set; }

        internal string ProjectName { get; set; }

        internal FirmMetricGuidance FirmStandard { get; set; }
    }
}
