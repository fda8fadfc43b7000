using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController.Partials
{
    /// <summary>
    /// One model of the current-metrics grid with its latest performance record (null when there is none).
    /// </summary>
    public class CurrentMetric
    {
        public CurrentMetric(RevitServerModel revitServerModel, RevitPerformance revitPerformance)
        {
            RevitServerModel = revitServerModel;
            RevitPerformance = revitPerformance;
        }

        public RevitServerModel RevitServerModel { get; }
        public RevitPerformance RevitPerformance { get; }
    }
}
