using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.SkyScraperMonitor.ModelScanRefactor;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Parameters of a BIM360Api model scan: the starting folder, whether the search api or the
    /// folder contents are read, and the file types kept (Filter, comma separated, e.g. "rvt,nwd";
    /// "!ext" leaves a type out).
    /// </summary>
    public class SearchParameters : ISearchParameters
    {
        public class SearchFolderDetails
        {
            public string Id { get; set; }
            public string Name { get; set; }
        }

        public string FolderId { get; set; }
        public string FolderName { get; set; }
        public string FullFolderPath { get; set; }
        public string Filter { get; set; }
        public bool UseSearchApi { get; set; }
        public bool ForceContentsSearch { get; set; }
        public bool IncludeSubfolders { get; set; } = true;
        public bool PopulateProjectVersion { get; set; }
        public bool FullFieldPopulate { get; set; }
        public bool FullFolderPathScanning { get; set; } = true;

        private SearchParameters()
        { }

        public SearchParameters(SearchParameters sp)
        {
            FolderId = sp.FolderId;
            FolderName = sp.FolderName;
            FullFolderPath = sp.FullFolderPath;
            Filter = sp.Filter;
            UseSearchApi = sp.UseSearchApi;
            ForceContentsSearch = sp.ForceContentsSearch;
            IncludeSubfolders = sp.IncludeSubfolders;
            PopulateProjectVersion = sp.PopulateProjectVersion;
            FullFieldPopulate = sp.FullFieldPopulate;
            FullFolderPathScanning = sp.FullFolderPathScanning;
        }

        /// <summary>
        /// Search api scan for the given file types, from the given folder or (null) the top folders.
        /// </summary>
        public static SearchParameters getFilterByFileTypeSearch(string fileTypes, SearchFolderDetails folderDetails = null, bool fullFieldPopulate = false)
        {
            var sp = new SearchParameters { Filter = fileTypes, UseSearchApi = true, FullFieldPopulate = fullFieldPopulate };
            if (folderDetails != null)
                sp.InitFolders(folderDetails.Id, folderDetails.Name);
            return sp;
        }

        /// <summary>
        /// Folder contents scan for the given file types, from the given folder down.
        /// </summary>
        public static SearchParameters getFilterByFileTypeContent(string fileTypes, SearchFolderDetails folderDetails)
        {
            var sp = new SearchParameters { Filter = fileTypes, UseSearchApi = false };
            if (folderDetails != null)
                sp.InitFolders(folderDetails.Id, folderDetails.Name);
            return sp;
        }

        /// <summary>
        /// Revit models of a BIM360 project, by search, or by folder contents when forced.
        /// </summary>
        public static SearchParameters getBIM360Search(SearchFolderDetails folderDetails, bool forceContentsSearch)
        {
            var sp = getFilterByFileTypeSearch("rvt", folderDetails);
            sp.UseSearchApi = !forceContentsSearch;
            sp.ForceContentsSearch = forceContentsSearch;
            return sp;
        }

        /// <summary>
        /// Revit models searched from the project's root folder.
        /// </summary>
        public static SearchParameters getDefaultScanTypes(SkyScraperApiProject project)
        {
            return getFilterByFileTypeSearch("rvt", new SearchFolderDetails { Id = project.RootFolder, Name = "(root folder)" });
        }

        public void SetFolder(string id, string name, string fullFolderPath)
        {
            FolderId = id;
            FolderName = name;
            FullFolderPath = fullFolderPath;
        }

        public void InitFolders(string id, string name, string fullFolderName = "")
        {
            SetFolder(id, name, string.IsNullOrEmpty(fullFolderName) ? name : fullFolderName);
        }

        /// <summary>
        /// Whether a file name has one of the kept types; with no filter every file is kept.
        /// </summary>
        public bool HasFileType(string ft)
        {
            return HasFileType(Filter, System.IO.Path.GetExtension(ft ?? "").TrimStart('.'));
        }

        /// <summary>
        /// Filter entries are comma separated and compared whole with the extension, ignoring case.
        /// A '!' entry leaves its type out, and a filter of only '!' entries keeps every other type.
        /// </summary>
        internal static bool HasFileType(string filter, string ext)
        {
            var fileTypes = (filter ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            if (fileTypes.Any(x => x.StartsWith("!") && string.Equals(x.Substring(1), ext, StringComparison.OrdinalIgnoreCase)))
                return false;
            var kept = fileTypes.Where(x => !x.StartsWith("!")).ToList();
            return kept.Count == 0 || kept.Any(x => string.Equals(x, ext, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsValidFilter(out string details)
        {
            details = "";
            if (new SearchFilter(Filter).IsValid())
                return true;
            details = $"Invalid file type filter '{Filter}'";
            return false;
        }

        public void PrintFileTypes(Action<object> log)
        {
            log?.Invoke("File types: " + (string.IsNullOrEmpty(Filter) ? "(all)" : Filter));
        }

        /// <summary>
        /// The query parameters of a search api request.
        /// </summary>
        public Dictionary<string, string> GetFilters()
        {
            var filters = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(Filter))
                filters["filter[fileType]"] = Filter;
            return filters;
        }
    }
}
