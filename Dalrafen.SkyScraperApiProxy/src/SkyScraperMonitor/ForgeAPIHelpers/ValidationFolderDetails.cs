/*
 * Pairs a project with search parameters of either kind, and fills in a root-folder scope when the
 * parameters name no folder. FolderName and FullFolderName are copied at construction, so a later
 * CheckFolderId changes searchParams but not these two properties. PrintFolderDetails reads
 * searchParams directly.
 */
using Dalrafen.SkyScraperApiProxy;
using Dalrafen.SkyScraperMonitor.ModelScanRefactor;
using System.Text;

namespace Dalrafen.SkyScraperMonitor.ForgeAPIHelpers
{
    internal class ValidationFolderDetails
    {
        Log4NetExt _logExt;

        public string FolderName { get; }
        public string FullFolderName { get; }
        public ISearchParameters searchParams { get; }
        public SkyScraperApiProject a360Project { get; private set; }

        /// <summary>
        /// Inverse of the project's HideShareConsumedInBIM360 setting.
        /// </summary>
        public bool ShowSharedConsumed => !a360Project.HideShareConsumedInBIM360();

        public ValidationFolderDetails(SkyScraperApiProject a360Project, SearchParameters searchParams, Log4NetExt logExt = null)
        { 
            this.a360Project = a360Project;
            FolderName = searchParams.FolderName;
            FullFolderName = searchParams.FullFolderPath;

            this.searchParams = searchParams;
            _logExt = logExt;
        }

        public ValidationFolderDetails(SkyScraperApiProject a360Project, SearchParametersNew searchParams, Log4NetExt logExt = null)
        {
            this.a360Project = a360Project;
            FolderName = searchParams.SearchFolders.FolderName;
            FullFolderName =  searchParams.SearchFolders.FullFolderPath;

            this.searchParams = searchParams;
            _logExt = logExt;
        }

        /// <summary>
        /// Calls CheckFolderId and returns true in every case.
        /// </summary>
        public bool Validate(int tokenIdentifier, BIM360Folders foldersFound)
        {
            CheckFolderId();
            return true;
        }

        /// <summary>
        /// A null project leaves the parameters untouched. For SearchParametersNew, the empty full
        /// name passed to InitFolders falls back to the name, so FullFolderPath becomes "(root
        /// folder)".
        /// </summary>
        internal void CheckFolderId()
        {
            if (a360Project == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(searchParams.FolderId))
            {
                searchParams.InitFolders(a360Project.RootFolder, "(root folder)", "");
            }
        }

        /// <summary>
        /// Logs nothing when no Log4NetExt was supplied.
        /// </summary>
        internal void PrintFolderDetails(string msgTitle)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{msgTitle ?? ""}");

            if (searchParams == null)
            {
                sb.AppendLine("SearchFolders is null");
                _logExt?.Debug($"{sb}");
                return;
            }

            sb.AppendLine($"Folder ID: {searchParams.FolderId}");
            sb.AppendLine($"Folder Name: {searchParams.FolderName}");

            _logExt?.Debug($"{sb}");
        }
    }
}
