using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Model performance metrics, listed by project, model path or model id.
    /// </summary>
    public interface IRevitPerformanceDataRepository
    {
        IList<ServerModel> GetAllServerModels();

        IList<ServerModel> GetAllServerModels(IList<int> projectIds);

        IList<ServerModel> GetAllServerModels(int projectId);

        IList<int> GetAllProjects();

        /// <summary>
        /// Returns only the project ids visible to the given user.
        /// </summary>
        IList<int> GetAllProjects(int userId);

        IList<string> GetAllServerModelPaths(int projectId);

        IList<string> GetAllOperations(string sourceApplication);

        IList<RevitPerformance> GetAll(string selectedMetric);

        /// <summary>
        /// Retrieves the last performance evaluation metrics for models based on User Defined Server Models and the last day of server metric processing.
        /// </summary>
        /// <param name="metricDuration">The duration to gather from the revit performance details table</param>
        /// <param name="operation">Operations run on server during a server session.</param>
        IList<RevitPerformance> GetModelLastestPerformancesMetrics(IList<RevitServerModel> modelPaths, MetricDuration metricDuration, string operation);

        IList<RevitPerformance> GetAllByProjectId(IList<int> projectIds, string selectedMetric);

        /// <summary>
        /// metric null means no metric filter; includeOpenAndSync decides whether open and sync
        /// operations are included.
        /// </summary>
        IList<RevitPerformance> GetAllByModelPath(int projectId, string modelPath, string metric = null, bool includeOpenAndSync=true);

        IList<RevitPerformance> GetAll(int modelId, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Both dates bound the period of performance records returned.
        /// </summary>
        IList<RevitPerformance> GetAllPerformance(int projectId, string modelPath, DateTime startDate, DateTime endDate);

        IList<RevitPerformance> GetAllPerformance(int modelId, DateTime startDate, DateTime endDate);

        DateTime? GetLastModelMetricDate(int projectId, string modelPath);

        int GetModelMetricCount(int projectId, string modelPath);

        bool Insert(RevitPerformance revitPerformance);

        bool InsertMultiple(IList<RevitPerformance> perfs);

        /// <summary>
        /// Moves a project's metrics from one model path to another.
        /// </summary>
        bool Update(int sourceProjectId, string sourceModelPath, string targetModelPath);

        bool DeleteAllProject(int projectId);

        /// <summary>
        /// Deletes the metrics of one model path in the project only.
        /// </summary>
        bool DeleteAllModel(int projectId, string modelPath);
    }
}
