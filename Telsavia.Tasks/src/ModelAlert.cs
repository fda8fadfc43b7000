/*
 * Pairs a model metric alert schedule with a measurement, a project name and firm guidance.
 */
namespace Telsavia.Tasks
{
	class ModelAlert
	{
		internal ModelMetricAlertSched Alert { get; set; }
		internal RevitPerformance Metric { get; set; }

		internal string ProjectName { get; set; }

		internal FirmMetricGuidance FirmStandard { get; set; }
	}
}
