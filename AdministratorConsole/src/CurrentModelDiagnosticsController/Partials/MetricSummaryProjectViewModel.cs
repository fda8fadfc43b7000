/*
 * Carries what a view needs to render guidance summaries per project: the guidances, their
 * summaries, the projects, an ordering key and a marker. Every property is get-only and set only
 * by the constructor, so an instance cannot change after it is built.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController.Partials
{
    /// <summary>
    /// The firm metric guidance summaries of a list of projects, in the chosen order and with the chosen marker.
    /// </summary>
    public class MetricSummaryProjectViewModel
    {
        public MetricSummaryProjectViewModel(IList<FirmMetricGuidance> firmMetricGuidances, IList<FirmMetricGuidanceSummary> firmMetricGuidanceSummaries, IList<Project> projects, string orderBy, FirmGuidanceMarker firmGuidanceMarker)
        {
            FirmMetricGuidances = firmMetricGuidances;
            FirmMetricGuidanceSummaries = firmMetricGuidanceSummaries;
            Projects = projects;
            // The ordering key is stored as given. This class neither parses nor checks it.
            OrderBy = orderBy;
            // The marker is one of Status, Issue, Concern or OK, and Status is the default value.
            FirmGuidanceMarker = firmGuidanceMarker;
        }

        public IList<FirmMetricGuidance> FirmMetricGuidances { get; }
        public IList<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries { get; }
        public IList<Project> Projects { get; }
        public string OrderBy { get; }
        public FirmGuidanceMarker FirmGuidanceMarker { get; }
    }
}
