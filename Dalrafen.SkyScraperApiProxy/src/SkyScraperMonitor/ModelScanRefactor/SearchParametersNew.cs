using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Dalrafen.SkyScraperApiProxy;

namespace Dalrafen.SkyScraperMonitor.ModelScanRefactor
{
    /// <summary>
    /// Represents the complete search parameters for model discovery operations in the APS API.
    /// This class encapsulates all search configuration including scanning strategy, folder scope,
    /// and filtering criteria to optimize content discovery across different scenarios.
    /// 
    /// The search system uses three main concepts:
    /// 1. Scan Type: Full, Incremental, or Scan-specific behavior
    /// 2. Search API Type: Search API vs Content API selection
    /// 3. Content Filtering: File type and date-based filtering
    /// 
    /// Use the static factory methods for type-safe creation of common search patterns.
    /// </summary>
    public class SearchParametersNew : ISearchParameters
    {
        /// <summary>
        /// Set through the factory methods and carried over by the copy constructor.
        /// </summary>
        internal bool _populateFullPath;

        /// <summary>
        /// File type filtering is supported when the Search API is used
        /// </summary>
        public bool SupportsFileFiltering => SearchApiAlgorithmType.Equals(SearchApiType.Search);

        /// <summary>
        /// Uses incremental scanning which supports date filtering
        /// </summary>
        public bool SupportsDateFiltering => SearchAlgorithmType.Equals(ScanType.Incremental);

