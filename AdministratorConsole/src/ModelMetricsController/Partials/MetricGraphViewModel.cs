using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ModelMetricsController.Partials
{
    /// <summary>
    /// One metric graph of a model: the points of the chosen metric and the model's events.
    /// </summary>
    public class MetricGraphViewModel
    {
        public Project Project { get; set; }
        public IList<RevitPerformance> Metrics { get; set; }
        public string SelectedServerModel { get; set; }
        public string SelectedMetricType { get; set; }
        public bool ShowGraphActions { get; set; }
        public List<ModelEvent> ModelEvents { get; set; }
    }
}
