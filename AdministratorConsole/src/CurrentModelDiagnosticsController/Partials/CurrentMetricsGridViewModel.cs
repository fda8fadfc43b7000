/*
 * Builds the current-metrics grid. Each server model is paired with the performance record that
 * has the same path, making one metric row per model in input order. The duration and operation
 * are stored alongside the rows.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController.Partials
{
    public class CurrentMetricsGridViewModel
    {
        public CurrentMetricsGridViewModel(
            ModelDuration modelDuration,
            string operation,
            IList<RevitServerModel> revitServerModels,
            IList<RevitPerformance> revitPerformances)
        {
            Duration = modelDuration;
            Operation = operation;
            CurrentMetrics = new List<CurrentMetric>();
            foreach (var revitServerModel in revitServerModels)
            {
                // String == is ordinal and case-sensitive; the first record with that path wins,
                // and a model with no record is passed null.
                CurrentMetrics.Add(new CurrentMetric(revitServerModel, revitPerformances.FirstOrDefault(rp => rp.ModelPath == revitServerModel.Path)));
            }
        }
        
        public ModelDuration Duration { get; set; }
        
        public string Operation { get; set; }

        public IList<CurrentMetric> CurrentMetrics { get; set; }
    }
}
