/*
 * Static helpers for BIM 360 projects: a scan-type enum with a description for each type, a test
 * of whether a hub type and project ID mark a BIM 360 project, and the list of BIM 360 type names.
 */
using System;
using System.Collections.Generic;

namespace Telsavia.Tasks.ProjectServices
{
    internal static class BIM360Helper
    {
        #region BIM360 specific methods

        internal enum BIM360ScanType
        {
            Scan = 0,
            FullScan,
            ProjectsList,
            ProjectInput,
            LiveProjectsScan,
            IncrementalScan
        }

        /// <summary>
        /// Any hub type other than the core project type counts as BIM360 at once, compared after
        /// ToLower. Only for that one type is the ID checked for a leading "b." prefix. A null
        /// hubType throws, and so does an ID shorter than two characters when the hub type matches.
        /// </summary>
        internal static bool IsBIM360(string bim360ProjectId, string hubType)
        {
            // checks which are specific to BIM360 project type
            if (hubType.ToLower() != "projects:autodesk.core:project")
            {
                return true;
            }

            if (bim360ProjectId[0] == 'b' && bim360ProjectId[1] == '.')
            {
                return true;
            }

            return false;
        }

        internal static List<string> AllBIM360Types()
        {
            return new List<string>() { "bim360docs", "skycraper" };
        }

        internal static string GetScanDescription(BIM360ScanType scanType)
        {
            switch (scanType)
            {
                case BIM360ScanType.FullScan:
                    return "full scan";
                case BIM360ScanType.ProjectsList:
                    return "projects list scan";
                case BIM360ScanType.Scan:
                    return "scheduled scan";
                case BIM360ScanType.LiveProjectsScan:
                    return "web hooks scan for live model sync";
                // ProjectInput and IncrementalScan have no case of their own, so both land here.
                default:
                    return "project-based scan";
            }
        }

        #endregion
    }
}
