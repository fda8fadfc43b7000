/*
 * Builds the community metric comparison, with one entry per shared metric holding its usage
 * share, its thresholds and whether the host firm already uses it. The collection has three
 * constructors: one for supplied data, one for sharing switched off and one for a failed
 * retrieval.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.FirmStandardsController.Partials
{
    public class CommunityFirmMetricGuidanceViewModel
    {
        #region PROPERTIES
        public string Metric { get; set; }
        public float Usage { get; set; }
        /// <summary>
        /// Treats Usage as a fraction: 0.456 becomes 45.6, rounds to 46 and reads "46%"; Math.Round
        /// rounds halves to even, so 0.125 gives "12%".
        /// </summary>
        public string UsagePercentage => Math.Round((double)(Usage * 100.0f)).ToString() + "%";
        public bool IsBeingUsedByHost { get; set; }
        public int IssueLower { get; set; }
        public int OKUpper { get; set; }
        #endregion
    }

    public class CommunityFirmMetricGuidanceCollectionViewModel
    {
        #region PROPERTIES
        public bool ErrorOnMetricsRetrieval { get; set; }
        public bool IsMetricSharingEnabled { get; set; }
        public string SourceApplication { get; set; }
        public List<CommunityFirmMetricGuidanceViewModel> FirmMetrics { get; set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Marks sharing as enabled because metrics were supplied, and both lists must be non-null.
        /// </summary>
        public CommunityFirmMetricGuidanceCollectionViewModel(List<GlobalFirmMetricGuidance> globalFirmMetrics, List<FirmMetricGuidance> hostFirmMetrics )
        {
            IsMetricSharingEnabled = true;
            FirmMetrics = new List<CommunityFirmMetricGuidanceViewModel>();
            foreach (var metric in globalFirmMetrics)
            {
                // A metric counts as used by the host only when a host guidance has exactly the
                // same name, matched case-sensitively.
                FirmMetrics.Add( new CommunityFirmMetricGuidanceViewModel()
                {
                    Metric = metric.name,
                    Usage = metric.usagePercentage,
                    IsBeingUsedByHost = hostFirmMetrics.Any((hostMetric) => hostMetric.Metric == metric.name),
                    IssueLower = metric.issueLower,
                    OKUpper = metric.oKUpper
                });
            }
            // Sorts by usage with the highest first; the sort is stable, so equal usages keep
            // their input order.
            FirmMetrics = FirmMetrics.OrderByDescending(metric => metric.Usage).ToList();
        }

        /// <summary>
        /// Leaves the list empty and sharing off, with the error flag left false.
        /// </summary>
        public CommunityFirmMetricGuidanceCollectionViewModel()
        {
            FirmMetrics = new List<CommunityFirmMetricGuidanceViewModel>();
            IsMetricSharingEnabled = false;
        }

        /// <summary>
        /// Also leaves the list empty and sharing off, but records whether fetching the metrics
        /// failed.
        /// </summary>
        public CommunityFirmMetricGuidanceCollectionViewModel( bool error )
        {
            FirmMetrics = new List<CommunityFirmMetricGuidanceViewModel>();
            IsMetricSharingEnabled = false;
            ErrorOnMetricsRetrieval = error;
        }
        #endregion
    }
}
