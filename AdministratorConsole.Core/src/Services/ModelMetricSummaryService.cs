using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// The metric summaries of models. AllModelMetricSummary holds every metric reading of a
    /// project's models (from RevitPerformance); ModelMetricSummary holds each model's latest
    /// reading of each metric, the table the reporting feed serves. Both have the columns
    /// ProjectId, ModelPath, Metric, Value, Created and ModelSize.
    /// </summary>
    public class ModelMetricSummaryService
    {
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public ModelMetricSummaryService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// A model's metrics: those the firm gives guidance on, with their rating; without
        /// withGuidanceOnly also the latest reading of every other metric of the model.
        /// </summary>
        public IList<CompositeModelMetricSummary> GetCompositeSummaries(int projectId, string modelPath, bool withGuidanceOnly)
        {
            var result = new FirmMetricGuidanceSummaryDataRepository(_databaseConnectionString).GetByModel(projectId, modelPath)
                .Select(s => new CompositeModelMetricSummary { Name = s.FirmMetricGuidance.Metric, Value = s.Value, FirmGuidance = s.Status })
                .ToList();
            if (!withGuidanceOnly)
            {
                using (var context = new RevitDataContext(_databaseConnectionString))
                {
                    var latest = context.RevitPerformances
                        .Where(p => p.ProjectId == projectId && p.ModelPath == modelPath && p.Metric != null)
                        .GroupBy(p => p.Operation)
                        .Select(g => g.OrderByDescending(p => p.Created).First())
                        .ToList();
                    result.AddRange(latest.Where(p => !result.Any(r => r.Name == p.Operation))
                        .Select(p => new CompositeModelMetricSummary { Name = p.Operation, Value = p.Metric.Value }));
                }
            }
            return result;
        }

        /// <summary>Rebuilds the project's rows of AllModelMetricSummary from its models' metric readings.</summary>
        public void RebuildProjectAllModelMetricSummary(int projectId)
        {
            var parameters = new Dictionary<string, object> { { "@ProjectId", projectId } };
            DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString, "DELETE FROM AllModelMetricSummary WHERE ProjectId = @ProjectId", parameters);
            DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString,
                "INSERT INTO AllModelMetricSummary (ProjectId, ModelPath, Metric, Value, Created, ModelSize) " +
                "SELECT ProjectId, ModelPath, Operation, Metric, Created, ModelSize FROM RevitPerformance WHERE ProjectId = @ProjectId AND Metric IS NOT NULL",
                parameters);
        }

        /// <summary>Rebuilds ModelMetricSummary (of one project, or of all when projectId is null) from AllModelMetricSummary.</summary>
        public void UpdateModelMetricSummary(int? projectId)
        {
            var parameters = new Dictionary<string, object> { { "@ProjectId", (object)projectId ?? System.DBNull.Value } };
            DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString, "DELETE FROM ModelMetricSummary WHERE @ProjectId IS NULL OR ProjectId = @ProjectId", parameters);
            DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString,
                "INSERT INTO ModelMetricSummary (ProjectId, ModelPath, Metric, Value, Created, ModelSize) " +
                "SELECT a.ProjectId, a.ModelPath, a.Metric, a.Value, a.Created, a.ModelSize FROM AllModelMetricSummary a " +
                "WHERE (@ProjectId IS NULL OR a.ProjectId = @ProjectId) AND a.Created = (SELECT MAX(b.Created) FROM AllModelMetricSummary b " +
                "WHERE b.ProjectId = a.ProjectId AND b.ModelPath = a.ModelPath AND b.Metric = a.Metric)",
                parameters);
        }
    }
}
