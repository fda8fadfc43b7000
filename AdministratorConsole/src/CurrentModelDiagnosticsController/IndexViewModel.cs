/*
 * Holds the data for the diagnostics index page and derives per-project views from it.
 * OrderedProjects sorts Projects by the OrderBy key, using GetProjectLastMetric or
 * GetProjectStatus, and then splits the result by SelectedTag. GetProjectStatus reads
 * FirmMetricGuidances and FirmMetricGuidanceSummaries and caches each answer in _projectStatuses,
 * so both lists should be filled before the first status is asked for.
 * GetMetricSummaryProjectViewModel passes the same guidance data on to a partial model for a
 * chosen list of projects.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Models.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AdministratorConsole.Models.CurrentModelDiagnosticsController.Partials;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController
{

    public class IndexViewModel
    {
        /// <summary>
        /// Only Projects and FirmMetricGuidanceSummaries get empty lists here, so Tags and
        /// FirmMetricGuidances must be assigned before GetProjectTags or GetProjectStatus is
        /// called.
        /// </summary>
        public IndexViewModel()
        {
            this.ModelMetricsRebuilding = false;
            this.Projects = new List<Project>();
            this.FirmMetricGuidanceSummaries = new List<FirmMetricGuidanceSummary>();
        }

        public bool ModelMetricsRebuilding { get; set; }
        public string OrderBy { get; set; }
        public IList<Project> Projects { get; set; }
        public IList<FirmMetricGuidance> FirmMetricGuidances { get; set; }
        public IList<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries { get; set; }
        public FirmGuidanceMarker FirmGuidanceMarker { get; set; }
        public IList<Tag> Tags { get; set; }
        public string SelectedTag { get; set; }
        /// <summary>
        /// Holds the computed status for each project id, filled by GetProjectStatus and never
        /// cleared while this instance lives.
        /// </summary>
        private Dictionary<int, string> _projectStatuses = new Dictionary<int, string>();

        public string GetProjectTags()
        {
            var tagLayouts = new List<TagLayout>();
            foreach (Tag tag in this.Tags)
            {
                tagLayouts.Add(new TagLayout(tag));
            }
            // Orders by SequenceNo, with Value breaking ties, and joins each layout's string form
            // with commas, so an empty Tags list gives an empty string.
            return string.Join(",", tagLayouts.OrderBy(t => t.SequenceNo).ThenBy(t => t.Value).Select(t => t.ToString()));
        }

        public IList<Project> OrderedProjects(bool include)
        {
            var allProjects = new List<Project>();
            // OrderBy is matched ignoring case and surrounding spaces, and any value other than
            // name or lastmetric, including null, falls through to status order.
            if (!string.IsNullOrEmpty(this.OrderBy) && this.OrderBy.Trim().ToLower() == "name")
            {
                allProjects = this.Projects.OrderBy(p => p.Name.ToLower()).ToList();
            }
            else if (!string.IsNullOrEmpty(this.OrderBy) && this.OrderBy.Trim().ToLower() == "lastmetric")
            {
                // Null dates compare below any date, so projects with no dated summary sort first,
                // followed by the oldest to the newest last metric.
                allProjects = this.Projects.OrderBy(p => this.GetProjectLastMetric(p.Id)).ToList();
            }
            else
            {
                // Through StatusToNumber, Issue projects come first, then Concern, then OK, then
                // any other status.
                allProjects = this.Projects.OrderBy(p => this.StatusToNumber(this.GetProjectStatus(p.Id))).ToList();
            }

            if (!string.IsNullOrEmpty(this.SelectedTag))
            {
                // Tagged projects are matched back by ExternalId, so include returns the tagged
                // subset and exclude returns its complement, both kept in the sort order above.
                IList<string> taggedProjects = ProjectHelper.GetTaggedProjects(this.SelectedTag, allProjects).Select(p => p.ExternalId).ToList();
                if (include)
                {
                    return allProjects.Where(p => taggedProjects.Contains(p.ExternalId)).ToList();
                }
                else
                {
                    return allProjects.Where(p => !taggedProjects.Contains(p.ExternalId)).ToList();
                }
            }
            else
            {
                // With no tag chosen, every project counts as included and the excluded list is
                // empty.
                if (include)
                {
                    return allProjects;
                }
                else
                {
                    return new List<Project>();
                }
            }
        }

        /// <summary>
        /// Ranks a status for ascending sorting: Issue gives 1, Concern 2, OK 3 and any other text
        /// 4.
        /// </summary>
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

        public DateTime? GetProjectLastMetric(int projectId)
        {
            // Only summaries with a Created value count, so after the ascending sort the last one
            // holds the latest date, and null comes back when the project has none.
            IList<FirmMetricGuidanceSummary> lastFirmMetricGuidanceSummaries = this.FirmMetricGuidanceSummaries.Where(fms => fms.ProjectId == projectId && fms.Created.HasValue).OrderBy(fms => fms.Created).ToList();
            if (lastFirmMetricGuidanceSummaries.Count() > 0)
            {
                return lastFirmMetricGuidanceSummaries.Last().Created;
            }
            else
            {
                return null;
            }
        }

        public string GetProjectStatus(int projectId)
        {
            if (!this._projectStatuses.ContainsKey(projectId))
            {
                // A project starts as OK, and an Issue summary settles it as Issue and stops the
                // scan; otherwise any Concern summary makes it Concern. If FirmMetricGuidances is
                // empty the summaries are not read and the result stays OK. For example, summaries
                // Concern, OK, Issue give Issue.
                string firmMetricGuidanceStatus = "OK";
                if (this.FirmMetricGuidances.Count > 0)
                {
                    foreach (FirmMetricGuidanceSummary firmMetricGuidanceSummary in this.FirmMetricGuidanceSummaries.Where(fms => fms.ProjectId == projectId))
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
                }
                this._projectStatuses.Add(projectId, firmMetricGuidanceStatus);
            }
            return this._projectStatuses[projectId];
        }

        public MetricSummaryProjectViewModel GetMetricSummaryProjectViewModel(IList<Project> projects)
        {
            // The partial receives the projects passed in, not this.Projects, together with the
            // shared guidance data, the sort key and the marker.
            return new MetricSummaryProjectViewModel(FirmMetricGuidances, FirmMetricGuidanceSummaries, projects, OrderBy, FirmGuidanceMarker);
        }
    }
}
