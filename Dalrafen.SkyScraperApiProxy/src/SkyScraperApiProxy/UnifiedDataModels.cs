using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Unified data model for file/folder enumeration requests
    /// </summary>
    public class UnifiedEnumerationRequest
    {
        /// <summary>Project ID for ACC/BIM360 enumeration</summary>
        public string ProjectId { get; set; }

        /// <summary>Hub ID for it is needed by ACC/BIM360 API</summary>
        public string HubId { get; set; }

        /// <summary>Starting folder ID (if null, start from project root)</summary>
        public string StartingFolderId { get; set; }

        /// <summary>Starting path relative to project (alternative to StartingFolderId)</summary>
        public string StartingPath { get; set; }

        /// <summary>Whether to recursively process subfolders</summary>
        public bool Recurse { get; set; } = true;

        /// <summary>Whether to include empty folders in all-folder runs</summary>
        public bool FindEmptyFolders { get; set; } = false;

        /// <summary>Derived capability used by Run All: only metadata-search-backed runs expose all folders.</summary>
        public bool CanUseSearch => !FindEmptyFolders && Recurse;

        /// <summary>Modification filtering and contents rollup behavior</summary>
        public UnifiedModificationFilterStatus ModFilterStatus { get; set; } = new UnifiedModificationFilterStatus();

        /// <summary>
        /// The values are tested with bitwise AND in UnifiedModificationFilterStatus. None is 0,
        /// SearchModifiedDateFilter is 1 and ContentsModifiedDateRollupFilter is 2. Combining both
        /// gives 3, which has no name of its own, so new members must keep to distinct single bits.
        /// </summary>
        public enum LastModifiedUsage
        {
            /// <summary>
            /// This is zero, so it tests false against every flag and disables both date
            /// optimizations.
            /// </summary>
            None,
            SearchModifiedDateFilter,
            ContentsModifiedDateRollupFilter
        }

        /// <summary>Create request starting from project root (aka all folders)</summary>
        public static UnifiedEnumerationRequest FromTopFolders(string projectId, string hubId, bool recurse = true, bool includeEmptyFolders = false, UnifiedModificationFilterStatus modificationFilterStatus = null)
        {
            // The modificationFilterStatus argument is assigned as given, so leaving it at its
            // default replaces the initializer's instance with null. StartingFolderId and
            // StartingPath stay null, which means the walk starts at the project root.
            return new UnifiedEnumerationRequest
            {
                ProjectId = projectId,
                HubId = hubId,
                Recurse = recurse,
                FindEmptyFolders = includeEmptyFolders,
                ModFilterStatus = modificationFilterStatus
            };
        }

        /// <summary>Create request starting from specific path</summary>
        public static UnifiedEnumerationRequest FromPath(string projectId, string hubId,  string path, bool recurse = true, bool includeEmptyFolders = false, UnifiedModificationFilterStatus modificationFilterStatus = null)
        {
            // Only StartingPath is set here, so StartingFolderId stays null.
            return new UnifiedEnumerationRequest
            {
                ProjectId = projectId,
                HubId = hubId,
                StartingPath = path,
                Recurse = recurse,
                FindEmptyFolders = includeEmptyFolders,
                ModFilterStatus = modificationFilterStatus
            };
        }

        /// <summary>Create request starting from specific folder ID</summary>
        public static UnifiedEnumerationRequest FromFolderId(string projectId, string folderId, bool recurse = true, bool includeEmptyFolders = false, UnifiedModificationFilterStatus modificationFilterStatus = null)
        {
            // HubId is not set by this factory and stays null.
            return new UnifiedEnumerationRequest
            {
                ProjectId = projectId,
                StartingFolderId = folderId,
                Recurse = recurse,
                FindEmptyFolders = includeEmptyFolders,
                ModFilterStatus = modificationFilterStatus
            };
        }
    }

    /// <summary>
    /// Unified enumerator options
    /// </summary>
    public class UnifiedEnumeratorOptions
    {
        /// <summary>
        /// Should the enumerator skip reading the Project Files/Plans/ folder for standard ACC/BIM360 accounts.
        /// The intention is to always skip the this folder unless isn't directly described otherwise 
        /// </summary>
        public bool SkipPlansFolder { get; set; } = true;

        /// <summary>
        /// If set will also enumerate any files or folders that are marked Hidden. Defaults to false. When set to
        /// false any file or folder that is marked Hidden will be ignored when processing the results of the enumerated entries.
        /// </summary>
        public bool IncludeHidden { get; set; } = false;
    }

    /// <summary>
    /// Unified enumeration result
    /// </summary>
    public class UnifiedEnumerationResult
    {
        /// <summary>Whether the enumeration was successful for overall results</summary>
        public bool Success { get; set; } = false;

        /// <summary>If there were any errors in the enumeration</summary>
        public bool HasErrors => Errors.Count > 0;

        /// <summary>List of any errors encountered</summary>
        public List<string> Errors { get; set; } = new List<string>();

        /// <summary>List of enumerated files</summary>
        public List<EnumeratedFile> Files { get; set; } = new List<EnumeratedFile>();

        /// <summary>List of enumerated folders</summary>
        public List<EnumeratedFolder> Folders { get; set; } = new List<EnumeratedFolder>();

        /// <summary>Total count of all entries</summary>
        public int TotalCount => Files.Count + Folders.Count;

        /// <summary>Add error to result</summary>
        public void AddError(string error) => Errors.Add(error);

        /// <summary>Convert result to SkyScraperApiModel list (for Files conversion)</summary>
        public List<SkyScraperApiModel> ToSkyScraperModels(string projectId, string region = "US")
        {
            // Only Files are converted. Folders are produced separately by ToForgeFolders, and an
            // empty Files list yields an empty list.
            var result = new List<SkyScraperApiModel>();
            foreach (var file in Files)
            {
                // Size is a long rendered with ToString, so 1048576 becomes "1048576". Region is
                // copied unchanged onto every item and defaults to "US".
                var item = new SkyScraperApiModel(){
                    ProjectId = projectId,
                    Id = file.Id,
                    Name = file.Name,
                    FolderId = file.FolderId,
                    FolderPath = file.FolderPath,
                    Size = file.Size.ToString(),
                    Version = file.Version,
                    LastUpdated = file.ModifiedAt,
                    Created = file.CreatedAt,
                    MimeType = file.MimeType,
                    StorageLocation = file.StorageLocation,
                    Urn = file.Urn,
                    Region = region,
                };
                result.Add(item);
            }
            return result;
        }

        /// <summary>Convert result to ForgeFolder list (ACC/BIM360 model)</summary>
        public List<ForgeFolder> ToForgeFolders()
        {
            var result = new List<ForgeFolder>();
            foreach (var folder in Folders)
            {
                // Every folder gets the same fixed type string, whatever its origin. Hidden,
                // ParentId and the rollup date are not carried over.
                var item = new ForgeFolder(folder.Id, folder.Name, "folders:autodesk.bim360:Folder")
                {
                    RelativePath = folder.RelativePath,
                };
                result.Add(item);
            }
            return result;
        }
    }

    /// <summary>Represents an enumerated file</summary>
    public class EnumeratedFile
    {
        public string Id { get; set; }
        public string CleanId { get; set; }
        public string Name { get; set; }
        public string RelativePath { get; set; }
        /// <summary>
        /// FolderPath, not RelativePath, is the value FullPath and the conversion use. With
        /// FolderPath "A/B" and Name "x.dwg", FullPath is "A/B/x.dwg". With an empty FolderPath, it
        /// is just "x.dwg".
        /// </summary>
        public string FolderId { get; set; }
        public string FolderPath { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// VersionL parses this string and falls back to 1 when the string is null or non-numeric.
        /// "7" gives 7, while "v7" or null gives 1.
        /// </summary>
        public string Version { get; set; }
        public string VersionId { get; set; }
        /// <summary>
        /// ModifiedAt is copied to SkyScraperApiModel.LastUpdated during conversion.
        /// </summary>
        public DateTime ModifiedAt { get; set; }
        public DateTime CreatedAt { get; set; }
        public string MimeType { get; set; }
        public string StorageLocation { get; set; }
        public string Urn { get; set; }

        /// <summary>Get the full path (e.g., "Folder1/Folder2/Filename.dwg")</summary>
        public string FullPath => !string.IsNullOrEmpty(FolderPath) 
            ? $"{FolderPath}/{Name}" 
            : Name;

        /// <summary>Get version as a long integer</summary>
        public long VersionL => long.TryParse(Version, out long v) ? v : 1;
    }

    /// <summary>Represents an enumerated folder</summary>
    public class EnumeratedFolder
    {
        public string Id { get; set; }
        public string CleanId { get; set; }
        public string Name { get; set; }
        public string RelativePath { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Entries with this set are dropped during processing unless
        /// UnifiedEnumeratorOptions.IncludeHidden is true.
        /// </summary>
        public bool Hidden { get; set; }
        /// <summary>
        /// This is the rolled-up date, which a walker using ContentsModifiedDateRollupFilter
        /// compares against LastTimeEnumerated to decide whether to skip a subtree.
        /// </summary>
        public DateTime LastModifiedTimeRollup { get; set; }
    }

    /// <summary>
    /// Unified modification filter status.
    /// 
    /// Two independent optimizations are available when LastModifiedUsageFlags is set:
    /// <list type="duck">
    ///   <item>
    ///     <term><see cref="LastModifiedUsage.SearchModifiedDateFilter"/></term>
    ///     <description>Configured on the ACC/BIM360 file search endpoint to filter out items whose timestamps
    ///     don't match the current state.</description>
    ///   </item>
    ///   <item>
    ///     <term><see cref="LastModifiedUsage.ContentsModifiedDateRollupFilter"/></term>
    ///     <description>Applied while recursing a folder's contents.  When this is set, enumeration can bail
    ///     out of a subtree early if the rolled-up modification date (or the files last modified version) shows it
    ///     has not been modified since the last run.</description>
    ///   </item>
    /// </list>
    /// 
    /// Both can be combined via <see cref="WithAllOptimizations"/>.
    /// </summary>
    public class UnifiedModificationFilterStatus
    {
        /// <summary>Last enumerated time</summary>
        public DateTime LastTimeEnumerated { get; set; } = DateTime.MinValue;

        /// <summary>Last modified time usage flags</summary>
        public UnifiedEnumerationRequest.LastModifiedUsage LastModifiedUsageFlags;

        /// <summary>Whether the search API last modified date filter should be used</summary>
        public bool UseSearchModifiedDateFilter => (LastModifiedUsageFlags & UnifiedEnumerationRequest.LastModifiedUsage.SearchModifiedDateFilter) != 0;

        /// <summary>
        /// Whether the folder's rolled-up last-modified date should be used to short-circuit recursion.
        /// </summary>
        public bool UseContentsModifiedDateRollupFilter => (LastModifiedUsageFlags & UnifiedEnumerationRequest.LastModifiedUsage.ContentsModifiedDateRollupFilter) != 0;

        /// <summary>Build filter requesting only files in the search result that have been modified since
        /// <paramref name="lastEnumerated"/>. The search endpoint is queried with the modification date).
        /// </summary>
        public static UnifiedModificationFilterStatus GetOnlyFilesInSearchThatHaveBeenModifiedSinceDate(DateTime lastEnumerated)
        {
            // Only flag 1 is set, so the rollup filter is off.
            return new UnifiedModificationFilterStatus
            {
                LastTimeEnumerated = lastEnumerated,
                LastModifiedUsageFlags = UnifiedEnumerationRequest.LastModifiedUsage.SearchModifiedDateFilter
            };
        }

        /// <summary>
        /// Build filter that asks the recursive contents walker to stop descending into a folder
        /// when the folder's rolled-up last-modified timestamp shows it has not been modified since
        /// <paramref name="lastEnumerated"/>.  Useful when the search results would be too large to
        /// post-filter on, or when the search index is stale for a subtree.
        /// </summary>
        public static UnifiedModificationFilterStatus StopRecursiveContentsEnumerationWhenRolledUpDataHasNotChanged(DateTime lastEnumerated)
        {
            // Only flag 2 is set, so the search filter is off.
            return new UnifiedModificationFilterStatus
            {
                LastTimeEnumerated = lastEnumerated,
                LastModifiedUsageFlags = UnifiedEnumerationRequest.LastModifiedUsage.ContentsModifiedDateRollupFilter
            };
        }

        /// <summary>
        /// Build filter that enables both the search date filter and the rolled-up contents date filter
        /// </summary>
        public static UnifiedModificationFilterStatus WithAllOptimizations(DateTime lastEnumerated)
        {
            // 1 | 2 = 3, so both UseSearchModifiedDateFilter and
            // UseContentsModifiedDateRollupFilter read true.
            return new UnifiedModificationFilterStatus
            {
                LastTimeEnumerated = lastEnumerated,
                LastModifiedUsageFlags = UnifiedEnumerationRequest.LastModifiedUsage.SearchModifiedDateFilter | UnifiedEnumerationRequest.LastModifiedUsage.ContentsModifiedDateRollupFilter
            };
        }

        /// <summary>Build filter that disables all modification-date based skipping. Equivalent to
        /// constructing a default <see cref="UnifiedModificationFilterStatus"/> when starting from
        /// a default (DateTime.MinValue) baseline.</summary>
        public static UnifiedModificationFilterStatus NoFilter()
        {
            // LastModifiedUsageFlags defaults to None and LastTimeEnumerated to DateTime.MinValue,
            // so neither date filter is active.
            return new UnifiedModificationFilterStatus();
        }
    }

    /// <summary>
    /// Additional details about documents being uploaded to maintain assigned identity. </summary>
    public class UploadingDocumentDetails
    { 
        /// <summary>
        /// Entries are matched after their leading dot is trimmed, so an entry written with or
        /// without the dot behaves the same. Each entry becomes part of a regular expression, so
        /// any regex metacharacter in an entry changes the pattern's meaning.
        /// </summary>
        public static string[] UnsupportedDocUploadExtensions { get; } = new[] {
            ".ade", ".adp", ".app", ".asp", ".bas", ".bat", ".cer", ".chm", ".class", ".cmd", 
            ".com", ".command", ".cpl", ".crt", ".csh", ".exe", ".fxp", ".hex", ".hlp", ".hqx",
            ".hta", ".htm", ".html", ".inf", ".ini", ".ins", ".isp", ".its", ".jar", ".job",
            ".js", ".jse", ".ksh", ".lnk", ".lzh", ".mad", ".maf", ".mag", ".mam", ".maq", 
            ".mar", ".mas", ".mat*", ".mau", ".mav", ".maw", ".mda", ".mde", ".mdt", "mdw", 
            ".mdz", ".msc", ".msi", ".msp", ".mst", ".ocx", ".ops", ".pcd", ".pkg", ".pif", 
            ".prf", ".prg", ".ps1", ".pst", ".reg", ".scf", ".scr", ".sct", ".sea", ".sh", 
            ".shb", ".shs", ".svg", ".tmp", ".url", ".vb", ".vbe", ".vbs", ".vsmacros", ".vss", 
            ".vst", ".vsw", ".webloc", ".ws", ".wsc", ".wsf", ".wsh", ".zlo", ".zoo"
        };

        /// <summary>
        /// This suffix is appended to blocked filenames by the constructor.
        /// </summary>
        public static string UnsupportedExtension { get; } = ".Unsupported";

        public static bool IsUnsupportedUpload(string filename)
        {
            // The list entries have their leading dot trimmed and are joined into one alternation
            // anchored at the end, so "plan.EXE" yields the pattern "\.(ade|adp|...|exe|...)$" and
            // matches regardless of case. The pattern is rebuilt on every call, so each call costs
            // a string join over the whole list.
            var match = "\\.(" + string.Join("|", Array.ConvertAll(UnsupportedDocUploadExtensions, ext => ext.TrimStart('.'))) + ")$";
            // This matches only at the end of the name. "a.exe.pdf" does not match, while
            // "report.bat" does. A null filename throws, because Regex.IsMatch rejects null input.
            return Regex.IsMatch(filename, match, RegexOptions.IgnoreCase);
        }

        ///<summary>Status of the document</summary>
        public enum DocumentStatus { Unknown, Exists, NotExists };

        /// <summary> Status of the document </summary>
        public DocumentStatus Status { get; internal set; }

        /// <summary> Identity when the document exists or string Empty when it does not</summary>
        public string Id { get; internal set; } = string.Empty;

        /// <summary> Document full name include extension of the document </summary>
        public string FileName { get; internal set; }

        /// <summary> ProjectScope of the project the document is in </summary>
        public string ProjectScope { get; internal set; } = string.Empty;

        /// <summary> When the document can be confirmed to be new and first time upload or not </summary>
        public bool IsNewDocument { get => Status == DocumentStatus.NotExists; }

        /// <summary> When the document exists by id is not available and needs to be added with a individual ID check documents exist call </summary>
        public bool NeedsIdLookup { get => !IsNewDocument && string.IsNullOrEmpty(Id); }

        /// <summary>
        /// FileName is first set as passed and then replaced when the name is blocked. ProjectScope
        /// and Status are taken unchanged.
        /// </summary>
        internal UploadingDocumentDetails(string filename, string projectScope, DocumentStatus status)
        {
            FileName = filename;
            // Blocked names keep their original text and get the suffix appended rather than
            // replaced. "setup.exe" becomes "setup.exe.Unsupported", which no longer ends in a
            // blocked extension.
            if (IsUnsupportedUpload(filename))
            {
                FileName = filename + UnsupportedExtension;
            }
            ProjectScope = projectScope;
            Status = status;
        }

        /// <summary>
        /// The chained constructor runs first, so filename suffixing and status are already applied
        /// before Id is assigned.
        /// </summary>
        internal UploadingDocumentDetails(string filename, string projectScope, DocumentStatus status, string id) : this(filename, projectScope, status)
        {
            Id = id;
            // If we know the file doesn't exist clear teh id as there will never be one and this avoids
            // accidentally passing through ids from previous usages of the object
            if (status == DocumentStatus.NotExists)
            {
                // This runs after the chained constructor and after Id was set from the argument,
                // so a NotExists status always leaves Id empty whatever id was passed.
                Id = string.Empty;
            }
        }

        /// <summary>
        /// Get a document with an unknown status. Usual case if the filename portion of the document id is supplied by the client.
        /// The providing object does not have access to any expensive detection of file status and therefore the status of filename and id
        /// are assumed to be valid and accepted from the consumer of the interfaces provided by C# model.
        /// </summary>
        /// <param name="filename">name of the file</param>
        /// <param name="projectScope">project scope it comes from</param>
        /// <returns></returns>
        public static UploadingDocumentDetails GetDocumentWithUnknownStatus(string filename, string projectScope)
        {
            // The status is Unknown, so IsNewDocument is false and, with Id left empty,
            // NeedsIdLookup is true.
            return new UploadingDocumentDetails(filename, projectScope, DocumentStatus.Unknown);
        }

        /// <summary>
        /// Get a document with a known exists status but no id is attached beside a null
        /// </summary>
        /// <param name="filename">name of the file</param>
        /// <param name="projectScope">project scope it comes from</param>
        /// <param name="id">id of the file it might be empty string in the circumstance that it doesn't exist but this situation is handled well</param>
        /// <returns></returns>
        public static UploadingDocumentDetails GetDocumentWithKnownStatus(string filename, string projectScope, string id)
        {
            // Null and empty ids both count as "not present". That input is routed to NotExists,
            // so IsNewDocument is true and NeedsIdLookup is false.
            if (string.IsNullOrEmpty(id))
            {
                // This uses the three-argument constructor, so Id keeps its initializer value of
                // string.Empty.
                return new UploadingDocumentDetails(filename, projectScope, DocumentStatus.NotExists);
            }
            // Only a non-empty id reaches here, so an Exists result from this factory never needs
            // an id lookup.
            return new UploadingDocumentDetails(filename, projectScope, DocumentStatus.Exists, id);
        }
    }

    /// <summary>
    /// Class encapsulates the details around validating documents as typically only used internally to the DLL.
    /// </summary>
    internal class ValidationDetails
    {
        public ItemJSONParser jsonModelParser { get; private set; }
        public SkyScraperApiProject a360Project { get; private set; }
        public ISearchParameters searchParams { get; private set; }

        /// <summary>
        /// All three references are stored as given, with no null checks.
        /// </summary>
        internal ValidationDetails(ItemJSONParser jsonModelParser, SkyScraperApiProject a360Project, ISearchParameters searchParams)
        {
            this.jsonModelParser = jsonModelParser;
            this.a360Project = a360Project;
            this.searchParams = searchParams;
        }
    }
}
