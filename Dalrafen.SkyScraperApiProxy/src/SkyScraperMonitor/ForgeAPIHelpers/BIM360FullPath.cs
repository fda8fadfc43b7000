/*
 * Resolves an item's folder path relative to its project, using the items endpoint of the Data
 * Management API and local folder data. GetFullPath first asks getFullParentPathFromItem for the
 * item's pathInProject, and reuses any response already stored in the shared response dictionary.
 * A path that PathExtensions.ContainsGuid flags is returned at once. An empty result sends the
 * item to legacy folder traversal. Any other partial path goes to the modern route, which takes
 * its prefix from a matching top folder, then from the search folder path, and only then from full
 * traversal. Every route returns the path without leading backslashes, or an empty string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Dalrafen.SkyScraperApiProxy;
using PathExtensions = Dalrafen.SkyScraperApiProxy.PathExtensions;

namespace Dalrafen.SkyScraperMonitor.ForgeAPIHelpers
{
    /// <summary>
    /// Each instance is bound to one token identifier, which selects the project's top-folder list,
    /// and to one access-token source and one request helper.
    /// </summary>
    public class BIM360FullPath
    {
        /// <summary>
        /// Called only when a request must be sent; an item whose response is already cached skips
        /// it.
        /// </summary>
        private readonly Func<string> _getAccessToken;
        private readonly HTTPClientRequest _reqRespHelper;
        /// <summary>
        /// Key into a360Project.TopFolders. TryEnhanceWithTopFolder indexes that collection with it
        /// directly, without the ContainsKey check that LogAvailableTopFolders makes.
        /// </summary>
        private readonly int _tokenId;
        private readonly ILog _log;

        // Add concurrent dictionary to track logged top folder matches
        private static readonly ConcurrentDictionary<string, bool> _loggedTopFolderMatches =
            new ConcurrentDictionary<string, bool>();

        public BIM360FullPath(Func<string> getAccessToken, int tokenId, HTTPClientRequest reqRespHelper, ILog log)
        {
            _getAccessToken = getAccessToken;
            _reqRespHelper = reqRespHelper;
            _tokenId = tokenId;
            _log = log;
        }

        /// <summary>
        /// The item URN, not the version Id, is the key for both the items request and the shared
        /// response cache. Passing false for fullFolderPathScanning stops the modern route before
        /// it adds any prefix; the legacy route passes the flag on to folderUtil.
        /// </summary>
        internal string GetFullPath(FullPathDetails fullPathDetails, BIM360ProjectSearchCache cachedSearchDetails, BIM360AllProjectsDeletedItemsCache deletedItemsCache, BIM360Folders folderUtil, bool fullFolderPathScanning = true)
        {
            string projectId = fullPathDetails.a360Project.Id;
            string modelName = fullPathDetails.Name;
            string versionId = fullPathDetails.Id;
            
            _log.Debug($"[GetFullPath] Starting path resolution for item '{modelName}' (ID: {versionId}) in project {projectId}");
            
            string fullFolderPathStandardForgePath = getFullParentPathFromItem(projectId, fullPathDetails.Urn, modelName, fullPathDetails.itemIdToResponse, fullPathDetails.a360Project.IsBIM360Docs());

            // V1: Handle GUID-contaminated results from Forge API
            if (PathExtensions.ContainsGuid(fullFolderPathStandardForgePath))
            {
                // A path flagged by ContainsGuid skips all prefix work; only its leading
                // backslashes are trimmed.
                _log.Debug($"[GetFullPath] PathInProject API returned valid GUID-based path for '{modelName}': {fullFolderPathStandardForgePath}");
                return fullFolderPathStandardForgePath.TrimStart(new[] { '\\' });
            }

            // An empty string here covers a failed request, a caught exception and an empty
            // pathInProject alike, because getFullParentPathFromItem returns String.Empty for each
            // of them.
            if (string.IsNullOrEmpty(fullFolderPathStandardForgePath)) // this path is the older method of obtain search results
            {
                _log.Info($"[GetFullPath] PathInProject API unavailable for '{modelName}' in project {projectId} - using legacy folder traversal");
                return HandleLegacyPathResolution(fullPathDetails, cachedSearchDetails, deletedItemsCache, folderUtil, fullFolderPathScanning);
            }

            _log.Debug($"[GetFullPath] PathInProject API returned partial path for '{modelName}': {fullFolderPathStandardForgePath}");
            return HandleModernPathResolution(fullPathDetails, folderUtil, fullFolderPathStandardForgePath, fullFolderPathScanning);
        }

        /// <summary>
        /// The folder path is computed before the hidden check, so a hidden folder still costs the
        /// traversal calls. For a hidden folder, the item is marked deleted in the search cache
        /// under the key name(id), for example "Tower.rvt(abc)", and the folder is recorded in the
        /// cross-project deleted-items cache. The method then returns an empty path.
        /// </summary>
        private string HandleLegacyPathResolution(FullPathDetails fullPathDetails, BIM360ProjectSearchCache cachedSearchDetails, BIM360AllProjectsDeletedItemsCache deletedItemsCache, BIM360Folders folderUtil, bool fullFolderPathScanning)
        {
            string projectId = fullPathDetails.a360Project.Id;
            string modelName = fullPathDetails.Name;
            string folderId = fullPathDetails.FolderId;
            
            _log.Info($"[FullPathFinder-LegacyPath] Performing recursive folder path resolution for item '{modelName}' in folder {folderId}");
            
            var folderIdToPath = folderUtil.GetFullFolderPath(fullPathDetails.a360Project,
                folderId, fullFolderPathScanning, true); // many API calls here

            if (folderUtil.GetFolderIsHidden(projectId, folderId))
            {
                cachedSearchDetails.AddDeleted(modelName + "(" + fullPathDetails.Id + ")", false);
                deletedItemsCache.AddDeleted(projectId, folderId);
                return "";
            }

            _log.Debug($"[FullPathFinder-LegacyPath] Successfully resolved legacy path for '{modelName}': {folderIdToPath}");
            return string.IsNullOrEmpty(folderIdToPath) ? "" : folderIdToPath.TrimStart(new[] { '\\' });
        }

        /// <summary>
        /// Tries three prefix sources in a fixed order and stops at the first that succeeds. The
        /// first is the single top folder named like the partial path's first segment, the second
        /// is the configured search folder path, and the last is full API traversal of the item's
        /// folder.
        /// </summary>
        private string HandleModernPathResolution(FullPathDetails fullPathDetails, BIM360Folders folderUtil, string partialPath, bool fullFolderPathScanning)
        {
            string projectId = fullPathDetails.a360Project.Id;
            string modelName = fullPathDetails.Name;
                  
            // With scanning off, the partial path is returned as getFullParentPathFromItem
            // produced it, already trimmed and without any prefix.
            if (!fullFolderPathScanning)
            {
                _log.Debug($"[FullPathFinder-ModernPath] Full folder path scanning disabled - returning partial path for '{modelName}': {partialPath}");
                return partialPath;
            }

            // Must run before TryEnhanceWithTopFolder, which reads TopFolders[_tokenId] without
            // checking that the entry exists.
            folderUtil.EnsureTopFoldersLoaded(fullPathDetails.a360Project, true, false);

            // First segment of the partial path, e.g. "Project Files" from "Project
            // Files\Arch\Level 2"; a path without backslashes gives the whole string.
            string fullPathTop = partialPath.Split('\\')[0];
            string fullPath = partialPath;

            if (TryEnhanceWithTopFolder(fullPathDetails, partialPath, fullPathTop, out string enhancedPath))
            {
                fullPath = enhancedPath;
            }
            else if (TryOptimizeWithSearchParams(fullPathDetails, partialPath, fullPathTop, out string optimizedPath))
            {
                fullPath = optimizedPath;
            }
            else  // USE FULL API TRAVERSAL IF THE ABOVE BIM360 CLOUD PROVIDED QUERIES CANNOT PROVIDE FULL RELATIVE PATH in the project
            {
                _log.Info($"[FullPathFinder-ModernPath] Fallback - No matching top folder found for '{fullPathTop}' - use FULL API traversal for '{modelName}'");
                LogAvailableTopFolders(fullPathDetails);              
                // Traversal ignores the partial path and builds the path from the item's FolderId
                // alone.
                fullPath = folderUtil.GetFullFolderPath(fullPathDetails.a360Project, fullPathDetails.FolderId, fullFolderPathScanning, true);
            }
            // TryEnhanceWithTopFolder does not trim its result, so the trim here covers that
            // route. An empty result is logged as a warning and returned as an empty string.
            var finalPath = string.IsNullOrEmpty(fullPath) ? "" : fullPath.TrimStart(new[] { '\\' });
            if (string.IsNullOrEmpty(finalPath))
            {
                _log.Warn($"[FullPathFinder-ModernPath] Failed to resolve full path for item '{modelName}' in project {projectId}");
            }
            else
            {
                _log.Debug($"[FullPathFinder-ModernPath] Successfully resolved enhanced path for '{modelName}': {finalPath}");
            }
            return finalPath;
        }

        /// <summary>
        /// Uses the search folder path carried in FullPathDetails when its last segment equals the
        /// partial path's first segment, ignoring case. Example: FullFolderPath "Project
        /// Files\Arch" and partial "Arch\Level 2" share "Arch", so the result is "Project
        /// Files\Arch\Level 2".
        /// </summary>
        private bool TryOptimizeWithSearchParams(FullPathDetails fullPathDetails, string partialPath, string fullPathTop, out string optimizedPath)
        {
            optimizedPath = null;
            
            if (string.IsNullOrEmpty(fullPathDetails.FullFolderPath))
                return false;
            
            var topFolderName = fullPathDetails.FullFolderPath.Split('\\').LastOrDefault();
            if (string.IsNullOrEmpty(topFolderName) || !topFolderName.Equals(fullPathTop, StringComparison.OrdinalIgnoreCase))
                return false;
            
            var logKey = $"{fullPathDetails.a360Project.Id}-SEARCHPARAMS";
            // The static dictionary is shared by all instances, so this Info line is written once
            // per project for this route. Later matches log nothing.
            if (_loggedTopFolderMatches.TryAdd(logKey, true))
            {
                _log.Info($"[FullPathFinder-SearchParams] Found matching Search Folder with path '{fullPathDetails.FullFolderPath}' for '{fullPathDetails.Name}'  - partial path {partialPath}");
            }
            
            optimizedPath = CombinePathsWithoutDuplication(fullPathDetails.FullFolderPath, partialPath, "search params").TrimStart(new[] { '\\' });
            return true;
        }

        /// <summary>
        /// Succeeds only when exactly one top folder's name equals the first segment, ignoring
        /// case; zero or several matches fall through to the next route. The folder's
        /// FullFolderPathWithName is then combined with the partial path, so "Project Files" plus
        /// "Project Files\Arch" gives "Project Files\Arch".
        /// </summary>
        private bool TryEnhanceWithTopFolder(FullPathDetails fullPathDetails, string partialPath, string fullPathTop, out string enhancedPath)
        {
            enhancedPath = null;
            
            _log.Debug($"[FullPathFinder-TopFolder] Looking for match in top folders ({fullPathTop}): Top folders checked: [{string.Join(", ", fullPathDetails.a360Project.TopFolders[_tokenId].Select(x => x.FullFolderPathWithName))}]");

            // Deferred query: Count and FirstOrDefault each enumerate the top-folder list again.
            var matchingForgeTopFolders = fullPathDetails.a360Project.TopFolders[_tokenId].Where(x => x.Name.Equals(fullPathTop, StringComparison.OrdinalIgnoreCase));
            
            if (matchingForgeTopFolders.Count() != 1)
                return false;
                
            var matchingFolder = matchingForgeTopFolders.FirstOrDefault();
            if (matchingFolder == null)
                return false;
            
            var logKey = $"{fullPathDetails.a360Project.Id}-TOPFOLDER";
            if (_loggedTopFolderMatches.TryAdd(logKey, true))
            {
                _log.Info($"[FullPathFinder-TopFolder] Found matching top folder '{matchingFolder.Name}' with path '{matchingFolder.FullFolderPathWithName}' for '{fullPathDetails.Name}'");
            }
            
            enhancedPath = CombinePathsWithoutDuplication(matchingFolder.FullFolderPathWithName, partialPath, "top folder");
            return true;
        }

        /// <summary>
        /// Unlike TryEnhanceWithTopFolder, this method accepts a null TopFolders or a missing token
        /// entry.
        /// </summary>
        private void LogAvailableTopFolders(FullPathDetails fullPathDetails)
        {
            if (fullPathDetails.a360Project.TopFolders?.ContainsKey(_tokenId) == true)
            {
                var topFolderNames = fullPathDetails.a360Project.TopFolders[_tokenId].Select(x => $"'{x.Name}'").ToList();
                _log.Debug($"[FullPathFinder-TopFolder] Available top folders in project {fullPathDetails.a360Project.Id}: [{string.Join(", ", topFolderNames)}]");
            }
            else
            {
                _log.Debug($"[FullPathFinder-TopFolder] No top folders available for project {fullPathDetails.a360Project.Id}");
            }
        }

        /// <summary>
        /// Returns pathInProject with forward slashes turned into backslashes and leading
        /// backslashes removed, so "/Project Files/Arch" becomes "Project Files\Arch". The
        /// includePathInProject query parameter is sent only when IsBIM360 is true. Failed requests
        /// and exceptions are logged and yield String.Empty.
        /// </summary>
        private string getFullParentPathFromItem(string projectId, string itemId, string itemName, ConcurrentDictionary<string, string> itemIdToResponse, bool IsBIM360)
        {
            try
            {
                if (itemIdToResponse.TryGetValue(itemId, out var response) && !string.IsNullOrEmpty(response))
                {
                    // A cached response is reused without a request. Its path is converted and
                    // trimmed the same way as a fresh response.
                    var cachedPath = JSONUtils.LookupJSONValue(JsonConvert.DeserializeObject<JObject>(response), "data.attributes.pathInProject", false);
                    return string.IsNullOrEmpty(cachedPath) ? String.Empty : cachedPath.Replace("/", "\\").TrimStart(new[] {'\\'});
                } 

                var token = _getAccessToken();
                IRestResponse itemData = null;

                if (_reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/items/" + itemId,
                    token, IsBIM360 ? new Dictionary<string, string> { { "includePathInProject", "true" } } : null
                    , ref itemData))
                {
                    var folderJSONObj = JsonConvert.DeserializeObject<JObject>(itemData.Content);

                    var pathInProject = JSONUtils.LookupJSONValue(folderJSONObj, "data.attributes.pathInProject", false); // does not work for Docs projects

                    // TryAdd keeps any existing entry, so the first stored response for a URN is
                    // the one that stays. Later calls for that URN read it without sending a
                    // request.
                    itemIdToResponse.TryAdd(itemId, itemData.Content);
                    if (String.IsNullOrEmpty(pathInProject))
                    {
                        _log.Debug("PathInProject was returned from BIM360 API as an empty string for " + itemName);
                    }
                    var convertedPath = pathInProject.Replace("/", "\\"); // convert to windows normalized path
                    return convertedPath.TrimStart(new[] {'\\'});                  
                }
                _log.Warn(ResponseFormatter.FormatResponseShort("Getting Item Size and Path for BIM360 item " + itemName + " returned error: ", itemData));
            }
            catch (Exception e)
            {
                _log.Error("Uncaught error while getting BIM360 item for PathInProject: " + itemName, e);
            }

            return String.Empty;
        }

        /// <summary>
        /// Joins parent and child with a backslash, first dropping the child's first segment when
        /// it repeats the parent's last segment, ignoring case. Example: "Project Files\Arch" and
        /// "ARCH\Level 2" give "Project Files\Arch\Level 2". An empty parent returns the child
        /// trimmed, and an empty child returns the parent.
        /// </summary>
        private string CombinePathsWithoutDuplication(string parentFolderPath, string childPath, string context)
        {
            if (string.IsNullOrEmpty(parentFolderPath))
            {
                return childPath?.TrimStart(new[] { '\\' }) ?? string.Empty;
            }

            if (string.IsNullOrEmpty(childPath))
            {
                return parentFolderPath;
            }

            // Check if child path contains multiple segments and might have duplication
            string[] childSegments = childPath.Split('\\');
            if (childSegments.Length > 1)
            {
                string cleanChildPath = childPath;

                // Check if the first segment of child path already exists at the end of parent path
                if (childSegments[0].Equals(parentFolderPath.Split('\\').LastOrDefault(), StringComparison.OrdinalIgnoreCase))
                {
                    cleanChildPath = string.Join("\\", childSegments.Skip(1)); // Remove the duplicate first segment
                    _log.Debug($"Detected duplicate folder '{childSegments[0]}' in {context} path. Removing duplication.");
                }

                var combinedPath = parentFolderPath + "\\" + cleanChildPath;
                _log.Info($"Combined {context} path: '{parentFolderPath}' + '{cleanChildPath}' = '{combinedPath}'");
                return combinedPath;
            }
            // A child with a single segment is dropped whatever its name; e.g. parent "Project
            // Files\Arch" with child "Level 2" returns "Project Files\Arch".
            _log.Debug($"Single segment in child path for {context}, returning parent path: '{parentFolderPath}'");
            return parentFolderPath;
        }
    }
}
