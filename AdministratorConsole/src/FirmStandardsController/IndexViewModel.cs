/*
 * Backs the firm standards page with score thresholds, the candidate metric types for each
 * application, the firm's metric guidances and the community guidance. Its methods filter the
 * guidances by source application, matching names case-insensitively. They use that filter to
 * offer metric types not yet used, to count guidances, or to build the grid model, which totals
 * their points.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.FirmStandardsController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.FirmStandardsController
{
    public class IndexViewModel
    {
        #region PROPERTIES
        public string MetricsView { get; set; }
        public string LowEnd { get; set; }
        public string HighEnd { get; set; }
        public string AutoCADLowEnd { get; set; }
        public string AutoCADHighEnd { get; set; }
        public IList<string> RevitMetricTypes { get; set; }
        public IList<string> AutoCADMetricTypes { get; set; }
        public IList<FirmMetricGuidance> FirmMetricGuidances { get; set; }
        public int CheckEngineScore { get; set; }
        public List<GlobalFirmMetricGuidance> CommunityFirmMetricGuidances { get; internal set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion

        #region METHODS
        public IndexViewModel()
        {
            CheckEngineScore = 75;
        }

        /// <summary>
        /// Handles only "Revit" and "AutoCAD" in any letter case; any other value returns an empty
        /// list and null throws. The matching candidate list and FirmMetricGuidances must be set.
        /// </summary>
        public IList<string> GetAvailableMetricTypes(string sourceApplication)
        {
            var metricTypes = new List<string>();
            if (sourceApplication.Equals("Revit", StringComparison.OrdinalIgnoreCase))
            {
                // Collects the metrics the firm already has guidance for in this application,
                // without duplicates.
                var currentMetricTypes = FirmMetricGuidances.Where(fg => fg.SourceApplication.Equals("Revit", StringComparison.OrdinalIgnoreCase))
                    .Select(fgm => fgm.Metric).Distinct().ToList();
                foreach (var metricType in RevitMetricTypes)
                {
                    // Compares after trimming and lowercasing, so with the candidates
                    // ["Warnings","File Size"] and an existing " warnings " only "File Size" is
                    // returned, in candidate order.
                    if (!currentMetricTypes.Any(d => d.Trim().ToLower() == metricType.Trim().ToLower()))
                    {
                        metricTypes.Add(metricType);
                    }
                }
            }
            else if (sourceApplication.Equals("AutoCAD", StringComparison.OrdinalIgnoreCase))
            {
                var currentMetricTypes = FirmMetricGuidances.Where(fg => fg.SourceApplication.Equals("AutoCAD", StringComparison.OrdinalIgnoreCase))
                    .Select(fgm => fgm.Metric).Distinct().ToList();
                foreach (var metricType in AutoCADMetricTypes)
                {
                    if (!currentMetricTypes.Any(d => d.Trim().ToLower() == metricType.Trim().ToLower()))
                    {
                        metricTypes.Add(metricType);
                    }
                }
            }
            return metricTypes;
        }

        /// <summary>
        /// Uses the same case-insensitive match on application, so "revit" also counts the "Revit"
        /// rows.
        /// </summary>
        public int GetFirmMetricGuidancesCount(string sourceApplication)
        {
            return FirmMetricGuidances.Where(fmg => fmg.SourceApplication.Equals(sourceApplication, StringComparison.OrdinalIgnoreCase)).Count();
        }

        /// <summary>
        /// Passes only this application's guidances, so the grid's point total covers just those
        /// guidances.
        /// </summary>
        public FirmMetricGuidanceGridViewModel GetFirmMetricGuidancesGridViewModel(string sourceApplication)
        {
            return new FirmMetricGuidanceGridViewModel(sourceApplication,
                FirmMetricGuidances.Where(fmg => fmg.SourceApplication.Equals(sourceApplication, StringComparison.OrdinalIgnoreCase)).ToList());
        }
        #endregion
    }
}
