/*
 * View model for one model path in the current-model diagnostics: its path, status text, score and
 * firm metric guidance values. StatusValue turns the status text into a sortable number.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController
{
    public class CurrentModelDiagnosticsModelPathViewModel
    {
        public string Path { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// "Issue" maps to 0 and "Concern" to 1. Any other text, including null or a different
        /// casing, maps to 2, so issues sort first when ordered ascending.
        /// </summary>
        public int StatusValue
        {
            get {
                if (Status == "Issue")
                {
                    return 0;
                }
                if (Status == "Concern")
                {
                    return 1;
                }
                return 2;
            }
        }
        public int Score { get; set; }

        public List<FirmMetricGuidenceValue> FirmMetricGuidenceValues { get; set; }
    }
}
