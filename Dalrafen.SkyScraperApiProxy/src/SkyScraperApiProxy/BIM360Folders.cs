/*
 * Resolves, searches and creates folders in a remote project's folder tree over a REST data API.
 * It turns a folder id into a backslash-joined path by walking up through parent requests, and
 * turns a path back into a folder id by walking down through child-name lookups. Every request
 * goes through the shared HTTPClientRequest helper with a token taken from the supplied delegate,
 * and Json.NET parses the responses into ForgeFolder or ForgeTopFolder objects. The project object
 * keeps the top-folder lists per token id, so EnsureTopFoldersLoaded or GetTopFolders must fill
 * them before top-folder matching or fallbacks can work. A per-instance OptimizedFolderIdCache
 * stores folders by id, by name under a parent, and finished paths, so repeat lookups can skip
 * requests.
 */
using Dalrafen.SkyScraperMonitor.Cache;
using Dalrafen.SkyScraperMonitor.Models;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// One instance works for one token id. Its folder cache belongs to the instance, so two
    /// instances for the same project do not share cached folders.
    /// </summary>
    public class BIM360Folders
    {
        /// <summary>
        /// Invoked on every request rather than once at construction, so each call sends whatever
        /// token the delegate returns at that moment.
        /// </summary>
        private readonly Func<string> _getAccessToken;
        private readonly HTTPClientRequest _reqRespHelper;
        private readonly ILog _log;
        /// <summary>
        /// Passed to JSONUtils.LookupJSONFolderNameValue when folders are built, choosing between
        /// the name and display-name attributes. GetSubfolders logs a warning when the two
        /// attributes differ.
        /// </summary>
        private readonly bool _useNameForFolderName;
        public int TokenId { get { return _tokenId; } }
        /// <summary>
        /// Key into project.TopFolders and project.HasTopFolders. Every top-folder read and write
        /// in this class uses it. The constructor overwrites the -99 initializer.
        /// </summary>
        private readonly int _tokenId = -99;
        /// <summary>
        /// Holds three kinds of entry: finished paths by composite key, folders by id, and folders
        /// by name under a parent id. It lives as long as this instance and is never cleared here.
        /// </summary>
        private OptimizedFolderIdCache _folderCache = new OptimizedFolderIdCache();

        public BIM360Folders(Func<string> getAccessToken, int tokenId, HTTPClientRequest reqRespHelper, ILog log, bool useNameForFolderName)
        {
            _getAccessToken = getAccessToken;
            _reqRespHelper = reqRespHelper;
            _log = log;
            _useNameForFolderName = useNameForFolderName;
            _tokenId = tokenId;
            // Logs the chosen naming mode once, at construction.
            log?.Debug($"Use Name For ACC Folder Name Instead of Display Name = {_useNameForFolderName}");
        }

        /// <summary>
        /// Retrieve the full BIM360 folder path for a given folder using optimized cache
        /// </summary>
        public string GetFullFolderPathOptimized(SkyScraperApiProject project, string currentFolderId, bool addTopFolderPath, bool replaceHiddenDeletedWithKeywords = true)
        {
            // Create a unique cache key that includes the processing flags
            var cacheKey = $"{currentFolderId}_{addTopFolderPath}_{replaceHiddenDeletedWithKeywords}";

            // Check cache first
            if (_folderCache.TryGetPath(cacheKey, out string cachedPath))
                return cachedPath;

            // Get the full folder path using existing logic
            string fullPath = GetFullFolderPath(project, currentFolderId, addTopFolderPath, replaceHiddenDeletedWithKeywords);

            // Cache the result
            _folderCache.CachePath(cacheKey, fullPath);

            // The key joins the folder id with both flags, so id 'f1' with flags true and true
            // becomes 'f1_True_True'. The same folder asked for with different flags is therefore
            // resolved and cached separately. An empty string from a failed lookup is also handed
            // to CachePath.
            return fullPath;
        }

        /// <summary>
        /// Retrieve the full BIM360 folder path for a given folder
        /// </summary>
        public string GetFullFolderPath(SkyScraperApiProject project, string currentFolderId, bool addTopFolderPath, bool replaceHiddenDeletedWithKeywords = true)
        {
            // Fetches the starting folder with saveToCache false, so this lookup does not add to
            // the id cache. The naming mode comes from the instance setting.
            var folder = GetFolder(project.Id, currentFolderId, _useNameForFolderName, false);
            // A failed request or a response with no data object gives an empty path, not an
            // exception.
            if (folder == null)
            {
                _log.Warn($"Unable to get folder information for {currentFolderId}!");
                return string.Empty;
            }

            // Top folders are loaded only when addTopFolderPath is true. TryHandleTopFolder needs
            // them to know where to stop and which parent path to prepend.
            EnsureTopFoldersLoaded(project, addTopFolderPath);
            _log.Debug($"Investigating ACC full folder path for Id: {currentFolderId}");

            // Parts are inserted at the front because the walk runs from the leaf up toward the
            // root. The final list is ordered root-most first.
            var pathParts = new List<string>();
            int nLoopProtect = 0;

            // Caps the walk at 30 parent hops, so a chain of parents that never reaches a root
            // still ends.
            while (folder != null && nLoopProtect < 30)
            {
                try
                {
                    _log.Info($"Get Folder folder for {folder.Name}");

                    // A root folder is not added to the path; the walk ends just below it.
                    if (IsRootFolder(project, folder))
                        break; // End of path detected

                    // With replacement on, a hidden folder, or one whose name parses as a GUID,
                    // appears as the {{Deleted}} placeholder instead of its name.
                    string folderName = GetProcessedFolderName(folder, replaceHiddenDeletedWithKeywords);
                    pathParts.Insert(0, folderName);  // add before

                    // When the folder is a loaded top folder, its stored parent path is prepended
                    // and the walk stops without requesting that folder's parent.
                    if (TryHandleTopFolder(project, folder.Id, addTopFolderPath, pathParts))
                        break;

                    // GetParentFolder returns null on forbidden access, missing data or failure.
                    // The loop condition then ends the walk and keeps the parts gathered so far.
                    folder = GetParentFolder(project.Id, folder.Id, _useNameForFolderName);
                    nLoopProtect++;
                }
                catch (Exception ex)
                {
                    _log.Warn($"Error getting folder path for '{currentFolderId}' in project {project}", ex);
                    LogRootFolderWarningIfNeeded(project, currentFolderId);
                    // Any exception abandons the walk but keeps the collected parts, so the
                    // returned path can be partial.
                    folder = null;
                }
            }

            // Example: leaf 'Sub' under 'Design' under top folder 'Project Files', whose stored
            // parent path is '\Root'. The parts become ['\Root','Project Files','Design','Sub'],
            // and the joined result is '\Root\Project Files\Design\Sub'.
            return string.Join("\\", pathParts);
        }

        /// <summary>
        /// Loads the top folders if not already populated and optionally throws if load fails.
        /// </summary>
        internal void EnsureTopFoldersLoaded(SkyScraperApiProject project, bool addTopFolderPath = true, bool throwIfFailure = false)
        {
            // Fetches only when the token has no loaded list and addTopFolderPath is true. A null
            // result from GetTopFolders is passed to AddTopFolders unchanged.
            if (!project.HasTopFolders(_tokenId) && addTopFolderPath)
            {
                project.AddTopFolders(_tokenId, GetTopFolders(project));
            }

            // With throwIfFailure set, a list still missing after the load attempt raises
            // ApplicationException. The path-to-id callers set this flag and then index
            // TopFolders[_tokenId] directly.
            if (throwIfFailure && !project.HasTopFolders(_tokenId))
            {
                throw new ApplicationException($"No top folders in project {project} ");
            }
        }

        /// <summary>
        /// Determines if this folder is the root under the current project or top folder.
        /// </summary>
        private bool IsRootFolder(SkyScraperApiProject project, ForgeFolder folder)
        {
            // A folder is the root when its id equals the project's stored root id, or when
            // JsonValidator.IsRootFolder accepts its name. The id test is skipped when no root id
            // is stored.
            return (project.RootFolder != null && project.RootFolder == folder.Id) ||
                   JsonValidator.IsRootFolder(folder.Name);
        }

        /// <summary>
        /// Processes folder name when replacing logic is enabled.
        /// </summary>
        private string GetProcessedFolderName(ForgeFolder folder, bool replaceHiddenDeletedWithKeywords)
        {
            // With replacement off, the raw name is kept even for hidden folders.
            if (!replaceHiddenDeletedWithKeywords) return folder.Name;

            if (folder.Hidden) return "{{Deleted}}";

            // A name that parses as a GUID is shown with the same placeholder as a hidden folder.
            if (Guid.TryParse(folder.Name, out _)) return "{{Deleted}}";

            return folder.Name;
        }

        /// <summary>
        /// Handles insertion of top-level folder path if this folder is one.
        /// </summary>
        /// <returns>True if processing should stop after this folder.</returns>
        private bool TryHandleTopFolder(
            SkyScraperApiProject project,
            string folderId,
            bool addTopFolderPath,
            List<string> pathParts)
        {
            // Returns false, so the caller keeps walking upward, when top-path handling is off or
            // no top folders are loaded for this token.
            if (!addTopFolderPath || !project.HasTopFolders(_tokenId))
                return false;

            // Compares the current folder id exactly against the ids of the loaded top folders.
            var matchingTopFolder = project.TopFolders[_tokenId]
                                           .FirstOrDefault(x => x.Id == folderId);

            if (matchingTopFolder == null)
                return false;

            // The caller has already inserted the folder's own name, so only a non-empty parent
            // path is added in front of it. A top folder whose JSON marks it as root, or which has
            // no parents, has an empty path and adds nothing, but the walk still stops.
            if (!string.IsNullOrEmpty(matchingTopFolder.FullfolderPath))
                pathParts.Insert(0, matchingTopFolder.FullfolderPath);

            return true;
        }

        /// <summary>
        /// Logs a warning when both root and top folders are missing.
        /// </summary>
        private void LogRootFolderWarningIfNeeded(SkyScraperApiProject project, string currentFolderId)
        {
            // Warns only when the project has neither a root id nor top folders for this token. In
            // that case only the name test in IsRootFolder could have ended the walk.
            if (!project.HasRootFolder && !project.HasTopFolders(_tokenId))
            {
                _log.Warn($"Root folder and top folders were null when testing for full folder path for folder '{currentFolderId}' in project {project}");
            }
        }


        /// <summary>
        /// Determine if a given project folder path exists. This function is recurcive to pop back a level if the folder path does not exist.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="folder"></param>
        /// <param name="createIfNotExists"></param>
        /// <returns>All folders exist, this is the new subfolder within the path, blank string if folder does not exist</returns>
        /// <exception cref="ApplicationException"></exception>
        public string FolderExists(SkyScraperApiProject project, string folder, bool createIfNotExists)
        {
            // Splits on both slash kinds and drops empty segments, so 'A//B\C/' becomes
            // ['A','B','C']. A string made only of separators leaves paths null.
            string[] paths = !string.IsNullOrEmpty(folder.Trim('/', '\\')) ? folder.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries) : null;

            try
            {
                // An empty folder string maps straight to the project's root folder id.
                if (string.IsNullOrEmpty(folder))
                    return project.RootFolder;

                // Starts the recursive descent at level 0 from the root id with the label
                // '(projectroot)'. For IsTeams projects that label is the name tested against top
                // folders, and it contains 'root' for the single-entry fallback.
                return GetFolderPathExists(project, project.RootFolder, "(projectroot)", paths, 0, createIfNotExists);
            }
            catch (Exception ex)
            {
                // Every failure, including a failed folder creation, is rethrown as
                // ForgeApiException carrying the requested path.
                throw new ForgeApiException("Uncaught error while testing if folder '" + folder + "' exists", ex);
            }
        }
        /// <summary>
        /// Recursive descent through the path. Level 0 resolves the top folder. Each later level
        /// looks up paths[level] under folderId and recurses with the child's id, creating the
        /// child first when allowed. The result is the last segment's id, an empty string when a
        /// segment is missing and creation is off, or an exception when creation yields no id.
        /// </summary>
        internal string GetFolderPathExists(SkyScraperApiProject project, string folderId, string folderName, string[] paths, int level, bool createIfNotExists)
        {
            if (project == null)
            {
                // A null project ends the search with an empty string before any request is made.
                _log.Info("GetFolderPathExists: Null project passed into the method!");
                return "";
            }

            string subPathToCheck = folderName;
            ForgeFolder subfolder;

            // At level 0 a non-Teams project treats the first segment as the top-folder name. A
            // Teams project uses the label passed in instead.
            if (level == 0)  // start at the project root
            {
                if (!project.IsTeams)
                {
                    subPathToCheck = paths[0].Trim('/');
                }

                // GetTopFolder loads the top folders, throwing when none exist, and applies its
                // own fallbacks before returning null.
                var topFolder = GetTopFolder(project, folderName, paths);
                // Reached only when GetTopFolder found nothing. When a fallback top folder is
                // picked here, descent continues from it at level 0, so paths[0] is then looked up
                // as a child of that fallback folder.
                if (topFolder == null)
                {
                    topFolder = project.TopFolders[_tokenId].FirstOrDefault(x => x.Name.ToLower() == "project files");
                    if (topFolder == null)
                    {
                        if (project.TopFolders.Count == 1 && folderName.ToLower().Contains("root"))
                        {
                            topFolder = project.TopFolders[_tokenId].First();
                        }
                        else
                        {
                            _log.Error($"  => Unable to find top level folder '{subPathToCheck}' or 'Project Files' folder in list of top folders {string.Join(",", project.TopFolders[_tokenId])}");
                            return "";
                        }
                    }
                    _log.Debug($"Unable to find top folder {subPathToCheck}.  Will default to '{topFolder.Name}'");
                    folderId = topFolder.Id;
                    // Caches the chosen fallback top folder under its id.
                    _folderCache.CacheFolderById(folderId, topFolder);
                }
                else
                {
                    // When the first segment matched a top folder and more segments follow,
                    // recursion moves to level 1 with that folder as parent. A single segment, or
                    // null paths, returns the top folder's id directly.
                    if (paths != null && paths.Length != 1)
                        return GetFolderPathExists(project, topFolder.Id, topFolder.Name, paths, level + 1, createIfNotExists);

                    return topFolder?.Id;
                }
            }
            else
            {
                // Levels above 0 only log here; the lookup itself follows the range check below.
                _log.Debug($"  => Finding BIM360 folder Path for Folder {subPathToCheck} at hierarchy level {level}");
            }

            // Past the last segment, the current id is the answer. Example: for ['Project
            // Files','A'], level 0 matches the top folder and level 1 finds A. Level 2 then
            // exceeds the last index 1 and returns A's id.
            if (level > (paths.Length - 1))
                return folderId;

            // Trims forward slashes from the segment, although splitting has already removed
            // separators.
            subPathToCheck = paths[level].Trim('/');

            // The name lookup checks the name-and-parent cache before requesting the parent's
            // folder children.
            subfolder = GetFolderInParent(project.Id, folderId, subPathToCheck);
            if (subfolder != null)
            {
                return GetFolderPathExists(project, subfolder.Id, subfolder.Name, paths, level + 1, createIfNotExists);
            }
            else
            {
                // Without creation, a missing segment ends the whole search with an empty string.
                if (!createIfNotExists)
                    return "";

                string createdFolderId = "";
                // Passes a count of 3, a one-second interval and ForgeForbiddenApiException to
                // RetryHelper. The lambda stores the new id, or the id reported in a conflict, in
                // createdFolderId.
                RetryHelper.RetryOnException(3, TimeSpan.FromSeconds(1), () => { createdFolderId = createFolder(project, folderId, subPathToCheck); }, new List<Type> { typeof(ForgeForbiddenApiException) });

                //Might have to wait a little bit here, and test slowly again or ACC will not return it in the original query if we try to grab a sub folder to this one right away in the API
                if (level <= (paths.Length - 1) && !string.IsNullOrEmpty(createdFolderId))
                {
                    _log.Debug("  => Waiting a little bit after folder creation before recursing to the next level.  This is to ensure the folder is created and available for the next level.");
                    // Here the level is always within range, because the earlier range check
                    // already returned otherwise. So every successful creation pauses 300
                    // milliseconds before the next level.
                    Thread.Sleep(300);
                }

                if (!string.IsNullOrEmpty(createdFolderId))
                {
                    // Recursion to level + 1 with the new id reaches the range check, which
                    // returns that id when this was the last segment.
                    if (level > (paths.Length - 1))
                        return createdFolderId;
                    else
                        return GetFolderPathExists(project, createdFolderId, subPathToCheck, paths, level + 1, createIfNotExists);
                }
                else
                    throw new ApplicationException("Unable to create new folder path :" + folderName);
            }
        }

        /// <summary>
        /// Chooses the top folder for the first segment, or for folderName on IsTeams projects. It
        /// falls back to the first top folder for IsTeams projects, then to 'Project Files', then
        /// to the only entry when the TopFolders dictionary holds one entry and folderName contains
        /// 'root'. Returns null when all of these fail.
        /// </summary>
        private ForgeTopFolder GetTopFolder(SkyScraperApiProject project, string folderName, string[] paths)
        {
            string pathToCheck = folderName;
            ForgeTopFolder topFolder = null;

            if (!project.IsTeams)
            {
                pathToCheck = paths[0].Trim('/');
            }
            // Loads the top folders and throws ApplicationException when this token still has
            // none, so the indexing below always finds a list.
            EnsureTopFoldersLoaded(project, true, true);

            // Compares names case-insensitively by lowering both sides.
            topFolder = project.TopFolders[_tokenId].FirstOrDefault(x => x.Name.ToLower() == pathToCheck.ToLower());

            //Just because we cannot find by the path doesn't mean the folder doesn't exist.  Fallback and see if we can just get a matching top folder name i.e. Project Files, etc
            if (topFolder == null && project.IsTeams)
            {
                // On IsTeams projects, any first top folder is taken. The later fallbacks
                // therefore run only for other projects or for an empty list.
                topFolder = project.TopFolders[_tokenId].FirstOrDefault();
            }

            if (topFolder == null)
            {
                topFolder = project.TopFolders[_tokenId].FirstOrDefault(x => x.Name.ToLower() == "project files");
                if (topFolder == null)
                {
                    if (project.TopFolders.Count == 1 && folderName.ToLower().Contains("root"))
                    {
                        topFolder = project.TopFolders[_tokenId].First();
                    }
                    else
                    {
                        _log.Error($"  => Unable to find top level folder '{pathToCheck}' or 'Project Files' folder in list of top folders {string.Join(",", project.TopFolders[_tokenId].Select(x => x.Name))}");
                        return null;
                    }
                }
                _log.Debug($"Unable to find top folder {pathToCheck}.  Will default to '{topFolder.Name}'");
            }
            return topFolder;
        }

        /// <summary>
        /// Maps a path array to a pair of folder id and backslash path. It first matches against
        /// each top folder's full path with name, then falls back to matching top-folder names.
        /// Returns null when any segment is not found.
        /// </summary>
        public Tuple<string, string> FindFolderIdAndFullPathFromPath(SkyScraperApiProject project, string[] folderPath)
        {
            // Ensure top folders are loaded
            EnsureTopFoldersLoaded(project, true, true);

            // Segments are joined with backslashes. Forward slashes inside segments are converted
            // to backslashes before each comparison below.
            string inputPath = string.Join("\\", folderPath);
            _log.Debug($"Processing folder path: {inputPath}");

            // (1) Find the top-level folder using full path matching
            foreach (var topFolder in project.TopFolders[_tokenId])
            {
                // Top folders without a full path with name cannot be matched here and are
                // skipped.
                if (string.IsNullOrEmpty(topFolder.FullFolderPathWithName))
                    continue;

                // Trims outer backslashes, so a stored '\Root\Project Files' compares as
                // 'Root\Project Files'.
                string topFolderPath = topFolder.FullFolderPathWithName.Trim('\\');

                // The exact comparison is case-sensitive, while the prefix test below ignores
                // case.
                if (inputPath.Replace('/', '\\') == topFolderPath)
                {
                    // Full path matches top folder
                    _log.Debug($"Input path matches top folder full path exactly: {topFolderPath}");
                    // Returns the normalised input path, not names read back from the server.
                    return new Tuple<string, string>(topFolder.Id, inputPath.Replace('/', '\\'));
                }
                else if (inputPath.Replace('/', '\\').StartsWith(topFolderPath + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    // Input path starts with this top folder
                    _log.Debug($"Input path starts with top folder full path: {topFolderPath}");
                    // Example: input 'Root\Project Files\A\B' against top path 'Root\Project
                    // Files' leaves 'A\B'. An input ending in a separator right after the top
                    // path, such as 'Root\Project Files\', leaves an empty relative path.
                    string relativePath = inputPath.Replace('/', '\\').Length > topFolderPath.Length
                        ? inputPath.Replace('/', '\\').Substring(topFolderPath.Length + 1)
                        : "";

                    // If relative path is empty, we found the exact match
                    if (string.IsNullOrEmpty(relativePath))
                    {
                        return new Tuple<string, string>(topFolder.Id, inputPath.Replace('/', '\\'));
                    }

                    // Otherwise, traverse from here
                    var relativeParts = relativePath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    // The first top folder whose path prefixes the input wins, even when a later
                    // one would match a longer prefix.
                    return TraverseFromTopFolder(project, topFolder, relativeParts, inputPath.Replace('/', '\\'));
                }
            }

            // (2) Fallback — no full path match
            return FindFolderIdAndFullPathFromPathOriginal(project, folderPath);
        }
        /// <summary>
        /// Resolves each relative segment as a child of the previous id with live content requests.
        /// FindChildFolder does not consult the folder cache.
        /// </summary>
        private Tuple<string, string> TraverseFromTopFolder(SkyScraperApiProject project, ForgeTopFolder topFolder, string[] relativeParts, string fullInputPath)
        {
            string currentParentId = topFolder.Id;

            for (int i = 0; i < relativeParts.Length; i++)
            {
                string part = relativeParts[i];

                // Find this part as a child of the current parent
                string folder = FindChildFolder(project.Id, currentParentId, part);

                if (string.IsNullOrEmpty(folder))
                {
                    // Logs the segments up to and including the missing one, then returns null for
                    // the whole lookup.
                    _log.Warn($"Folder '{part}' not found under path: {string.Join("\\", relativeParts.Take(i + 1))}");
                    return null;
                }

                currentParentId = folder;
            }

            // Found the full path - return the original input path
            return new Tuple<string, string>(currentParentId, fullInputPath);
        }

        /// <summary>
        /// Matches folderPath[0] against top-folder names ignoring case, then resolves each later
        /// segment by child name. The path is built from the top folder's stored parent path, its
        /// name and the requested segment names.
        /// </summary>
        private Tuple<string, string> FindFolderIdAndFullPathFromPathOriginal(SkyScraperApiProject project, string[] folderPath)
        {
            // Ensure top folders are loaded
            EnsureTopFoldersLoaded(project, true, true);

            // Start with top folder matching
            string targetTopFolder = folderPath[0];
            // Throws IndexOutOfRangeException for an empty array, since folderPath[0] is read
            // without a length check.
            var topFolder = project.TopFolders[_tokenId].FirstOrDefault(tf =>
                tf.Name.Equals(targetTopFolder, StringComparison.OrdinalIgnoreCase));

            // An unknown first segment returns null; no 'Project Files' fallback is tried here.
            if (topFolder == null)
            {
                _log.Warn($"Top folder '{targetTopFolder}' not found in project");
                return null;
            }

            // Build up path parts as we go
            var pathParts = new List<string>();

            // If we have a FullfolderPath from the top folder, use it as a starting point
            if (!string.IsNullOrEmpty(topFolder.FullfolderPath))
            {
                // Outer backslashes are trimmed from the stored parent path, so '\Root'
                // contributes 'Root'.
                pathParts.Add(topFolder.FullfolderPath.Trim('\\'));
            }
            pathParts.Add(topFolder.Name);

            // If only one level deep, return folder ID and the full path
            if (folderPath.Length == 1)
            {
                // Example: top folder 'Project Files' with stored path '\Root' and a one-element
                // request gives 'Root\Project Files'.
                string path = string.Join("\\", pathParts.Where(p => !string.IsNullOrEmpty(p)));

                return new Tuple<string, string>(topFolder.Id, path);
            }

            // Traverse through the folder path starting from top folder
            string currentParentId = topFolder.Id;

            // Start from index 1 since index 0 is the top folder we already found
            for (int i = 1; i < folderPath.Length; i++)
            {
                string folderName = folderPath[i];
                // Each level is a separate request under the id found at the previous level.
                string childFolderId = FindChildFolder(project.Id, currentParentId, folderName);

                if (string.IsNullOrEmpty(childFolderId))
                {
                    _log.Warn($"Folder '{folderName}' not found under path: {string.Join("/", folderPath.Take(i + 1))}");
                    return null;
                }

                currentParentId = childFolderId;
                // Appends the requested segment text rather than the server's spelling, because
                // FindChildFolder matches ignoring case.
                pathParts.Add(folderName);
            }

            // Join all parts with the appropriate separator, removing any empty parts
            string folderFullPath = string.Join("\\", pathParts.Where(p => !string.IsNullOrEmpty(p)));

            // Empty parts are filtered before joining, so a top folder without a stored parent
            // path yields 'Project Files\A' rather than a leading separator.
            return new Tuple<string, string>(currentParentId, folderFullPath);
        }


        /// <summary>
        /// Returns the id of the first folder-type child whose name attribute equals the target
        /// ignoring case. Returns null for an empty argument, a failed request, no match or any
        /// exception, and logs exceptions as errors.
        /// </summary>
        private string FindChildFolder(string projectId, string parentFolderId, string targetFolderName)
        {
            try
            {
                IRestResponse response = null;

                if (string.IsNullOrEmpty(projectId))
                {
                    _log.Warn("Project ID is null or empty when trying to find child folder.");
                    return null;
                }

                if (string.IsNullOrEmpty(parentFolderId))
                {
                    _log.Warn("Parent folder ID is null or empty when trying to find child folder.");
                    return null;
                }

                if (string.IsNullOrEmpty(targetFolderName))
                {
                    _log.Warn("Target folder name is null or empty when trying to find child folder.");
                    return null;
                }
                // The contents request is not filtered by type, so each entry's type is checked to
                // skip non-folder items.
                if (_reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/folders/" + parentFolderId + "/contents", _getAccessToken(), null, ref response))
                {
                    JObject jsonResult = JsonConvert.DeserializeObject<JObject>(response.Content);
                    JArray folderData = (JArray)jsonResult["data"];

                    foreach (JObject folder in folderData)
                    {
                        string type = folder["type"]?.ToString();
                        if (type == "folders")
                        {
                            // Only the name attribute is compared here; the display name is
                            // ignored.
                            string displayName = folder["attributes"]?["name"]?.ToString();
                            if (displayName != null && displayName.Equals(targetFolderName, StringComparison.OrdinalIgnoreCase))
                            {
                                return folder["id"]?.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error finding child folder '{targetFolderName}' in parent '{parentFolderId}'", ex);
            }
            return null;
        }
        public List<ForgeTopFolder> GetTopFolders(SkyScraperApiProject project)
        {
            List<ForgeTopFolder> topFolderList = new List<ForgeTopFolder>();

            try
            {
                _log.Debug($"[GET TOP FOLDERS] Get Top Folders for {project.Name} {_tokenId}");

                // A list already loaded for this token is returned without a request.
                if (project.HasTopFolders(_tokenId))
                    return project.TopFolders[_tokenId];

                // A missing hub id or project id returns null rather than an empty list.
                if (string.IsNullOrEmpty(project.HubId))
                    return null;

                if (string.IsNullOrEmpty(project.Id))
                    return null;

                IRestResponse response = null;

                // On a failed request the method logs the status and returns the empty list, not
                // null.
                if (_reqRespHelper.SendGETRequest("/project/v1/hubs/" + project.HubId + "/projects/" + project.Id + "/topFolders", _getAccessToken(), null, ref response))
                {
                    JObject jsonResult = JsonConvert.DeserializeObject<JObject>(response.Content);
                    JArray tf = (JArray)jsonResult["data"];

                    foreach (JObject file in tf)
                    {
                        try
                        {
                            // The name follows the instance naming mode, choosing between the name
                            // and display-name attributes.
                            var name = JSONUtils.LookupJSONFolderNameValue(file, _useNameForFolderName);

                            // Each entry's id, name, extension type and parent path build one top
                            // folder. Hub, region and project type are copied from the project.
                            var topFolder = ForgeTopFolder.createTopFolder(
                                file["id"].ToString(),
                                project.HubId,
                                project.HubName,
                                project.Region,
                                name,
                                file["attributes"]["extension"]["type"].ToString(),
                                project.ProjectType,
                                getFullFolderPathFromJson(file));
                            topFolderList.Add(topFolder);
                        }
                        catch (Exception ex)
                        {
                            // An entry that fails to parse is logged and skipped; the remaining
                            // entries are still added.
                            _log.Error($"Error reading {project.HubTypeFormatted()} top folders in Hub: {project.HubName}{Environment.NewLine}     Details: {file.ToString()}", ex);
                        }
                    }
                }
                else
                    _log.Info("Error finding Top Folders for : " + project?.ToString() + " Code: " + response.StatusCode.ToString() + " Description: " + response.StatusDescription);
            }
            catch (Exception ex)
            {
                _log.Error("Uncaught error while getting topFolders for: " + project?.ToString(), ex);
                // An outer failure returns null and discards any folders already collected.
                return null;
            }
            _log.Debug($"[GET TOP FOLDERS] Found {topFolderList.Count} top folders  {project.Name} {_tokenId}:");

            int i = 0;
            foreach (ForgeTopFolder tf in topFolderList)
            {
                _log.Debug($"  => [GET TOP FOLDERS] {++i } for {tf.Name}: {tf.FullFolderPathWithName}");
            }

            return topFolderList;
        }

        /// <summary>
        /// Shape of one element of the folderParents array. getFullFolderPathFromJson reads only
        /// title.
        /// </summary>
        internal class FolderParents
        {
            public string Urn { get; set; }
            public bool isRoot { get; set; }
            public string title { get; set; }
            public string parentUrn { get; set; }
        }

        /// <summary>
        /// Builds a backslash-prefixed path from the folderParents titles in array order, so titles
        /// 'A' then 'B' give '\A\B'. A top folder marked isRoot, or one with no parents value,
        /// gives an empty string.
        /// </summary>
        private string getFullFolderPathFromJson(JObject topFolderJSON)
        {
            if (topFolderJSON["attributes"]["extension"]["data"]["isRoot"].ToString().ToLower() == "true")
                return "";

            // Checks for the parents value through the lookup helper before deserializing it.
            if (string.IsNullOrEmpty(JSONUtils.LookupJSONValue(topFolderJSON, "attributes.extension.data.folderParents", false)))
                return "";

            string fullPathFolderName = "";
            List<FolderParents> folderParents = JsonConvert.DeserializeObject<List<FolderParents>>(topFolderJSON["attributes"]["extension"]["data"]["folderParents"].ToString());

            foreach (FolderParents parent in folderParents)
            {
                fullPathFolderName = fullPathFolderName + @"\" + parent.title;
            }

            return fullPathFolderName;
        }



        /// <summary>
        /// Requests one folder by id and builds a ForgeFolder from the response's data object,
        /// caching it under the requested id unless saveToCache is false. Returns null for a failed
        /// request, missing data or any exception, including the parse failure thrown inside the
        /// try.
        /// </summary>
        public ForgeFolder GetFolder(string projectId, string folderId, bool useNameForFolderName = false, bool saveToCache=true)
        {
            try
            {
                IRestResponse response = null;
                if (_reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/folders/" + folderId, _getAccessToken(), null, ref response))
                {
                    JObject jsonResult = JsonConvert.DeserializeObject<JObject>(response.Content);

                    if (jsonResult == null)
                        throw new ForgeApiException("Unable to parse response to get folder contents: ", response);

                    JObject data = (JObject)jsonResult["data"];

                    //No more folder objects to process so lets end here..
                    if (data == null)
                        return null;

                    // The name attribute chosen depends on the useNameForFolderName argument, not
                    // the instance field.
                    var name = JSONUtils.LookupJSONFolderNameValue(data, useNameForFolderName);

                    var namingStandardIds = jsonResult["data"]?["attributes"]?["extension"]?["data"]?["namingStandardIds"]?.ToObject<string[]>();

                    // Hidden is true only when the hidden attribute reads 'true' in any letter
                    // case.
                    ForgeFolder folder = ForgeFolder.createBIM360Folder(JSONUtils.LookupJSONValue(data, "id", true), name, JSONUtils.LookupJSONValue(data, "attributes.extension.type", true), namingStandardIds, JSONUtils.LookupJSONValue(data, "attributes.hidden", true).ToUpper() == "TRUE" ? true : false);
                    if (saveToCache)
                        _folderCache.CacheFolderById(folderId, folder);

                    return folder;
                }
                else
                    _log.Info("Error finding folder : " + folderId + " Code: " + response.StatusCode.ToString() + " Description: " + response.StatusDescription);
            }
            catch (Exception ex)
            {
                _log.Error("Uncaught error while getting documents from Folder: " + folderId, ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Collects the folder children of a parent page by page, optionally recursing depth-first.
        /// Each child's RelativePath is relativePath plus '/' plus its name attribute. Returns null
        /// for an empty id or any exception, which also discards folders already gathered.
        /// </summary>
        public IList<ForgeFolder> GetSubfolders(string projectId, string parentFolderId, string relativePath, bool recurse)
        {
            bool next = true;
            string next_url = "";
            List<ForgeFolder> subFolders = new List<ForgeFolder>();
            try
            {
                if (string.IsNullOrEmpty(parentFolderId))
                    return null;

                if (string.IsNullOrEmpty(projectId))
                    return null;

                // The first pass requests contents filtered to folders. Later passes use the link
                // stored from the previous page, and the loop ends when no next link remains or a
                // request fails.
                while (next)
                {
                    IRestResponse response = null;
                    if (_reqRespHelper.SendGETRequest(string.IsNullOrEmpty(next_url) ? "/data/v1/projects/" + projectId + "/folders/" + parentFolderId + "/contents?filter[type]=folders" : next_url, _getAccessToken(), null, ref response))
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject<JObject>(response.Content);

                        if (jsonResult == null)
                            throw new ForgeApiException("Unable to parse response to get folder contents: ", response);

                        // The following request asks for the page that next.href names.
                        next = JSONUtils.getHREFNext(ref next_url, jsonResult, "next.href");

                        JArray folders = (JArray)jsonResult["data"];

                        foreach (JObject folderData in folders)
                        {
                            if (folderData == null)
                                throw new ForgeApiException("Invalid folder content returned: ", response);

                            // A child whose extension type is not a managed type throws, and the
                            // catch returns null for the whole call.
                            if (!SkyScraperApiProject.IsManagedProjectType(JSONUtils.LookupJSONValue(folderData, "attributes.extension.type", true)))
                                throw new ForgeApiException("Folder is not the correct extension type: ", response);

                            var namingStandardIds = folderData["attributes"]?["extension"]?["data"]?["namingStandardIds"]?.ToObject<string[]>();

                            var name = JSONUtils.LookupJSONFolderNameValue(folderData, _useNameForFolderName);

                            if (!string.Equals(JSONUtils.LookupJSONValue(folderData, "attributes.name", true), JSONUtils.LookupJSONValue(folderData, "attributes.displayName", true), StringComparison.InvariantCultureIgnoreCase))
                                _log.Warn($"The folder display name '{JSONUtils.LookupJSONValue(folderData, "attributes.displayName", true)} is not the same as the name '{JSONUtils.LookupJSONValue(folderData, "attributes.name", true)}'.{(_useNameForFolderName ? " Dalrafen will use NAME. Issue might occur when matching folders." : " Dalrafen will use DISPLAYNAME. Issue might occur when matching folders.")}");

                            ForgeFolder folder = ForgeFolder.createBIM360Folder(JSONUtils.LookupJSONValue(folderData, "id", true), name, JSONUtils.LookupJSONValue(folderData, "attributes.extension.type", true), namingStandardIds, JSONUtils.LookupJSONValue(folderData, "attributes.hidden", true).ToUpper() == "TRUE" ? true : false);

                            //Add this folder to the cache
                            _folderCache.CacheNameAndParentToId(folder.Id, parentFolderId, folder);

                            // Path segments always use the name attribute, whatever naming mode
                            // set folder.Name.
                            String path = relativePath + "/" + JSONUtils.LookupJSONValue(folderData, "attributes.name", true);
                            folder.RelativePath = path;

                            if (recurse)
                            {
                                //Go grab subfolders
                                var results = GetSubfolders(projectId, JSONUtils.LookupJSONValue(folderData, "id", true), path, recurse);
                                // Descendants are added before their parent folder, so deeper
                                // folders precede their ancestor in the list.
                                subFolders.AddRange(results);
                            }

                            subFolders.Add(folder);
                        }

                    }
                    else
                        break;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Uncaught error while getting folder children for parent: " + parentFolderId, ex);
                return null;
            }

            return subFolders;
        }

        public ForgeFolder GetFolderInParent(string projectId, string parentFolderId, string folderName, bool logExtra = false)
        {
            try
            {
                if (string.IsNullOrEmpty(parentFolderId))
                    return null;

                if (string.IsNullOrEmpty(folderName))
                    return null;

                if (string.IsNullOrEmpty(folderName))
                    return null;

                // A cache hit by name and parent returns without a request. Entries come from
                // GetSubfolders and earlier calls to this method.
                ForgeFolder folder = _folderCache.GetByNameAndParentId(folderName, parentFolderId);
                if (folder != null)
                    return folder;

                IRestResponse response = null;
                if (_reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/folders/" + parentFolderId + "/contents?filter[type]=folders", _getAccessToken(), null, ref response))
                {
                    JObject jsonResult = JsonConvert.DeserializeObject<JObject>(response.Content);

                    if (jsonResult == null)
                        throw new ForgeApiException("Unable to parse response to get folder contents: ", response);

                    JArray folderContents = (JArray)jsonResult["data"];

                    // A response without a data array throws, and the general catch turns that
                    // into null.
                    if (folderContents == null)
                        throw new ForgeApiException("No folder contents returned: ", response);

                    //Check to see if the right folder is in between the two objects
                    ForgeFolder result = null;

                    // Scans children in order and stops at the first match. Every non-matching
                    // child seen before the match is cached as well.
                    foreach (JObject folderJson in folderContents)
                    {
                        var namingStandardIds = folderJson["attributes"]?["extension"]?["data"]?["namingStandardIds"]?.ToObject<string[]>();
                        // Matches on the display name or the name, ignoring case. The returned
                        // folder carries whichever attribute matched as its name.
                        result = getMatchingFolderByNameOrDisplayName(folderJson, namingStandardIds, folderName);
                        if (result != null)
                        {
                            _folderCache.CacheNameAndParentToId(result.Id, parentFolderId, result);
                            break;
                        }
                        else
                        {
                            //Cache them all since we found them in addition to the target folder if it exists
                            var name = JSONUtils.LookupJSONFolderNameValue(folderJson, _useNameForFolderName);

                            ForgeFolder subfolder = ForgeFolder.createBIM360Folder(JSONUtils.LookupJSONValue(folderJson, "id", true), name, JSONUtils.LookupJSONValue(folderJson, "attributes.extension.type", true), namingStandardIds, JSONUtils.LookupJSONValue(folderJson, "attributes.hidden", true).ToUpper() == "TRUE" ? true : false);

                            //Add this folder to the cache
                            _folderCache.CacheNameAndParentToId(subfolder.Id, parentFolderId, subfolder);
                        }
                    }

                    if (result != null)
                    {
                        // A match with an unmanaged extension type is rejected by throwing, which
                        // the general catch turns into null.
                        if (!SkyScraperApiProject.IsManagedProjectType(result.Type))
                            throw new ForgeApiException("Folder is not the correct extension type: " + result.ProjectType, response);

                        return result;
                    }
                }
            }
            catch (ForgeForbiddenApiException ex)
            {
                //We execuated a URL Request, but could not see folder contents, could be a restricted folder.  Could be a folder created that cannot be accessed like "BIM 360 Glue for Forge - Create app folder with library permissions"
                _log.Debug($"Unable to find child folder {folderName} inside known folder from parent: {parentFolderId}. Using top folders to determine folder location.", ex);
                // Forbidden access returns null, logged only at debug level.
                return null;
            }
            catch (Exception ex)
            {
                _log.Error($"Uncaught error while getting folder: {folderName} from parent: {parentFolderId}", ex);
                return null;
            }
            return null;
        }

        //From the results we found of a folder contents from a parent folder, look inside this returned list of folders to find a target folder name that matches
        //This is necessary because ACC has the ability to display the Name or DisplayName
        //Go through the JSON and see if we kind find a targetFolderName pass, return result
        private ForgeFolder getMatchingFolderByNameOrDisplayName(JObject folderJSON, string[] namingStandardIds, string folderName)
        {
            // Stays null when neither attribute matches, which makes the method return null.
            string matchingFolderName = null; //our return path if we find it.

            if (!string.Equals(JSONUtils.LookupJSONValue(folderJSON, "attributes.name", true), JSONUtils.LookupJSONValue(folderJSON, "attributes.displayName", true), StringComparison.InvariantCultureIgnoreCase))
                _log.Debug($"The folder display name '{JSONUtils.LookupJSONValue(folderJSON, "attributes.displayName", true)} is not the same as the name '{JSONUtils.LookupJSONValue(folderJSON, "attributes.name", true)}'. Dalrafen will check against both names.");

            // The display name is tested first, so when both attributes match, the display-name
            // text becomes the folder name.
            if (JSONUtils.LookupJSONValue(folderJSON, "attributes.displayName", true).ToLower() == folderName.ToLower())
            {
                _log.Debug("Folder name was found as the DISPLAY NAME");
                matchingFolderName = JSONUtils.LookupJSONValue(folderJSON, "attributes.displayName", true);
            }
            else if (JSONUtils.LookupJSONValue(folderJSON, "attributes.name", true).ToLower() == folderName.ToLower())
            {
                _log.Debug("Folder name was found as the NAME");
                matchingFolderName = JSONUtils.LookupJSONValue(folderJSON, "attributes.name", true);
            }

            if (!string.IsNullOrEmpty(matchingFolderName))
            {
                return ForgeFolder.createBIM360Folder(JSONUtils.LookupJSONValue(folderJSON, "id", true), matchingFolderName, JSONUtils.LookupJSONValue(folderJSON, "attributes.extension.type", true), namingStandardIds, JSONUtils.LookupJSONValue(folderJSON, "attributes.hidden", true).ToUpper() == "TRUE" ? true : false);
            }

            return null;
        }

        /// <summary>
        /// Requests a folder's parent and caches it by id. Returns null for an empty argument,
        /// failed request, missing data, forbidden access or other error, and GetFullFolderPath
        /// reads that null as the end of its walk.
        /// </summary>
        public ForgeFolder GetParentFolder(string projectId, string folderId, bool useNameForFolderName)
        {
            try
            {
                _log.Info("Getting BIM360 folder parents for '" + folderId + "'.");

                if (string.IsNullOrEmpty(projectId))
                {
                    _log.Warn("Project ID is null or empty when trying to get parent folder.");
                    return null;
                }

                if (string.IsNullOrEmpty(folderId))
                {
                    _log.Warn("Folder ID is null or empty when trying to get parent folder.");
                    return null;
                }

                IRestResponse response = null;

                if (_reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/folders/" + folderId + "/parent", _getAccessToken(), null, ref response))
                {
                    JObject jsonResult = JsonConvert.DeserializeObject<JObject>(response.Content);

                    if (jsonResult == null)
                        throw new ForgeApiException("Unable to parse response to get folder contents: ", response);

                    JObject data = (JObject)jsonResult["data"];

                    //No more folder objects to process so lets end here..
                    if (data == null)
                        return null;

                    // The name attribute follows the argument passed in; GetFullFolderPath passes
                    // the instance setting.
                    var name = JSONUtils.LookupJSONFolderNameValue(data, useNameForFolderName);

                    var namingStandardIds = jsonResult["data"]?["attributes"]?["extension"]?["data"]?["namingStandardIds"]?.ToObject<string[]>();

                    // Hidden is always false for parents, so GetProcessedFolderName can mark a
                    // parent as deleted only through its GUID-name test.
                    ForgeFolder folder = ForgeFolder.createBIM360Folder(JSONUtils.LookupJSONValue(data, "id", true), name, JSONUtils.LookupJSONValue(data, "attributes.extension.type", true), namingStandardIds, false);
                    _folderCache.CacheFolderById(folder.Id, folder);

                    return folder;
                }
                else
                    _log.Info($"Error finding parent for folder! Code: {response.StatusCode.ToString()} Description: {response.StatusDescription}");
            }
            catch (ForgeForbiddenApiException)
            {
                //We cannot see into folders, so we just have to end here.  Happens with accounts folder, permission restrictions, a glue app or other custom folder by other applications
                return null;
            }
            catch (Exception ex)
            {
                _log.Error("Uncaught error while getting folder parent", ex);
                return null;
            }
            return null;
        }

        #region Folder Modification
        /// <summary>
        /// Creates a folder under parentId and returns its id. An existing folder's id comes back
        /// from the cache or from a conflict response. Other failures give an empty string, except
        /// server errors and ApplicationException, which propagate.
        /// </summary>
        private string createFolder(SkyScraperApiProject project, string parentId, string folderName)
        {
            try
            {
                _log.Debug("Creating Folder " + folderName + " for: " + project?.ToString());

                // When the cache already holds a folder with this name under the parent, its id is
                // returned without a request.
                ForgeFolder folder = _folderCache.GetByNameAndParentId(folderName, parentId);
                if (folder != null)
                    return folder.Id;

                IRestResponse response = null;
                var folderJSON = CreateJSONHelper.CreateNewFolderJSON(parentId, folderName);

                // Posts the new-folder JSON with the JSON:API media type.
                if (_reqRespHelper.SendPostRequest("/data/v1/projects/" + project.Id + "/folders", _getAccessToken(), folderJSON, "application/vnd.api+json", ref response))
                {
                    JObject jsonResult = JsonConvert.DeserializeObject<JObject>(response.Content);
                    if (jsonResult == null)
                        throw new ForgeApiException("Unable to parse response to get folder contents: ", response);

                    try
                    {
                        JObject data = (JObject) jsonResult["data"];
                        return JSONUtils.LookupJSONValue(data, "id", true);  //id of new folder, or Guid and conflict occurs
                    }
                    catch (Exception ex)
                    {
                        // A success response without a readable id is logged, and the method falls
                        // through to the empty-string return.
                        _log.Error(ResponseFormatter.FormatResponseMinimum("Error reading new folder id " + folderName + " in response content ", response), ex);
                    }
                }
                else
                {
                    //If the response was a conflict, the folder already exists just return its Id for us.
                    if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        // Waits 200 milliseconds, then reads the existing folder's id from the
                        // conflict response body.
                        Thread.Sleep(200);
                        return findFolderInConflict(response.Content, folderName);
                    }
                    else if (response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        // A server error is thrown instead of being returned as an empty string.
                        throw new ForgeApiException($"Unable to create folder: {folderName} in: {project}", response);
                    }
                    else
                    {
                        // Any other failed status is logged with the request body and returns
                        // empty.
                        _log.Info(ResponseFormatter.FormatResponseMinimum("Error creating folder : " + folderName, response, folderJSON));
                        return "";
                    }
                }
            }
            catch (ApplicationException ex)
            {
                //Rethrow it so we can handle it up the chain
                _log.Error($"Application error creating folder '{folderName}' folder in: '{project}'", ex);
                // ApplicationException and its subtypes leave createFolder and reach the
                // RetryHelper call in GetFolderPathExists.
                throw;
            }
            catch (Exception ex)
            {
                _log.Error($"Uncaught error while getting creating '{folderName}' folder in: '{project}'", ex);
                // Any other exception returns empty, which GetFolderPathExists turns into an
                // ApplicationException.
                return "";
            }
            return "";
        }

        private string findFolderInConflict(string content, string folderName)
        {
            _log.Info($"Folder status was conflict: {content}. See if we can get the existing folder");
            try
            {
                // Deserializes the body as an ErrorsJson; a body that fails to parse is caught and
                // gives an empty string.
                ErrorsJson respModel = JsonConvert.DeserializeObject<ErrorsJson>(content);
                if (respModel.errors != null)
                {
                    _log.Debug("Found existing conflict. Looking in errors json for id");
                    // Only the error whose code is FOLDER_ALREADY_EXIST is examined.
                    var error = respModel.errors.FirstOrDefault(x => x.code == "FOLDER_ALREADY_EXIST");
                    if (error != null)
                    {
                        var urnIndex = error.detail.IndexOf("urn:adsk.wipprod:fs.folder:");
                        if (urnIndex > -1)
                        {
                            // Copies a fixed 52-character span starting at the folder URN prefix
                            // in the detail text. A detail too short for that span throws, and the
                            // catch returns empty.
                            string folderId = error.detail.Substring(urnIndex, 52);
                            _log.Debug($"Found existing folder id: {folderId} for {folderName}");
                            return folderId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error reading conflict response: ", ex);
            }
            // An empty result reaches GetFolderPathExists as a failed creation.
            return "";
        }

        #endregion
        #region Folder Locking

        /// <summary>
        /// Fetches the folder, caching it by id, and reports its hidden flag. A failed lookup
        /// reports false.
        /// </summary>
        internal bool GetFolderIsHidden(string projectId, string folderId)
        {
            var forgeFolder = GetFolder(projectId, folderId, _useNameForFolderName);
            return (forgeFolder != null && forgeFolder.Hidden);
        }

        #endregion

    }
}
