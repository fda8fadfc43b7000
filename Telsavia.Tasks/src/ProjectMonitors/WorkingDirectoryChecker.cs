/*
 * Checks whether a project's stored working-folder path still matches the path found by looking up
 * its external folder id in BIM360/ACC. A caller first asks
 * ShouldCheckForChangedWorkingDirectoryPath whether the scan type calls for the check, then calls
 * OneProjectScanValid for each project. That method returns the original and new paths when they
 * differ and null otherwise. The fullScanning flag given at construction is passed on to the full
 * folder-path lookup.
 */
using static Telsavia.Tasks.ProjectServices.BIM360Helper;
using Dalrafen.SkyScraperApiProxy;
using log4net;
using System;
using System.Reflection;

namespace Telsavia.Tasks.ProjectMonitors
{
    internal class WorkingDirectoryChecker
    {
        Telsavia.Tasks.DataServices.ProjectService projectService;
        /// <summary>
        /// The constructor always overwrites this default; the value is handed to
        /// GetFullFolderPath.
        /// </summary>
        private bool fullScanning = true;

        public WorkingDirectoryChecker(Telsavia.Tasks.DataServices.ProjectService projectService, bool fullScanning)
        {
            this.projectService = projectService;
            this.fullScanning = fullScanning;
        }

        /// <summary>
        /// Only full scans and project-input scans re-check working folders; any other scan type
        /// skips the check.
        /// </summary>
        internal static bool ShouldCheckForChangedWorkingDirectoryPath(BIM360ScanType scanType)
        {
            if (scanType == BIM360ScanType.FullScan) return true;
            if (scanType == BIM360ScanType.ProjectInput) return true;

            return false;
        }

        /// <summary>
        /// Returns a WorkingFolders pair only when the looked-up path differs from the stored one;
        /// every other outcome gives null.
        /// </summary>
        internal WorkingFolders OneProjectScanValid(Project p, SkyScraperApiProject auProject, BIM360Folders folderUtilsForProject)
        {
            try
            {
                WorkingFolders result = null;
                if (folderUtilsForProject == null) return result;
                // Both the stored path and the external folder id are needed, since the id drives
                // the lookup and the path is what gets compared.
                if (string.IsNullOrEmpty(p.WorkingFolder) || string.IsNullOrEmpty(p.ExternalWorkingFolder))
                {
                    _log.Debug($"Working folder for project {p.Name} is not set. No need to update the working folder.");
                    return result;
                }

                _log.Debug($"Checking Working Folder is still valid for project: {p.Name}");

                // Get folder directly by ID and see if it exists
                ForgeFolder folder = folderUtilsForProject.GetFolder(auProject.Id, p.ExternalWorkingFolder, false, true);

                // Build the full folder path for where it is located in the tree and see if it differs from the DB's path
                string pathToCheck = folderUtilsForProject.GetFullFolderPath(auProject, p.ExternalWorkingFolder, fullScanning, true).Trim(new[] { '/', '\\', ' ' }).Replace("\\", "/");

                // If the folder was NULL, then set the folder path to a strange error message
                if (folder == null) pathToCheck = "Working folder id not found in BIM360/ACC";

                // Both sides drop leading and trailing slashes, backslashes and spaces, use
                // forward slashes and compare ignoring case. For example, "\Project Files\Models\"
                // and "Project Files/models" match. A missing folder yields the message text,
                // which then differs from the stored path and is reported as NewPath.
                if (!pathToCheck.Equals(p.WorkingFolder.Trim(new[] { '/', '\\', ' ' }).Replace("\\", "/"), StringComparison.CurrentCultureIgnoreCase))
                {
                    // The stored value is kept untrimmed so the caller gets the exact original
                    // path.
                    var originalPath = p.WorkingFolder;
                    _log.Warn($"Working folder for project {p.Name} is not the same as the folder path lookup via Id. We will need to change working directory from '{p.WorkingFolder}' to '{pathToCheck}'.");
                    
                    result = new WorkingFolders() { OriginalPath = originalPath, NewPath = pathToCheck };
                    return result;
                }
                else
                {
                    _log.Debug($"Working folder for project {p.Name} is valid.");
                }
            }
            catch
            {

            }

            return null;
        }

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