        /// <summary>
        /// Indicates if any filters are applied (date or file type)
        /// </summary>
        public bool HasFilters()
        {
            // Filters count only if the chosen scan type or API can apply them. A date on a
            // non-incremental scan, or a file type on the Content API, is ignored here.
            if (SupportsDateFiltering)
            {
                // This assumes SearchFilter is not null. The property defaults to a new instance,
                // but a caller can set it to null.
                if (SearchFilter.LastModifiedTime.HasValue)
                    return true;          
            }

            if (SupportsFileFiltering)
            {
                if (!string.IsNullOrEmpty(SearchFilter.FileType))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Defines the iteration and change detection strategy for model discovery operations.
        /// Controls how thoroughly content is scanned and whether to track changes since a previous scan.
        /// </summary>
        public enum ScanType
        {
            /// <summary>
            /// Performs a basic scan operation that searches for content without comparing against previous scan results.
            /// Suitable for one-time discoveries or when historical comparison is not required.
            /// </summary>
            Scan,

            /// <summary>
            /// Executes an incremental scan that compares current results against a previous scan to identify only new or modified content.
            /// Optimizes performance by reducing API calls and processing overhead for large-scale discovery operations.
            /// </summary>
            Incremental,

            /// <summary>
            /// Performs an exhaustive search that populates all available fields (file size and full path information)
            /// regardless of the search API type being used. Most thorough but has higher performance impact.
            /// </summary>
            Full
        }

        /// <summary>
        /// Specifies the APS API endpoint type to use for content discovery operations.
        /// Each type has different capabilities and performance characteristics.
        /// </summary>
        public enum SearchApiType
        {
            /// <summary>
            /// Uses the standard APS Data Management API search endpoint.
            /// This API supports file type filtering.
            /// </summary>
            Search,

            /// <summary>
            /// Uses the content endpoint, optimized specifically for model content discovery
            /// but may have different field compatibility.
            /// </summary>
            Content
        }

        /// <summary>
        /// Specifies the scanning strategy to use for model discovery operations.
        /// Controls behavior for incremental updates, full scans, or basic content discovery.
        /// </summary>
        public ScanType SearchAlgorithmType        
        {
            get; internal set;
        }

        /// <summary>
        /// Determines which APS search API endpoint to use for scanning operations.
        /// Different API types offer varying capabilities around filtering and field support.
        /// </summary>
        public SearchApiType SearchApiAlgorithmType
        {
            get; internal set;
        }

        /// <summary>
        /// When true, forces the use of Content API scanning regardless of other optimization settings.
        /// Useful for environments where Content API behavior differs from Search API expectations.
        /// </summary>
        public bool ForcedContentSearch
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the scoping information for folder-based searches.
        /// Contains folder identification and path information for targeted searching.
        /// When populated, search operations are scoped to specific folder hierarchies.
        /// </summary>
        /// <value>
        /// SearchFolders object containing folder ID, name, and full path information,
        /// or null/empty for searches scoped to the entire project.
        /// </value>
        public SearchFolders SearchFolders { get; set; }

        /// <summary>
        /// Gets the folder ID from the configured SearchFolders object for folder-based identification.
        /// This property provides direct access to the folder ID for API operations and APIs that require folder ID.
        /// </summary>
        /// <value>
        /// The folder ID string from SearchFolders, or null if no folder scoping or ID is configured.
        /// </value>
        public string FolderId => SearchFolders?.FolderId;

        /// <summary>
        /// Gets the folder name from the configured SearchFolders object for single folder identification.
        /// This property provides direct access to the folder name for API operations.
        /// </summary>
        /// <value>
        /// The folder name string, or null if no folder scoping is configured.
        /// </value>
        public string FolderName => SearchFolders?.FolderName;

        /// <summary>
        /// Gets the full folder path from the configured SearchFolders object.
        /// This property provides direct access to the hierarchical folder path for API operations and filtering.
        /// </summary>
        /// <value>
        /// The full folder path string from SearchFolders, or null if no folder scoping or path is configured.
        /// </value>
        public string FullFolderPath => SearchFolders?.FullFolderPath;

        /// <summary>
        /// Returns a formatted string representation of the search parameters.
        /// Displays scan type, API type, and folder scoping information.
        /// </summary>
        /// <returns>A multi-line formatted string describing the search configuration.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // Several factories leave SearchFolders null, and then the folder line is empty.
            sb.AppendLine(string.Format("ScanType: {0}    APIType: {1}", SearchAlgorithmType, SearchApiAlgorithmType));
            sb.AppendLine(SearchFolders?.ToString());
            // The filter string written to the log starts with '?'.
            if (HasFilters()) sb.AppendLine(BuildFilterString());
         
            return sb.ToString();
        }

        /// <summary>
        /// Gets whether the search should populate Revit version information for each model found.
        /// </summary>
        public bool PopulateRevitVersion { get; private set; }

        /// <summary>
        /// Creates a default search configuration for the specified project.
        /// Sets the search to target the project's root folder with .rvt file filtering.
        /// </summary>
        /// <param name="project">The APS project to create default search parameters for.</param>
        /// <returns>A new SearchParametersNew instance configured for default project search.</returns>
        internal static SearchParametersNew getDefault(SkyScraperApiProject project)
        {
           // This is the only factory that sets folders. It leaves the scan type and API type at
           // their enum defaults, Scan and Search.
           return new SearchParametersNew()
            { SearchFolders = new SearchFolders(project.RootFolder, "(root folder)"),
            SearchFilter = new SearchFilter("rvt")};
        }

        /// <summary>
        /// Creates search parameters for basic Search API (model) operations.
        /// Uses Scan strategy with Search API endpoint.
        /// </summary>
        /// <returns>A new SearchParametersNew instance configured for Search API operations.</returns>
        public static SearchParametersNew getSearch()
        {
            return new SearchParametersNew()
            {
                SearchAlgorithmType = ScanType.Scan,
                SearchApiAlgorithmType = SearchApiType.Search
            };
        }

        /// <summary>
        /// Creates search parameters for Content API (model) operations.
        /// Uses Scan strategy with Content API endpoint.
        /// </summary>
        /// <param name="recurse">Whether to recursively include subfolders in the search scope</param>
        /// <returns>A new SearchParametersNew instance configured for Content API operations.</returns>
        public static SearchParametersNew getContentNotFullFolder(bool recurse)
        {
            return new SearchParametersNew()
            {
                SearchAlgorithmType = ScanType.Scan,
                SearchApiAlgorithmType = SearchApiType.Content,
                IncludeSubfolders = recurse,
                SearchFolders = new SearchFolders().HasFolders? new SearchFolders() : null
            };
        }

        internal static SearchParametersNew getFilterByFileTypeSearchForNewProject(string supportedExtensions)
        {
            // PopulateRevitVersion is true only from this factory. The Full scan type makes
            // PopulatingAllFields true regardless of _populateFullPath.
            return new SearchParametersNew()
            {
                SearchFilter = new SearchFilter(supportedExtensions),
                SearchAlgorithmType = ScanType.Full,
                SearchApiAlgorithmType = SearchApiType.Search,
                _populateFullPath = true,
                PopulateRevitVersion = true
            };
        }

        /// <summary>
        /// Creates search parameters for folder-specific Content API scanning.
        /// Targets a specific folder for model discovery while maintaining content type optimization.
        /// </summary>
        /// <param name="ft">File type filter extension ("rvt") </param>
        /// <param name="folderDetails">Identifier and display name of the target folder</param>
        /// <returns>A new SearchParametersNew instance configured for folder-scoped Content API operations.</returns>
        public static SearchParametersNew getScanContents(string ft, 
            SearchFolderDetails folderDetails = null)
        {
            // Without folderDetails the folder scope is null. InitFolders can supply the
            // folders later.
            return new SearchParametersNew()
            {
                SearchFolders = folderDetails != null ? new SearchFolders(folderDetails.Id, folderDetails.Name) : null,
                SearchFilter = new SearchFilter(ft),
                SearchAlgorithmType = ScanType.Scan,
                SearchApiAlgorithmType = SearchApiType.Content
            };
        }

        /// <summary>
        /// Creates search parameters for full search operations with comprehensive field population.
        /// Uses Full scan strategy with Search API endpoint, full path population and file type filtering.
        /// </summary>
        /// <returns>A new SearchParametersNew instance configured for full search operations.</returns>
        internal static SearchParametersNew getFullSearch(string supportedExtensions)
        {
            return new SearchParametersNew()
            {
                SearchFilter = new SearchFilter(supportedExtensions),
                SearchAlgorithmType = ScanType.Full,
                SearchApiAlgorithmType = SearchApiType.Search,
                PopulateRevitVersion = false,
                _populateFullPath = true
            };
        }

        /// <summary>
        /// Creates search parameters for standard scan operations with configurable API type.
        /// Uses Scan strategy with configurable API type and file type filtering.
        /// </summary>
        /// <param name="fullFieldPopulate">Defines if to populate all available fields</param>
        /// <param name="forceContentScan">When true the Content API is used instead of the Search API</param>
        /// <returns>A new SearchParametersNew instance configured for standard scan operations.</returns>
        internal static SearchParametersNew getScanSearch(string supportedExtensions, 
            bool fullFieldPopulate = false, bool forceContentScan = false)
        {
            // With forceContentScan the Content API is used, and SupportsFileFiltering becomes
            // false. The extensions are then left out of the query string, but HasFileType still
            // checks them.
            return new SearchParametersNew()
            {
                SearchFilter = new SearchFilter(supportedExtensions),
                SearchAlgorithmType = ScanType.Scan,
                SearchApiAlgorithmType = forceContentScan ?
                    SearchParametersNew.SearchApiType.Content : SearchParametersNew.SearchApiType.Search,
                PopulateRevitVersion = false,
                _populateFullPath = fullFieldPopulate
            };
        }

        /// <summary>
        /// Creates search parameters for incremental Search API operations with change detection.
        /// Uses Incremental scan strategy with Search API endpoint, file type and date filtering.
        /// </summary>
        /// <param name="supportedExtensions">File type filter to restrict model types searched</param>
        /// <param name="lastQueryDate">Date of the previous scan used to identify new/changed content</param>
        /// <param name="fullFieldPopulate">Defines if to populate all available fields</param>
        /// <returns>A new SearchParametersNew instance configured for incremental operations.</returns>
        internal static SearchParametersNew getIncrementalSearch(string supportedExtensions, DateTime lastQueryDate, bool fullFieldPopulate = false)
        {
            // Only this factory enables date filtering, because SupportsDateFiltering requires the
            // Incremental scan type.
            return new SearchParametersNew()
            {
                SearchFilter = new SearchFilter(supportedExtensions, lastQueryDate),
                SearchAlgorithmType = ScanType.Incremental,
                SearchApiAlgorithmType = SearchParametersNew.SearchApiType.Search,
                PopulateRevitVersion = false,
                _populateFullPath = fullFieldPopulate
            };
        }

        /// <summary>
        /// Gets or sets the content filtering criteria for file type and date-based restrictions.
        /// Used to refine search results based on specific file attributes and timestamps.
        /// </summary>
        /// <value>
        /// SearchFilter object containing file type and date filtering criteria.
        /// </value>
        public SearchFilter SearchFilter { get; set; } = new SearchFilter();
        /// <summary>
        /// The constructor is private, so instances come only from the factories and the copy
        /// constructor.
        /// </summary>
        private SearchParametersNew()
        { }

        /// <summary>
        /// Initializes a new instance by copying configuration from an existing search parameters object.
        /// Useful for creating modified versions of existing search configurations.
        /// </summary>
        /// <param name="sp">The source search parameters to copy from.</param>
        public SearchParametersNew(SearchParametersNew sp)
        : this()
        {
            // Folders and filter are shared by reference, not copied.
            SearchFolders = sp.SearchFolders;
            SearchFilter = sp.SearchFilter;
            SearchAlgorithmType = sp.SearchAlgorithmType;
            SearchApiAlgorithmType = sp.SearchApiAlgorithmType;
            PopulateRevitVersion = sp.PopulateRevitVersion;
            IncludeSubfolders = sp.IncludeSubfolders;
            ForcedContentSearch = sp.ForcedContentSearch;
            _populateFullPath = sp._populateFullPath;
        }

        /// <summary>
        /// Indicates whether the search operation will populate certain fields: FileSize,FullPath, FolderId, FolderName
        /// </summary>
        public bool PopulatingAllFields
        {
            get
            {
                // The Full scan type always populates all fields. Other scan types populate them
                // only when the factory set _populateFullPath.
                return SearchAlgorithmType.Equals(ScanType.Full) || _populateFullPath;
            }
        }

        /// <summary>
        /// Indicates whether there is folder identification information available for scoped searching.
        /// Returns true when either a folder ID or full folder path is specified for targeted searches.
        /// </summary>
        public bool HasFolders { get { return SearchFolders != null && SearchFolders.HasFolders; } }

        /// <summary>
        /// This is a constant, so parallel scanning is always off for this type.
        /// </summary>
        public bool EnableParallel => false;
        /// <summary>
        /// Indicates whether subfolders are included in searches performed on certain folders.
        /// </summary>
        public bool IncludeSubfolders { get; set; }

        /// <summary>
        /// Determines if to use the default Search API or the custom GetModelFolderSearch function call
        /// </summary>
        public bool FullFolderPathScanning => true; 

        internal string BuildFilterString(bool startOfFilter = true)
        {
            string queryFilter = SearchFilter.buildFilterString(SupportsFileFiltering, SupportsDateFiltering);
            if (String.IsNullOrEmpty(queryFilter))
            {
                return String.Empty;
            }

            // Example: "?filter[fileType]=rvt" when the string starts the query, or
            // "filter[fileType]=rvt" when it is appended after an existing '&'.
            return startOfFilter ? "?" + queryFilter : queryFilter;
        }

        /// <summary>
        /// Internal validation method to ensure search configuration is valid.
        /// </summary>
        /// <returns>True if search configuration is valid, false otherwise</returns>
        internal bool IsValid()
        {
            // A null SearchFolders, the case for most factories until InitFolders runs, means the
            // whole project is searched. The filter syntax is checked only when HasFilters reports
            // that a filter applies.
            if (SearchFolders != null && !SearchFolders.IsValid())
                return false; 

            if (HasFilters() && !SearchFilter.IsValid())
                return false;

            return true;
        }

        public class SearchFolderDetails
        {
            public string Id { get; set; }
            public string Name { get; set; }

            public SearchFolderDetails()
            { }
        }

        public void InitFolders(string id, string name, string fullFolderName = "")
        {
            // When no full path is given, the name is used as the path. DetermineFullFolderPath
            // then finds the name inside it and does not append it twice.
            SearchFolders = new SearchFolders(id, name, string.IsNullOrEmpty(fullFolderName) ? name : fullFolderName);
        }
      
        public bool HasFileType(string ft)
        {
            // This expects a file name and uses only its extension. Example: "model.rvt" gives
            // "rvt", and a name with no extension gives "" and is rejected below.
            string fileType = System.IO.Path.GetExtension(ft).TrimStart('.'); 
                        
            // A missing or empty filter matches every file, even one with no extension.
            if (SearchFilter == null)
                return true; 

            if (String.IsNullOrEmpty(SearchFilter.FileType))
                return true; 

            if (String.IsNullOrEmpty(fileType))
                return false; 

            // The filter's entries are matched by the rule SearchParameters uses.
            return SearchParameters.HasFileType(SearchFilter.FileType, fileType);
        }
    }
}
