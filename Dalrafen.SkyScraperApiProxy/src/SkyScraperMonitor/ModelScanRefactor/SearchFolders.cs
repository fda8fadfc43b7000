using System;
using System.Text;

namespace Dalrafen.SkyScraperMonitor.ModelScanRefactor
{
    /// <summary>
    /// Contains folder identification information for scoped model searches.
    /// Represents either a default search (no folder specified) or a targeted
    /// search within a specific folder hierarchy.
    /// </summary>
    public class SearchFolders
    {
        /// <summary>
        /// Gets or sets the unique folder identifier from APS (e.g., folder URN).
        /// When null, search operates on default/root folder scope.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Gets or sets the display name of the folder.
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// Gets or sets the complete hierarchical path from project root to this folder.
        /// Uses backslashes as separators and excludes leading slashes.
        /// Example: "Project Files\\Architecture\\Level 2"
        /// </summary>
        public string FullFolderPath
        {
            get => _fullFolderPath;
            // Leading slashes and backslashes are stripped on every set, so "/Project Files\A" is
            // stored as "Project Files\A". A null value stays null; it is not turned into an empty
            // string.
            set => _fullFolderPath = value?.TrimStart(new[] { '/', '\\' });
        }

        /// <summary>
        /// The path starts as empty rather than null, so the first two constructors give a
        /// FullFolderPath that HasFolders treats as absent.
        /// </summary>
        private string _fullFolderPath = string.Empty;

        /// <summary>
        /// Gets or sets whether to include subfolders in the search scope.
        /// When true, search recursively traverses all descendant folders.
        /// </summary>
        public bool IncludeSubfolders { get; internal set; } = true;

        /// <summary>
        /// Initializes a new instance with default folder settings (root/default scope).
        /// </summary>
        public SearchFolders()
        { }

        /// <summary>
        /// Initializes a new instance with specified folder ID and name.
        /// </summary>
        /// <param name="folderId">Unique folder identifier</param>
        /// <param name="folderName">Display name of the folder</param>
        public SearchFolders(string folderId, string folderName)
        {
            FolderId = folderId;
            FolderName = folderName;
        }

        /// <summary>
        /// Initializes a new instance with complete folder identification information.
        /// </summary>
        /// <param name="folderId">Unique folder identifier from APS</param>
        /// <param name="folderName">Display name of the folder</param>
        /// <param name="fullFolderName">Complete hierarchical path from root to folder</param>
        public SearchFolders(string folderId, string folderName, string fullFolderName)
        {
            FolderId = folderId;
            FolderName = folderName;
            // This sets the backing field directly, which skips the setter.
            // DetermineFullFolderPath already trims leading separators on every branch that has a
            // value.
            _fullFolderPath = DetermineFullFolderPath(folderName, fullFolderName);
        }

        /// <summary>
        /// Determines the complete folder path using the provided name and full folder name.
        /// Handles path concatenation logic when folder name needs to be appended to existing path.
        /// </summary>
        /// <param name="folderName">The display name of the folder</param>
        /// <param name="fullFolderName">The existing full folder path (may be null or empty)</param>
        /// <returns>The calculated full folder path with appropriate path handling</returns>
        internal static string DetermineFullFolderPath(string folderName, string fullFolderName)
        {
            // When folderName is null and fullFolderName is empty, the result is null.
            string fullFolderPath = folderName;

            // Determine fullFolderName based on whether fullFolderPath is empty or contains fullFolderPath
            if (string.IsNullOrEmpty(fullFolderName))
            {
                fullFolderPath = folderName?.TrimStart(new[] { '/', '\\' });
            }
            else
            {
                // The last path segment is compared case-sensitively as a whole segment.
                // For example, folderName "Arch" with fullFolderName "Project Files\Architecture"
                // is not treated as already present, so it is appended.
                string[] segments = fullFolderName.Split('\\', '/');
                if (!string.IsNullOrEmpty(folderName) && segments[segments.Length - 1] != folderName)
                {
                    // Example: "Project Files" and "Level 2" give "Project Files\Level 2". A
                    // leading separator on fullFolderName is removed only after the two parts are
                    // joined.
                    fullFolderPath = (fullFolderName + "\\" + folderName)?.TrimStart(new[] { '/', '\\' });
                }
                else
                {
                    // This branch is taken when folderName is empty or is already the last segment
                    // of fullFolderName. The name is not appended, so it is not duplicated.
                    fullFolderPath = fullFolderName?.TrimStart(new[] { '/', '\\' });
                }
            }

            return fullFolderPath;
        }

        /// <summary>
        /// Gets whether this instance contains valid folder identification information.
        /// Returns true if either FolderId or FullFolderPath is populated.
        /// </summary>
        public bool HasFolders => !string.IsNullOrEmpty(FolderId) || !string.IsNullOrEmpty(FullFolderPath);

        /// <summary>
        /// Indicates whether full folder path scanning from top-level folders is enabled.
        /// When true, the search will traverse from ProjectFolders using FullFolderPath for exact matching.
        /// </summary>
        public bool EnabledFullFolderPathScanningFromTopFolders { get; internal set; }

        /// <summary>
        /// Returns a formatted string representation of the folder search scope.
        /// Includes folder name, ID, subfolder inclusion setting, and full path when applicable.
        /// </summary>
        /// <returns>Multi-line formatted string describing the folder configuration</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // The ID and name are printed whenever either FolderId or FullFolderPath is set, so
            // one of them may show as blank.
            if (HasFolders)
                sb.AppendLine("Folder: " + FolderName + " (ID: " + FolderId + ")    Including Subfolders: " + IncludeSubfolders);
            else
                sb.AppendLine("Folder: Top folders");
            if (!string.IsNullOrEmpty(FullFolderPath))
                sb.Append("  Full Name: " + FullFolderPath);
            return sb.ToString();
        }

        /// <summary>
        /// Internal validation method to ensure folder configuration is valid.
        /// </summary>
        /// <returns>True if folder configuration is valid, false otherwise</returns>
        internal bool IsValid()
        {
            // This check differs from HasFolders. A name alone counts as valid here, but a path
            // alone does not.
            return !string.IsNullOrEmpty(FolderId) || !string.IsNullOrEmpty(FolderName);
        }
    }
}
