/*
 * Backs a metric summary partial built around firm metric guidances rather than around projects.
 * Tags gathers the tag values found across Projects. OrderedMetrics and the two per-guidance
 * methods read FirmMetricGuidanceSummaries, and GetFirmMetricGuidanceStatus caches its answers in
 * _firmMetricGuidances. The child view models built by GetFirmMetricGuidanceSummaryViewModel
 * receive TaggedProjects, not Projects.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController.Partials
{
    public class MetricSummaryViewModel
    {
        public MetricSummaryViewModel()
        {
            this.TaggedProjects = new List<Project>();
            this.Projects = new List<Project>();
            this.FirmMetricGuidanceSummaries = new List<FirmMetricGuidanceSummary>();
        }

        public IList<Project> TaggedProjects { get; set; }
        public IList<Project> Projects { get; set; }
        public IList<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries { get; set; }
        public string SelectedTag { get; set; }
        /// <summary>
        /// Status cache keyed by guidance id, so once an entry is stored it is returned unchanged
        /// while this instance lives.
        /// </summary>
        private Dictionary<int, string> _firmMetricGuidances = new Dictionary<int, string>();

        public string Tags
        {
            get
            {
                var tags = new List<Tag>();
                foreach (Project project in this.Projects)
                {
                    foreach (Tag tag in project.ProjectTags.Select(pt => pt.Tag))
                    {
                        // Tags are deduplicated by Id, so a tag shared by several projects appears
                        // once. The result is sorted by Value and joined with commas.
                        if (tags.Count(t => t.Id == tag.Id) == 0)
                        {
                            tags.Add(tag);
                        }
                    }
                }

                return string.Join(",", tags.OrderBy(t => t.Value).Select(t => t.Value));
            }
        }
        
        public IList<FirmMetricGuidance> OrderedMetrics()
        {
            // Summaries are sorted by their guidance's Metric before projection, so Distinct keeps
            // the first occurrence of each guidance in that order.
            return FirmMetricGuidanceSummaries.OrderBy(fmgs => fmgs.FirmMetricGuidance.Metric).Select(fmgs => fmgs.FirmMetricGuidance).Distinct().ToList();
        }

        public DateTime? GetFirmMetricGuidanceLastMetric(int firmMetricGuidanceId)
        {
            // Summaries without Created are kept here. Nulls sort first, so Last still yields the
            // newest date unless every match is null, and null comes back when nothing matches.
            IList<FirmMetricGuidanceSummary> lastFirmMetricGuidanceSummaries = this.FirmMetricGuidanceSummaries.Where(fmgs => fmgs.FirmMetricGuidanceId == firmMetricGuidanceId).OrderBy(fmgs => fmgs.Created).ToList();
            if (lastFirmMetricGuidanceSummaries.Count() > 0)
            {
                return lastFirmMetricGuidanceSummaries.Last().Created;
            }
            else
            {
                return null;
            }
        }

        public string GetFirmMetricGuidanceStatus(int firmMetricGuidanceId)
        {
            if (!this._firmMetricGuidances.ContainsKey(firmMetricGuidanceId))
            {
                // Uses the same rule as the project status: Issue wins and ends the scan,
                // otherwise Concern, otherwise OK, which is also the result when the guidance has
                // no summaries.
                string firmMetricGuidanceStatus = "OK";
                foreach (FirmMetricGuidanceSummary firmMetricGuidanceSummary in this.FirmMetricGuidanceSummaries.Where(fms => fms.FirmMetricGuidanceId == firmMetricGuidanceId))
                {
                    if (firmMetricGuidanceSummary.Status.Trim().ToLower() == "concern")
                    {
                        firmMetricGuidanceStatus = "Concern";
                    }
                    else if (firmMetricGuidanceSummary.Status.Trim().ToLower() == "issue")
                    {
                        firmMetricGuidanceStatus = "Issue";
                        break;
                    }
                }
                this._firmMetricGuidances.Add(firmMetricGuidanceId, firmMetricGuidanceStatus);
            }
            return this._firmMetricGuidances[firmMetricGuidanceId];
        }

        private int StatusToNumber(string status)
        {
            string stat = status.ToLower();
            if (stat == "ok")
            {
                return 3;
            }
            else if (stat == "concern")
            {
                return 2;
            }
            else if (stat == "issue")
            {
                return 1;
            }
            else
            {
                return 4;
            }
        }

        public FirmMetricGuidanceSummaryViewModel GetFirmMetricGuidanceSummaryViewModel(FirmMetricGuidance firmMetricGuidance)
        {
            return new FirmMetricGuidanceSummaryViewModel(firmMetricGuidance, this.TaggedProjects, this.FirmMetricGuidanceSummaries);
        }
    }
}
