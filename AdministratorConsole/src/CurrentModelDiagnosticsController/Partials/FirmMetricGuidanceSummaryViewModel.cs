/*
 * Holds, read-only, what a view needs to render one firm metric guidance across the projects
 * carrying its tag: the guidance, those projects and the per-project summaries. All three are set
 * once in the constructor.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController.Partials
{
    /// <summary>
    /// The summaries of one firm metric guidance over the tagged projects.
    /// </summary>
    public class FirmMetricGuidanceSummaryViewModel
    {
        /// <summary>
        /// The lists are kept by reference, not copied, so later changes made by the caller show
        /// through.
        /// </summary>
        public FirmMetricGuidanceSummaryViewModel(FirmMetricGuidance firmMetricGuidance, IList<Project> taggedProjects, IList<FirmMetricGuidanceSummary> firmMetricGuidanceSummaries)
        {
            FirmMetricGuidance = firmMetricGuidance;
            TaggedProjects = taggedProjects;
            FirmMetricGuidanceSummaries = firmMetricGuidanceSummaries;
        }

        public FirmMetricGuidance FirmMetricGuidance { get; }
        public IList<Project> TaggedProjects { get; }
        public IList<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries { get; }
    }
}
