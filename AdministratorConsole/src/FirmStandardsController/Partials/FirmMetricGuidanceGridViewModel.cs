/*
 * Turns one application's metric guidances into display rows, and gives each row the total points
 * across all rows.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.FirmStandardsController.Partials
{
    public class FirmMetricGuidanceGridViewModel
    {
        #region PROPERTIES
        public string SourceApplication { get; set; }
        public IList<FirmMetricGuidanceDisplay> FirmMetricGuidanceDisplays { get; set; }
        #endregion

        #region METHODS
        public FirmMetricGuidanceGridViewModel(string sourceApplication, IList<FirmMetricGuidance> firmMetricGuidances)
        {
            SourceApplication = sourceApplication;
            int TotalPoints = 0;
            FirmMetricGuidanceDisplays = new List<FirmMetricGuidanceDisplay>();
            foreach (FirmMetricGuidance fmg in firmMetricGuidances)
            {
                // Guidances without a point score add nothing, so scores 10, none and 5 total 15.
                if (fmg.PointScore != null)
                {
                    TotalPoints = TotalPoints + (int)fmg.PointScore;
                }
                FirmMetricGuidanceDisplays.Add(new FirmMetricGuidanceDisplay(fmg));
            }

            // A second pass is needed because the total is known only after every guidance has
            // been seen; every row gets the same total, unscored rows included.
            foreach (var fmgd in FirmMetricGuidanceDisplays)
            {
                fmgd.TotalPointsAvailable = TotalPoints;
            }
        }
        #endregion
    }
}
