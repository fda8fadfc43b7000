using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dalrafen.SkyScraperMonitor.ModelScanRefactor
{
    /// <summary>
    /// Represents search criteria filters for content discovery, allowing callers to restrict
    /// searches based on file type and modification date ranges.
    /// </summary>
    public class SearchFilter
    { 
        /// <summary>
        /// Gets or sets the lower time boundary for content modification date filtering.
        /// When specified, only returns content modified on or after this timestamp.
        /// </summary>
        public DateTime? LastModifiedTime { get; set; }

        /// <summary>
        /// Gets or sets the file type extensions to filter by, using comma-separated values.
        /// Can include inclusion or exclusion filters using ! prefix notation.
        /// </summary>
        /// <remarks>
        /// Examples: "rvt", "jpg,png,gif", "!rvt,!nwd", "dwg,!bak"
        /// </remarks>
        public string FileType { get; set; }

        /// <summary>
        /// Initializes a new instance with no filtering criteria (returns all content).
        /// </summary>
        public SearchFilter()
        { }

        /// <summary>
        /// Initializes a new instance with specified file type and date filtering criteria.
        /// Primarily used for incremental search operations.
        /// </summary>
        /// <param name="fileType">File extensions to filter by (comma-separated, supports ! exclusions)</param>
        /// <param name="lastModifiedTime">Minimum modification timestamp for content inclusion</param>
        public SearchFilter(string fileType, DateTime? lastModifiedTime)
        {
            LastModifiedTime = lastModifiedTime;
            FileType = fileType;
        }

        /// <summary>
        /// Initializes a new instance with file type filtering only.
        /// Suitable for file type exclusion or restricted file type searches.
        /// </summary>
        /// <param name="fileType">File extensions to filter by (comma-separated, supports ! exclusions)</param>
        public SearchFilter(string fileType)
        {
            FileType = fileType;
        }

        /// <summary>
        /// Validates that the filter configuration is syntactically correct and well-formed.
        /// Ensures file type filters contain only alphanumeric characters and exclusion markers.
        /// </summary>
        /// <returns>True if the filter configuration is valid, false otherwise</returns>
        internal bool IsValid()
        {
            // Check if there's a file type filter
            if (!string.IsNullOrEmpty(FileType))
            {
                // Split the file type filter by commas
                string[] fileTypes = FileType.Split(',');

                // Check each file type filter
                foreach (string fileType in fileTypes)
                {
                    // Validate each file type filter
                    Regex fileTypeVerifier = new Regex("^\\!?[a-zA-Z0-9]*$");
                    // The pattern allows an empty entry, so "rvt,,nwd" and a trailing comma both
                    // pass. Each entry may have at most one leading '!', and spaces are not
                    // allowed, so "rvt, nwd" fails.
                    if (!fileTypeVerifier.IsMatch(fileType))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the APS API filter query string from the configured filter criteria.
        /// Constructs filter parameters for date and file type filtering.
        /// </summary>
        /// <param name="supportsFileFiltering">Whether the API endpoint supports file type filtering</param>
        /// <param name="supportsDateFiltering">Whether the API endpoint supports date filtering</param>
        /// <returns>Filter query string, or empty string if no filters apply</returns>
        internal string buildFilterString(bool supportsFileFiltering, bool supportsDateFiltering)
        {
            var queryParams = new List<string>();

            // Add date filter if specified
            if (LastModifiedTime.HasValue && supportsDateFiltering)
            {
                // The "Z" is a literal character. A local DateTime is converted to UTC first; a
                // value of unspecified kind is sent as it is.
                queryParams.Add($"filter[lastModifiedTime]-ge={(LastModifiedTime.Value.Kind == DateTimeKind.Local ? LastModifiedTime.Value.ToUniversalTime() : LastModifiedTime.Value):yyyy-MM-ddTHH:mm:ss.fffffffZ}");
            }

            // Add file type filter if specified
            if (!string.IsNullOrEmpty(FileType) && supportsFileFiltering)
            {
                // FileType is inserted exactly as stored, with no URL encoding. Commas and '!' go
                // through unchanged.
                queryParams.Add($"filter[fileType]={FileType}");
            }

            // The parameters are joined with '&' and no leading '?' is added. When neither filter
            // applies, the result is an empty string.
            return string.Join("&", queryParams);
        }
    }
}
