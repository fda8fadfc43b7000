/*
 * Lists the files and folders of one project through a REST data API and collects them into a
 * single UnifiedEnumerationResult. EnumerateItems first picks its starting folders: an explicit
 * folder id, a path resolved through the top folders and child-folder lookups, or every top
 * folder. It can drop folders whose rollup modification time is not newer than the last run. For
 * each starting folder it tries the folder search endpoint, which returns versions without folder
 * structure. File paths then come from batched ListItems commands, and folder entries are built
 * from those paths. When search is not allowed or would need too many pages, it walks the folder
 * contents endpoint recursively instead. Every HTTP call gets a fresh token from the delegate, and
 * failures are mostly turned into error entries in the shared result rather than thrown.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Unified enumerator for Model Derivative Service that supports both search pagination
    /// and Contents API recursion approaches for folder enumeration.
    /// </summary>
    public class UnifiedContentsEnumerator
    {
        /// <summary>
        /// Called once before every HTTP request, so each request carries whatever token the
        /// delegate returns at that moment; the constructor rejects null.
        /// </summary>
        private readonly Func<string> _getAccessToken;
        /// <summary>
        /// Every GET and the ListItems POST go through this helper, which fills the response by
        /// ref; a false return is treated as failure and its status code and description go into
        /// the error text.
        /// </summary>
        private readonly HTTPClientRequest _reqRespHelper;
        /// <summary>
        /// May be null; every log call in this class uses the null-conditional operator, so logging
        /// is optional.
        /// </summary>
        private readonly ILog _log;
        /// <summary>
        /// Only SkipPlansFolder is read in this class, and only when starting from the top folders.
        /// </summary>
        private readonly UnifiedEnumeratorOptions _options;
 
        /// <summary>
        /// Creates a new UnifiedContentsEnumerator instance.
        /// </summary>
        /// <param name="getAccessToken">Function to get a valid access token</param>
        /// <param name="reqRespHelper">HTTP client request helper for making API calls</param>
        /// <param name="log">Logger instance</param>
        /// <param name="options">Options controlling enumerator behavior (optional, defaults provided)</param>
        public UnifiedContentsEnumerator(
            Func<string> getAccessToken,
            HTTPClientRequest reqRespHelper,
            ILog log,
            UnifiedEnumeratorOptions options = null)
        {
            _getAccessToken = getAccessToken ?? throw new ArgumentNullException(nameof(getAccessToken));
            _reqRespHelper = reqRespHelper ?? throw new ArgumentNullException(nameof(reqRespHelper));
            _log = log;
            // A null options argument is replaced by a default instance, so _options is never null
            // afterwards.
            _options = options ?? new UnifiedEnumeratorOptions();
        }

        /// <summary>
        /// Enumerates all files and folders in a project.
        /// Tries search pagination first, falls back to contents recursion if needed.
        /// </summary>
        public UnifiedEnumerationResult EnumerateItems(UnifiedEnumerationRequest request)
        {
            // These checks sit outside the try block, so a missing request or ProjectId throws to
            // the caller instead of becoming an error entry.
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (string.IsNullOrEmpty(request.ProjectId)) throw new ArgumentException("ProjectId is required", nameof(request));

            // One result and one path cache serve every starting folder and every recursion level,
            // so files and folders from all starting folders end up in the same lists.
            var result = new UnifiedEnumerationResult();
            // Maps folder id to relative path; contents recursion writes each folder it lists, and
            // a repeated id keeps the last path written.
            var pathCache = new Dictionary<string, string>();

            try
            {
                // Get starting folders to enumerate
                var startingFolders = GetStartingFolders(request, pathCache);
                // GetStartingFolders returns an empty list when path resolution fails or the
                // top-folder request fails, so those cases end here with one error and before
                // Success is assigned.
                if (startingFolders == null || startingFolders.Count == 0)
                {
                    result.AddError("No starting folders found");
                    return result;
                }

                // Filtering runs after the empty check: if it removes every folder, the loop does
                // nothing, no error is added, and the call reports no items.
                startingFolders = FilterStartingFolders(startingFolders, request.ModFilterStatus);

                foreach (var startingFolder in startingFolders)
                {
                    _log?.Info($"Starting enumeration from folder: {startingFolder.Name} ({startingFolder.Id})");

                    // Top folders use an empty root so their search paths keep the top folder
                    // name. A resolved start folder uses its path in the project as the root, and
                    // that root is stripped from each file path.
                    var startingFolderPath = startingFolder.IsTopFolder ? "" : (startingFolder.RelativePath ?? "");

                    // None means search was not tried; it stays None when CanUseSearch is false,
                    // which sends this folder straight to contents recursion. Search paths use the
                    // root chosen above, e.g. root "Project Files/A" turns a file at "Project
                    // Files/A/B/x.rvt" into "B/x.rvt", while a top folder's empty root keeps
                    // "Project Files/A/x.rvt".
                    SearchResultStatus searchResult = SearchResultStatus.None;
                    if (request.CanUseSearch)
                    {
                        searchResult = EnumerateFolderSearch(
                            request.ProjectId,
                            startingFolder.Id,
                            startingFolderPath,
                            request.ModFilterStatus,
                            result);
                    }
                    else
                    {
                        _log?.Info("Search is not available due to the type of enumeration, using contents recursion");
                    }

                    // A search failure ends the whole enumeration: the exception is caught below,
                    // adding a second error, later starting folders are not visited, and files
                    // already added from earlier folders stay in the result.
                    if(searchResult == SearchResultStatus.Failure)
                    {
                        throw new ApplicationException("Search results failed for folder: "+ startingFolder.Name + ".");
                    }

                    // Fall back to contents recursion if search was not used or too many pages
                    if (searchResult == SearchResultStatus.None || searchResult == SearchResultStatus.TooManyPages)
                    {
                        // Recursion starts with an empty CurrentPath, so its relative paths begin
                        // below the starting folder, e.g. a child "A" of the start folder gets "A"
                        // and a file in it "A/x.rvt".
                        EnumerateFolderContents(new FolderEnumerationContext
                        {
                            ProjectId = request.ProjectId,
                            FolderId = startingFolder.Id,
                            CurrentPath = "",
                            Recurse = request.Recurse,
                            Result = result,
                            PathCache = pathCache,
                            Depth = 0,
                            ModFilterStatus = request.ModFilterStatus
                        });
                    }
                }

                // Success is derived from all recorded errors, including per-folder page failures
                // from contents recursion, whose partial output stays in the result.
                result.Success = !result.HasErrors;
                
            }
            catch (Exception ex)
            {
                // Catches the ApplicationException raised for a failed search as well as anything
                // else; the assignment to Success above is skipped on this path.
                _log?.Error($"Error during unified enumeration: {ex.GetType()} : {ex.Message}", ex);
                result.AddError($"Enumeration failed:  {ex.Message}");
            }

            // Reached after the loop or after a caught exception, but not after the early return
            // for an empty starting list.
            _log?.Info($"Enumeration complete: {result.Files.Count} files, {result.Folders.Count} folders, {result.Errors.Count} errors");
            return result;
        }

        /// <summary>
        /// Validates if the starting folders match the modification filter status.
        /// </summary>
        private List<StartingFolder> FilterStartingFolders(
            List<StartingFolder> startingFolders,
            UnifiedModificationFilterStatus modFilterStatus)
        {
            // With no filter status the list is returned as the same instance, unfiltered.
            if (modFilterStatus == null)
            {
                return startingFolders;
            }

            // With the rollup filter on and LastTimeEnumerated at time T, a folder whose rollup is
            // before T or equal to T is dropped, one after T is kept, and one whose rollup failed
            // to parse (MinValue) is kept.
            if (!modFilterStatus.UseContentsModifiedDateRollupFilter)
            {
                return startingFolders;
            }

            // As for subfolders, a folder is left out only when its rollup time is known and not
            // later than the last enumeration. When LastTimeEnumerated is MinValue, every folder passes.
            return startingFolders.Where(sf => 
                modFilterStatus.LastTimeEnumerated == DateTime.MinValue ||
                sf.LastModifiedTimeRollUp == DateTime.MinValue ||
                sf.LastModifiedTimeRollUp > modFilterStatus.LastTimeEnumerated
            ).ToList();
        }
        #region Search Pagination Approach

        /// <summary>
        /// Gets the list of starting folders to enumerate based on request parameters.
        /// </summary>
        private List<StartingFolder> GetStartingFolders(UnifiedEnumerationRequest request, Dictionary<string, string> pathCache)
        {
            // Exactly one of three sources fills this list: an explicit folder id, a starting
            // path, or the top folders, checked in that order.
            var folders = new List<StartingFolder>();

            // If specific folder ID provided, use that
            if (!string.IsNullOrEmpty(request.StartingFolderId))
            {
                // StartingPath should contain path to the starting folder
                string path = request.StartingPath ?? "";
                // One GET fetches the folder's name and rollup time; StartingPath is not resolved
                // here but taken as the folder's path. If the lookup fails the name becomes "root"
                // and the rollup MinValue, which always passes the rollup filter.
                var folderInfo = GetFolderNameAndModRollUpData(request.ProjectId, request.StartingFolderId);
                // IsTopFolder stays false, so EnumerateItems uses this RelativePath (StartingPath
                // or "") as the search root to strip from file paths.
                folders.Add(new StartingFolder
                {
                    Id = request.StartingFolderId,
                    Name = folderInfo?.Item1 ?? "root",
                    RelativePath = path,
                    LastModifiedTimeRollUp = folderInfo?.Item2 ?? DateTime.MinValue
                });

                _log?.Info("Search Starting Folder: Using provided starting folder ID: " + string.Join(", ", folders.Select(tf => tf.Name)));

                return folders;
            }

            // If starting path provided, resolve it to folder ID
            if (!string.IsNullOrEmpty(request.StartingPath))
            {
                // ResolvePath makes its own top-folder request and child lookups; a null result
                // adds nothing and the empty list makes EnumerateItems report that no starting
                // folders were found.
                var resolvedPath = ResolvePath(request.ProjectId, request.HubId, request.StartingPath);
                if (resolvedPath != null)
                {
                    // The resolved Path runs from the top folder, e.g. "Project Files/A/B";
                    // StartingPath is used only when that Path is null.
                    folders.Add(new StartingFolder { 
                        Id = resolvedPath.FolderId, 
                        Name = resolvedPath.FolderName, 
                        RelativePath = resolvedPath.Path ?? request.StartingPath,
                        LastModifiedTimeRollUp = resolvedPath.LastModifiedTimeRollUp
                    });
                }
                _log?.Info("Search Starting Folder: Using provided starting folder Path: " + string.Join(", ", folders.Select(tf => tf.Name)));

                return folders;
            }
            // Otherwise, enumerate from all top folders
            var topFolders = GetTopFolders(request.ProjectId, request.HubId);
            // GetTopFolders returns an empty list on any request or parse failure, so a failed
            // call here yields no starting folders rather than an exception.
            foreach (var tf in topFolders)
            {
                // Some customers don't want the "Plans" folder enumerated, as Revit files seem to not support model derivatives well
                if (_options.SkipPlansFolder && tf.Name.Equals("Plans", StringComparison.OrdinalIgnoreCase))
                {
                    // The name test ignores case, so a top folder named "PLANS" or "plans" is
                    // skipped as well.
                    continue;
                }

                // A top folder's RelativePath is its own name, but IsTopFolder makes
                // EnumerateItems pass an empty search root, so search paths under it keep the top
                // folder name as their first segment.
                folders.Add(new StartingFolder
                {
                    Id = tf.Id,
                    Name = tf.Name,
                    RelativePath = tf.Name,
                    IsTopFolder = true,
                    LastModifiedTimeRollUp = tf.LastModifiedTimeRollUp
                });
            }

            _log?.Info("Search Starting Folder: Using TOP Folders: " + string.Join(", ", folders.Select(tf => tf.Name)));

            return folders;
        }


        /// <summary>
        /// Enumerates a folder using the search pagination endpoint.
        /// </summary>
        private SearchResultStatus EnumerateFolderSearch(
            string projectId,
            string folderId,
            string currentPath,
            UnifiedModificationFilterStatus modFilterStatus,
            UnifiedEnumerationResult result)
        {
            // Returns Success, TooManyPages or Failure, never None; every exception becomes
            // Failure with an error entry.
            try
            {
                // First, get the initial response to check pagination
                var paginationCheck = GetSearchResultsWithPaginationCheck(projectId, folderId, modFilterStatus);

                // A failed probe records an error and returns Failure, which makes EnumerateItems
                // abort.
                if (!paginationCheck.Success)
                {
                    result.AddError($"Failed to search folder {currentPath}: {paginationCheck.ErrorMessage}");
                    return SearchResultStatus.Failure;
                }

                // Check if we have too many pages
                if (paginationCheck.TooManyPages)
                {
                    // No error is recorded for this case; e.g. an estimate of 60 pages returns
                    // here without reading any page, and the caller falls back to contents
                    // recursion.
                    _log?.Warn($"Search would require too many pages for folder: {currentPath} (projected: {paginationCheck.ProjectedPages})");
                    return SearchResultStatus.TooManyPages;
                }

                // Process first page
                string nextUrl = paginationCheck.InitialPageUrl;
                int pageCount = 0;
                // Same threshold as the estimate check in ParseSearchPaginationResponse, which
                // flags more than 49 projected pages.
                const int MaxPages = 49; // ACC API limit
                var searchItems = new List<ContentsItem>();

                // Follows next links until none is returned or the cap is hit; e.g. three pages
                // leave pageCount at 3 with items from all three in searchItems.
                while (!string.IsNullOrEmpty(nextUrl) && pageCount < MaxPages)
                {
                    // A failed page discards everything collected so far for this folder and
                    // returns Failure, which ends the whole enumeration.
                    var page = GetSearchPageWithRetry(projectId, nextUrl);
                    if (!page.Success)
                    {
                        result.AddError($"Failed to get search page for folder {currentPath}: {page.ErrorMessage}");
                        return SearchResultStatus.Failure;
                    }

                    // Collect items from this page
                    if (page.Items != null) searchItems.AddRange(page.Items);

                    // The next link from the page is used unchanged as the URL of the following
                    // request.
                    nextUrl = page.NextPageUrl;
                    pageCount++;
                }

                // Hitting the cap reports TooManyPages, which makes the caller run contents
                // recursion for this folder. Items from the pages already read are not added to the result.
                if (pageCount >= MaxPages)
                {
                    // Nothing from the pages already read reaches the result, so the fallback
                    // recursion does not produce duplicates of them.
                    _log?.Warn($"Search pagination limit reached for folder: {currentPath}");
                    return SearchResultStatus.TooManyPages;
                }

                // Items are turned into files and folders only after all pages are read, so the
                // path lookups for the whole folder run in batches over the complete list.
                ProcessSearchItems(projectId, searchItems, currentPath, folderId, result);

                return SearchResultStatus.Success;
            }
            catch (Exception ex)
            {
                // Exceptions from token retrieval, parsing or item processing all end here as
                // Failure.
                _log?.Error($"Error during search enumeration: {ex.Message}", ex);
                result.AddError($"Search enumeration error: {ex.Message}");
                return SearchResultStatus.Failure;
            }
        }

        #endregion

        #region Contents API Recursion Approach

        /// <summary>
        /// Recursively enumerates folder contents using the Contents API.
        /// </summary>
        private void EnumerateFolderContents(FolderEnumerationContext context)
        {
            // A null nextUrl makes the first request use the folder's contents URL; later pages
            // use the next link as given.
            string nextUrl = null;
            int pageCount = 0;
            bool hasMorePages = true;

            // One iteration per page; the loop stops when a page carries no next link.
            while (hasMorePages)
            {
                var response = GetFolderContentsWithRetry(context.ProjectId, context.FolderId, nextUrl);

                // A failed page stops this folder only: items from earlier pages and their
                // subfolders stay, the error is recorded, and the caller continues with sibling
                // items.
                if (!response.Success)
                {
                    context.Result.AddError($"Failed to get contents for folder {context.CurrentPath}: {response.ErrorMessage}");
                    return;
                }

                pageCount++;
                nextUrl = response.NextPageUrl;
                // The next link is read before the items are processed, because processing a
                // folder recurses and does not change this page's state.
                hasMorePages = !string.IsNullOrEmpty(nextUrl);

                // Process items
                foreach (var item in response.Items)
                {
                    // ParseContentsItem only produces Folder or File items, so nothing falls
                    // through both branches.
                    if (item.Type == ContentsItemType.Folder)
                    {
                        // CombinePath builds the path from the parent's path, e.g. "" and "A" give
                        // "A", then "A" and "B" give "A/B".
                        var enumFolder = new EnumeratedFolder
                        {
                            Id = item.Id,
                            CleanId = item.CleanId,
                            Name = item.Name,
                            RelativePath = CombinePath(context.CurrentPath, item.Name),
                            ParentId = context.FolderId,
                            Hidden = item.Hidden,
                            LastModifiedTimeRollup = item.LastModifiedTimeRollUp
                        };

                        // Every folder is listed, including hidden ones and ones the rollup filter
                        // skips; the checks below only decide whether to descend.
                        context.Result.Folders.Add(enumFolder);
                        // Records the folder's relative path by id; a folder id seen twice keeps
                        // the later path.
                        context.PathCache[item.Id] = enumFolder.RelativePath;

                        // Recurse into subfolders
                        if (context.Recurse && !item.Hidden)
                        {
                            // Check if folder was modified since last enumeration
                            if (context.ModFilterStatus != null &&
                                context.ModFilterStatus.UseContentsModifiedDateRollupFilter &&
                                context.ModFilterStatus.LastTimeEnumerated > DateTime.MinValue &&
                                item.LastModifiedTimeRollUp > DateTime.MinValue &&
                                item.LastModifiedTimeRollUp <= context.ModFilterStatus.LastTimeEnumerated)
                            {
                                // Descent is skipped only when all five conditions hold: with
                                // LastTimeEnumerated T, a folder with rollup T or earlier is
                                // skipped, one later than T is entered, and one without a parsed
                                // rollup (MinValue) is always entered.
                                _log?.Debug($"Skipping unchanged folder: {enumFolder.RelativePath} (LastModified: {item.LastModifiedTimeRollUp}, LastEnumerated: {context.ModFilterStatus.LastTimeEnumerated})");
                            }
                            else
                            {
                                // Recursion is depth-first and runs in the middle of the parent's
                                // page, so a subfolder's whole subtree is added before the
                                // parent's remaining items.
                                EnumerateFolderContents(new FolderEnumerationContext
                                {
                                    ProjectId = context.ProjectId,
                                    FolderId = item.Id,
                                    CurrentPath = enumFolder.RelativePath,
                                    Recurse = context.Recurse,
                                    Result = context.Result,
                                    PathCache = context.PathCache,
                                    Depth = context.Depth + 1,
                                    ModFilterStatus = context.ModFilterStatus
                                });
                            }
                        }
                    }
                    else if (item.Type == ContentsItemType.File)
                    {
                        // Folder id and path come from the context, so FolderPath is relative to
                        // the starting folder and is "" for files directly inside it.
                        var enumFile = new EnumeratedFile
                        {
                            Id = item.Id,
                            CleanId = item.CleanId,
                            Name = item.Name,
                            RelativePath = CombinePath(context.CurrentPath, item.Name),
                            FolderId = context.FolderId,
                            FolderPath = context.CurrentPath,
                            Size = item.Size,
                            Version = item.Version,
                            VersionId = item.VersionId,
                            ModifiedAt = item.ModifiedAt,
                            CreatedAt = item.CreatedAt,
                            MimeType = item.MimeType,
                            StorageLocation = item.StorageLocation,
                            Urn = item.Urn
                        };

                        // Files are appended in the order the pages return them, interleaved with
                        // the output of any subfolder recursion.
                        context.Result.Files.Add(enumFile);
                    }
                }
            }
        }

        /// <summary>
        /// Sends one GET for one page of a folder's contents: the first page builds the
        /// project-relative contents URL, later pages send the API's next link unchanged.
        /// </summary>
        private ContentsApiResponse GetFolderContentsWithRetry(string projectId, string folderId, string nextUrl)
        {
            try
            {
                var accessToken = _getAccessToken();
                string url = string.IsNullOrEmpty(nextUrl)
                    ? $"/data/v1/projects/{projectId}/folders/{folderId}/contents"
                    : nextUrl;

                IRestResponse response = null;
                // The helper fills response by ref; on a false return its status code and
                // description form the error text.
                var success = _reqRespHelper.SendGETRequest(url, accessToken, null, ref response);

                if (success)
                {
                    // Parse response
                    return ParseContentsResponse(response.Content);
                }
                else
                {
                    // The numeric status is cast from the enum, e.g. a missing folder gives "HTTP
                    // 404: Not Found".
                    return new ContentsApiResponse
                    {
                        Success = false,
                        ErrorMessage = $"HTTP {(int)response.StatusCode}: {response.StatusDescription}"
                    };
                }
            }
            catch (Exception ex)
            {
                // Covers exceptions from the token delegate and from parsing, and returns them as
                // a failed page, not as a thrown error.
                _log?.Warn($"Exception on attempt to acquire files in folders: {ex.Message}");
                return new ContentsApiResponse
                {
                    Success = false,
                    ErrorMessage = $"Exception on attempt to acquire files in folders: {ex.GetType()} : {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Parses one JSON:API page: Success starts true and Items starts as an empty list, so a
        /// page without data is a successful empty page.
        /// </summary>
        private ContentsApiResponse ParseContentsResponse(string content)
        {
            var response = new ContentsApiResponse
            {
                Success = true,
                Items = new List<ContentsItem>()
            };

            try
            {
                var json = JsonConvert.DeserializeObject<JObject>(content);
                // A null deserialization result is reported as a parse failure instead of an empty
                // page.
                if (json == null)
                {
                    response.Success = false;
                    response.ErrorMessage = "Failed to parse JSON response";
                    return response;
                }

                // The next link is read before the data array, so a page whose data is missing
                // still reports whether more pages follow.
                response.NextPageUrl = GetNextPageUrl(json);

                // An explicit cast of a non-array value throws, and the catch below turns that
                // into a parse error for the page.
                var data = (JArray)json["data"];
                var included = (JArray)json["included"];  // Tip versions are provided in 'included'

                // A missing data member returns the successful empty page with whatever next link
                // was found.
                if (data == null)
                {
                    return response;
                }

                // Each entry is cast to JObject, so a non-object element throws and fails the
                // whole page.
                foreach (JObject entry in data)
                {
                    var item = ParseContentsItem(entry, included);
                    // Null comes back for FDX entries and for types other than folders and items;
                    // those are dropped.
                    if (item != null) response.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.ErrorMessage = $"Parse error: {ex.Message}";
            }

            return response;
        }

        /// <summary>
        /// Maps one data entry by its type: "folders" becomes a folder, "items" becomes a file
        /// filled from its tip version, and any other type returns null.
        /// </summary>
        private ContentsItem ParseContentsItem(JObject item, JArray included)
        {
            var type = item["type"]?.ToString();

            if (type == "folders")
            {
                // Hidden is true only when the attribute's text upper-cases to "TRUE", so a
                // missing attribute means visible; a missing rollup time becomes MinValue.
                return new ContentsItem
                {
                    Type = ContentsItemType.Folder,
                    Id = item["id"]?.ToString(),
                    Name = GetFolderNameFromJson(item),
                    Hidden = item["attributes"]?["hidden"]?.ToString()?.ToUpper() == "TRUE",
                    LastModifiedTimeRollUp = ParseDateTime(item["attributes"]?["lastModifiedTimeRollup"]?.ToString())
                };
            }

            if (type == "items")
            {
                // Check for FDX/Data Exchange items before processing
                var extensionType = item["attributes"]?["extension"]?["type"]?.ToString();
                // FDX items are recognised first by the item's own extension type, compared
                // ignoring case.
                if (!string.IsNullOrEmpty(extensionType) &&
                    extensionType.Equals("items:autodesk.bim360:FDX", StringComparison.OrdinalIgnoreCase))
                {
                    _log?.Debug($"Skipping FDX/Data Exchange item: {item["attributes"]?["displayName"]?.ToString()}");
                    return null;
                }

                // Get tip version from included or relationship
                var tipVersion = GetTipVersion(item, included);

                // Also check the tip version for FDX
                if (tipVersion != null)
                {
                    // The tip version is checked as well, by MIME type or version extension type,
                    // in case the item-level check did not match.
                    var versionMimeType = tipVersion["attributes"]?["mimeType"]?.ToString();
                    var versionExtensionType = tipVersion["attributes"]?["extension"]?["type"]?.ToString();
                    // IsFDXFile matches either the FDX MIME type or the FDX version extension
                    // type.
                    if (IsFDXFile(versionMimeType, versionExtensionType))
                    {
                        _log?.Debug($"Skipping FDX/Data Exchange item via tip version: {GetItemNameFromJson(item, tipVersion)}");
                        return null;
                    }
                }

                var itemId = item["id"]?.ToString();
                // CleanId is derived by the helper from the raw id, while Id and Urn keep the raw
                // id.
                var cleanId = BIM360JSONHelper.removeExtraUrn(itemId);

                // Without a tip version the version-based fields fall back to defaults: size 0,
                // version "1", dates MinValue, and null for version id, MIME type and storage
                // location.
                return new ContentsItem
                {
                    Type = ContentsItemType.File,
                    Id = itemId,
                    CleanId = cleanId,
                    Name = GetItemNameFromJson(item, tipVersion),
                    Size = GetSizeFromVersion(tipVersion),
                    Version = GetVersionNumber(tipVersion),
                    VersionId = tipVersion?["id"]?.ToString(),
                    ModifiedAt = ParseDateTime(tipVersion?["attributes"]?["lastModifiedTime"]?.ToString()),
                    LastModifiedTimeRollUp = ParseDateTime(item["attributes"]?["lastModifiedTimeRollup"]?.ToString()),
                    CreatedAt = ParseDateTime(tipVersion?["attributes"]?["createTime"]?.ToString()),
                    MimeType = tipVersion?["attributes"]?["mimeType"]?.ToString(),
                    StorageLocation = GetStorageLocation(tipVersion),
                    Urn = item["id"]?.ToString()
                };
            }

            // Entries of any other type are ignored by the caller.
            return null;
        }

        /// <summary>
        /// Finds the included entry whose id equals the item's relationships.tip.data.id; either
        /// part missing gives null.
        /// </summary>
        private JObject GetTipVersion(JObject item, JArray included)
        {
            if (included == null) return null;

            var tipId = item["relationships"]?["tip"]?["data"]?["id"]?.ToString();
            if (string.IsNullOrEmpty(tipId)) return null;

            // Scans the included array from the start for each item and takes the first match; a
            // match that is not an object becomes null through the as cast.
            var tip = included.FirstOrDefault(i => i["id"]?.ToString() == tipId);
            return tip as JObject;
        }

        /// <summary>
        /// Prefers displayName and falls back to name when displayName is missing or empty; both
        /// missing gives null.
        /// </summary>
        private string GetFolderNameFromJson(JObject folder)
        {
            var displayName = folder["attributes"]?["displayName"]?.ToString();
            var name = folder["attributes"]?["name"]?.ToString();
            return string.IsNullOrEmpty(displayName) ? name : displayName;
        }

        /// <summary>
        /// Applies the same name rule and also parses lastModifiedTimeRollup, which becomes
        /// MinValue when missing or unparseable.
        /// </summary>
        private Tuple<string, DateTime> GetFolderNameAndModRollUpDataFromJson(JObject folder)
        {
            var displayName = folder["attributes"]?["displayName"]?.ToString();
            var name = folder["attributes"]?["name"]?.ToString();
            var lmtr = folder["attributes"]?["lastModifiedTimeRollup"]?.ToString();
            var modTimeRoll = ParseDateTime(lmtr);
            return new Tuple<string, DateTime>( (string.IsNullOrEmpty(displayName) ? name: displayName), modTimeRoll);
        }

        /// <summary>
        /// Name order: the tip version's displayName, then the item's displayName, then the item's
        /// name, which may be null.
        /// </summary>
        private string GetItemNameFromJson(JObject item, JObject tipVersion)
        {
            // Try to get name from version first (most reliable for files)
            var versionName = tipVersion?["attributes"]?["displayName"]?.ToString();
            if (!string.IsNullOrEmpty(versionName)) return versionName;

            var displayName = item["attributes"]?["displayName"]?.ToString();
            if (!string.IsNullOrEmpty(displayName)) return displayName;

            return item["attributes"]?["name"]?.ToString();

        }

        /// <summary>
        /// storageSize is parsed as a long; missing, null or non-numeric values give 0.
        /// </summary>
        private long GetSizeFromVersion(JObject version)
        {
            var size = version?["attributes"]?["storageSize"]?.ToString();
            return long.TryParse(size, out var s) ? s : 0;
        }

        /// <summary>
        /// A missing version number or a missing version object gives "1".
        /// </summary>
        private string GetVersionNumber(JObject version)
        {
            return version?["attributes"]?["versionNumber"]?.ToString() ?? "1";
        }

        /// <summary>
        /// Null when the version or any step of the storage link is absent.
        /// </summary>
        private string GetStorageLocation(JObject version)
        {
            // Extract storage location from version's storage relationship
            return version?["relationships"]?["storage"]?["meta"]?["link"]?["href"]?.ToString();
        }

        /// <summary>
        /// An unparseable or null string gives DateTime.MinValue, which the rollup checks treat as
        /// unknown; DateTime.TryParse uses the current culture and converts strings with an offset,
        /// such as a trailing Z, to local time.
        /// </summary>
        private DateTime ParseDateTime(string dateStr)
        {
            if (DateTime.TryParse(dateStr, out var dt)) return dt;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Null when there is no next link, which ends pagination in both the contents and the
        /// search loops.
        /// </summary>
        private string GetNextPageUrl(JObject json)
        {
            return json["links"]?["next"]?["href"]?.ToString();
        }


        /// <summary>
        /// Gets the top-level folders for a project with its lastModifiedTimeRollup.
        /// </summary>
        private List<TopFolderInfo> GetTopFolders(string projectId, string hubId)
        {
            // The list is returned even after a failure, holding any folders added before the
            // exception.
            var topFolders = new List<TopFolderInfo>();

            try
            {
                // One GET for the hub's top folders; hubId and projectId are inserted into the
                // path as given.
                var accessToken = _getAccessToken();
                IRestResponse response = null;
                var success = _reqRespHelper.SendGETRequest(
                    $"/project/v1/hubs/{hubId}/projects/{projectId}/topFolders",
                    accessToken,
                    null,
                    ref response);

                // A non-success response returns the empty list without logging anything.
                if (success)
                {
                    var json = JsonConvert.DeserializeObject<JObject>(response.Content);
                    // A null deserialization result leaves data null; a data value that is not an
                    // array makes the cast throw into the catch below.
                    var data = (JArray)json?["data"];

                    if (data != null)
                    {
                        foreach (var folder in data)
                        {
                            // Extract lastModifiedTimeRollup from attributes
                           var folderNameAndModRollUp =  GetFolderNameAndModRollUpDataFromJson((JObject)folder);
                            
                            // The folder's name comes from displayName or name, and its rollup is
                            // MinValue when missing.
                            topFolders.Add(new TopFolderInfo
                            {
                                Id = folder["id"]?.ToString(),
                                Name = folderNameAndModRollUp.Item1,
                                LastModifiedTimeRollUp = folderNameAndModRollUp.Item2
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers see only a shorter or empty list.
                _log?.Error($"Error getting top folders: {ex.Message}", ex);
            }

            return topFolders;
        }

        /// <summary>
        /// Normalizes a path by removing backslashes and trimming slashes.
        /// </summary>
        private string NormalizePath(string path)
        {
            // Null or empty input gives an empty string, which ResolvePath treats as unresolvable.
            if (string.IsNullOrEmpty(path)) return string.Empty;
            // Converts backslashes and trims slashes only at the ends, e.g. "\\Project Files\\A\\"
            // becomes "Project Files/A"; doubled inner slashes stay.
            return path.Replace("\\", "/").Trim('/');
        }

        /// <summary>
        /// Resolves a path to a folder ID by navigating through folder hierarchy.
        /// Uses prefix matching against top folders and supports subfolder path parts.
        /// </summary>
        private ResolvedPath ResolvePath(string projectId, string hubId, string path)
        {
            // Top folders are fetched before the path is checked, so even an all-slash path costs
            // one request.
            var topFolders = GetTopFolders(projectId, hubId);
            var normalizedPath = NormalizePath(path);

            // A path of only slashes normalizes to empty and resolves to nothing, leaving no
            // starting folders.
            if (string.IsNullOrEmpty(normalizedPath))
            {
                return null; // Will be handled by caller
            }

            // Step 1: Try to match against top folders (prefix matching)
            var topFolderMatch = FindBestTopFolderMatch(topFolders, normalizedPath);
            
            // Null only when no top folder name is a prefix of the path and there is no "Project
            // Files" top folder.
            if (topFolderMatch != null)
            {
                // If we matched the top folder exactly, return it
                if (string.IsNullOrEmpty(topFolderMatch.RemainingPath))
                {
                    // The path named a top folder exactly, so its own id, name and rollup are used
                    // with no child lookups.
                    return new ResolvedPath
                    {
                        FolderId = topFolderMatch.TopFolder.Id,
                        FolderName = topFolderMatch.TopFolder.Name,
                        Path = topFolderMatch.TopFolder.Name,
                        LastModifiedTimeRollUp = topFolderMatch.TopFolder.LastModifiedTimeRollUp
                    };
                }

                // Try to resolve the remaining path part under the matched top folder
                var remainingParts = topFolderMatch.RemainingPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                // Walks the remaining parts one level at a time, one contents request per part,
                // under the matched top folder.
                var subfolderResult = ResolvePathFromFolder(projectId, topFolderMatch.TopFolder.Id, 
                    topFolderMatch.TopFolder.Name, remainingParts);

                // A found subfolder carries a Path starting with the top folder name, which
                // GetStartingFolders uses as the search root.
                if (subfolderResult != null)
                {
                    _log?.Debug($"Resolved path '{path}' via top folder '{topFolderMatch.TopFolder.Name}'");
                    return subfolderResult;
                }

                // If top folder matched exactly (directory name matches) but subfolder path not found, fail immediately
                if (topFolderMatch.WasDirectMatch)
                {
                    // A path that names a top folder by prefix is not searched under the other top
                    // folders when its child path is missing.
                    _log?.Warn($"Path '{path}' matched top folder '{topFolderMatch.TopFolder.Name}' but child path '{topFolderMatch.RemainingPath}' not found");
                    return null; // Fail immediately - user specified a specific top folder
                }

                // If it was a prefix match (not exact directory name), fall through to fallback
                _log?.Debug($"Path '{path}' not found under '{topFolderMatch.TopFolder.Name}', trying fallback");
            }

            // Step 2: Fallback - search all top folders for the path as subfolder
            _log?.Debug($"No top folder match for '{path}', searching all top folders");

            // The whole normalized path is split again, including what was tried as a remainder
            // under "Project Files"; e.g. "A/B" missing there is now looked for under every top
            // folder, "Project Files" included.
            var pathParts = normalizedPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // Step 3: Fallback - check if the path is a subfolder local to any top folder
            var subfolderMatch = FindUniqueSubfolderMatch(projectId, topFolders, pathParts);
            // Non-null only when exactly one top folder contains the path.
            if (subfolderMatch != null)
            {
                return subfolderMatch;
            }

            // Step 4: Failed to match
            _log?.Warn($"Path '{path}' could not be resolved to any folder");
            // Null leads GetStartingFolders to return an empty list, which EnumerateItems reports
            // as no starting folders.
            return null;
        }

        /// <summary>
        /// Finds the best matching top folder by prefix (case-insensitive).
        /// Falls back to "Project Files" if no exact directory name match is found.
        /// </summary>
        private TopFolderPrefixMatch FindBestTopFolderMatch(List<TopFolderInfo> topFolders, string normalizedPath)
        {
            // Direct match - path is exactly a top folder name (case-insensitive)
            foreach (var topFolder in topFolders)
            {
                // Names are normalized like the path, and the first top folder in list order that
                // matches wins; e.g. top folder "Project Files" and path "project files/A/B" give
                // remaining path "A/B".
                var normalizedTopName = NormalizePath(topFolder.Name);
                
                // An exact name match leaves an empty remainder, which ResolvePath returns as the
                // top folder itself.
                if (normalizedPath.Equals(normalizedTopName, StringComparison.OrdinalIgnoreCase))
                {
                    return new TopFolderPrefixMatch
                    {
                        TopFolder = topFolder,
                        RemainingPath = string.Empty,
                        WasDirectMatch = true
                    };
                }

                // Path starts with a top folder name followed by /
                if (normalizedPath.StartsWith(normalizedTopName + "/", StringComparison.OrdinalIgnoreCase))
                {
                    // The remainder is cut at the normalized name's length and stripped of its
                    // leading slash; both exact and prefix matches count as direct.
                    return new TopFolderPrefixMatch
                    {
                        TopFolder = topFolder,
                        RemainingPath = normalizedPath.Substring(normalizedTopName.Length).TrimStart('/'),
                        WasDirectMatch = true
                    };
                }
            }

            // No exact directory match - fall through to fallback
            // Try "Project Files" first as a common fallback
            var projectFilesFolder = topFolders.FirstOrDefault(f => 
                f.Name.Equals("Project Files", StringComparison.OrdinalIgnoreCase));
            
            // The fallback keeps the whole path as the remainder and marks the match as not
            // direct, so ResolvePath may still search the other top folders.
            if (projectFilesFolder != null)
            {
                return new TopFolderPrefixMatch
                {
                    TopFolder = projectFilesFolder,
                    RemainingPath = normalizedPath,
                    WasDirectMatch = false
                };
            }

            // With no name match and no "Project Files" folder, ResolvePath goes straight to
            // searching all top folders.
            return null;
        }

        /// <summary>
        /// Extracted match result for top folder prefix matching.
        /// </summary>
        private class TopFolderPrefixMatch
        {
            /// <summary>
            /// The matched top folder; under the fallback it is the "Project Files" folder whatever
            /// the path says.
            /// </summary>
            public TopFolderInfo TopFolder { get; set; }
            /// <summary>
            /// Empty for an exact match, otherwise the part of the normalized path still to resolve
            /// below the top folder.
            /// </summary>
            public string RemainingPath { get; set; }
            /// <summary>
            /// True when the path began with this top folder's name; a failed child lookup then
            /// ends resolution without the all-folder search.
            /// </summary>
            public bool WasDirectMatch { get; set; }
        }

        /// <summary>
        /// Attempts to find a path as a subfolder under any top folder in the project.
        /// Only returns a match if exactly one top folder contains the path.
        /// </summary>
        private ResolvedPath FindUniqueSubfolderMatch(string projectId, List<TopFolderInfo> topFolders, string[] pathParts)
        {
            // Tries the whole path under every top folder, each attempt costing one request per
            // path part.
            var matches = new List<ResolvedPath>();
            var pathDisplay = string.Join("/", pathParts);

            foreach (var topFolder in topFolders)
            {
                var result = ResolvePathFromFolder(projectId, topFolder.Id, topFolder.Name, pathParts);
                if (result != null)
                {
                    _log?.Debug($"Found path '{pathDisplay}' under top folder '{topFolder.Name}'");
                    matches.Add(result);
                }
            }

            // Exactly one match is needed; e.g. "A" present under both "Project Files" and "Plans"
            // gives two matches, a warning, and null.
            if (matches.Count == 1)
            {
                _log?.Info($"Resolved unique subfolder path: {pathDisplay}");
                return matches[0];
            }

            // An ambiguous path is treated the same as a missing one by the caller.
            if (matches.Count > 1)
            {
                _log?.Warn($"Path '{pathDisplay}' exists under multiple top folders, cannot determine which to use");
            }

            return null;
        }

        /// <summary>
        /// Resolves a path by navigating through folders from a starting folder.
        /// </summary>
        private ResolvedPath ResolvePathFromFolder(string projectId, string startingFolderId, string startingFolderName, string[] pathParts)
        {
            // If no parts to navigate, return the starting folder itself
            if (pathParts == null || pathParts.Length == 0)
            {
                // With no parts the starting folder itself is returned with a MinValue rollup,
                // which always passes the rollup filter.
                return new ResolvedPath
                {
                    FolderId = startingFolderId,
                    FolderName = startingFolderName,
                    Path = startingFolderName,
                    LastModifiedTimeRollUp = DateTime.MinValue  // No folder info when starting directly
                };
            }

            // The current folder id, name and rollup move down one level per path part.
            string currentFolderId = startingFolderId;
            string currentFolderName = startingFolderName;
            DateTime currentLastModTime = DateTime.MinValue;

            // Each part needs its own contents request and a name match that ignores case.
            for (int i = 0; i < pathParts.Length; i++)
            {
                var childFolderTuple = FindChildFolderIdAndModRollUpData(projectId, currentFolderId, pathParts[i]);

                // A missing child or a child without id ends resolution for the whole path.
                if (childFolderTuple == null || string.IsNullOrEmpty(childFolderTuple.Item1))
                {
                    _log?.Debug($"Folder '{pathParts[i]}' not found in path");
                    return null; // Folder not found
                }

                currentFolderId = childFolderTuple.Item1;
                currentLastModTime = childFolderTuple.Item2;
                // The folder name is the path part as the caller typed it, not the casing returned
                // by the API.
                currentFolderName = pathParts[i];
            }

            // Path joins the starting folder name and the parts, e.g. "Project Files" and
            // ["a","b"] give "Project Files/a/b" in the caller's casing.
            return new ResolvedPath
            {
                FolderId = currentFolderId,
                FolderName = currentFolderName,
                Path = startingFolderName + "/" + string.Join("/", pathParts),
                LastModifiedTimeRollUp = currentLastModTime
            };
        }

        /// <summary>
        /// Finds a child folder by name within a parent folder with its lastModifiedTimeRollup value in the tuple.
        /// </summary>
        private Tuple<string, DateTime> FindChildFolderIdAndModRollUpData(string projectId, string parentFolderId, string folderName)
        {
            // Sends one GET for the parent's contents with a type filter for folders, then looks
            // for the named child in the returned data.
            try
            {
                var accessToken = _getAccessToken();
                IRestResponse response = null;

                // Filter to only get folders (not files)
                // Include name attribute for matching
                var url = $"/data/v1/projects/{projectId}/folders/{parentFolderId}/contents?filter[type]=folders";

                var success = _reqRespHelper.SendGETRequest(url, accessToken, null, ref response);

                if (success)
                {
                    var json = JsonConvert.DeserializeObject<JObject>(response.Content);
                    var data = (JArray)json?["data"];

                    if (data != null)
                    {
                        foreach (var folder in data)
                        {
                            var folderJson = (JObject)folder;
                            var name = GetFolderNameFromJson(folderJson);
                            // The first folder whose display name equals the requested name,
                            // ignoring case, wins.
                            if (name.Equals(folderName, StringComparison.OrdinalIgnoreCase))
                            {
                                // Extract lastModifiedTimeRollup from folder attributes
                                var lastModifiedRollupStr = folderJson["attributes"]?["lastModifiedTimeRollup"]?.ToString();
                                var lastModifiedRollup = ParseDateTime(lastModifiedRollupStr);

                                // Returns the child's id with its rollup time, which is MinValue
                                // when missing.
                                return Tuple.Create(folderJson["id"]?.ToString(), lastModifiedRollup);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as null, the same as a child that was not found.
                _log?.Error($"Error finding child folder: {ex.Message}", ex);
            }

            return null;
        }

        /// <summary>
        /// Gets the name of a folder by ID and returns a tuple with both the name and lastModifiedTimeRollup.
        /// </summary>
        private Tuple<string, DateTime> GetFolderNameAndModRollUpData(string projectId, string folderId)
        {
            // One GET for a single folder's data; any failure, including an exception, ends in the
            // null return below.
            try
            {
                var accessToken = _getAccessToken();
                IRestResponse response = null;

                var success = _reqRespHelper.SendGETRequest(
                    $"/data/v1/projects/{projectId}/folders/{folderId}",
                    accessToken,
                    null,
                    ref response);

                if (success)
                {
                    var json = JsonConvert.DeserializeObject<JObject>(response.Content);
                    // The data object is passed on for its name and rollup; a missing data member
                    // makes the name lookup throw into the empty catch.
                    var data = (JObject)json["data"];
                    return GetFolderNameAndModRollUpDataFromJson(data);
                }
            }
            catch
            {
                // Ignore errors getting folder name
            }

            return null;
        }

        /// <summary>
        /// An empty base gives the name alone, e.g. ("", "A") gives "A" and ("A", "B") gives "A/B".
        /// </summary>
        private string CombinePath(string basePath, string name)
        {
            if (string.IsNullOrEmpty(basePath)) return name;
            return basePath + "/" + name;
        }

        #endregion


        private class StartingFolder
        {
            public string Id { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// The folder's path in the project: the top folder name for top folders, StartingPath
            /// for an explicit id, or the resolved Path.
            /// </summary>
            public string RelativePath { get; set; }
            /// <summary>
            /// True only for folders taken from the top-folder list; it makes EnumerateItems use an
            /// empty search root.
            /// </summary>
            public bool IsTopFolder { get; set; }
            /// <summary>
            /// MinValue means unknown and always passes the rollup filter.
            /// </summary>
            public DateTime LastModifiedTimeRollUp { get; internal set; }
        }

        private class TopFolderInfo
        {
            public string Id { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// Parsed from the top-folder response; MinValue when missing.
            /// </summary>
            public DateTime LastModifiedTimeRollUp { get; internal set; }
        }

        private class ResolvedPath
        {
            public string FolderId { get; set; }
            public string FolderName { get; set; }
            // The folder's path in the project from its top folder, e.g. "Project Files/A/B".
            public string Path { get; set; }
            /// <summary>
            /// The last resolved level's rollup, or MinValue when no child lookup ran after a
            /// top-folder fallback.
            /// </summary>
            public DateTime LastModifiedTimeRollUp { get; internal set; }
        }

        private class ContentsApiResponse
        {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
            public string NextPageUrl { get; set; }
            /// <summary>
            /// Set to an empty list by the parsers on success; failure responses leave it null, and
            /// callers check Success before reading it.
            /// </summary>
            public List<ContentsItem> Items { get; set; }
        }

        private class ContentsItem
        {
            public ContentsItemType Type { get; set; }
            public string Id { get; set; }
            public string CleanId { get; set; }
            public string Name { get; set; }
            public long Size { get; set; }
            public string Version { get; set; }
            public string VersionId { get; set; }
            public DateTime ModifiedAt { get; set; }
            public DateTime CreatedAt { get; set; }
            public string MimeType { get; set; }
            public string StorageLocation { get; set; }
            public string Urn { get; set; }
            public bool Hidden { get; set; }
            /// <summary>
            /// Set only by search parsing from the associated item's parent; contents parsing
            /// leaves it null.
            /// </summary>
            public string ParentFolderId { get; set; } // Added from item data for search API

            /// <summary>
            /// Read for folders by contents recursion and the rollup filter; MinValue when the
            /// attribute is missing or unparseable.
            /// </summary>
            public DateTime LastModifiedTimeRollUp { get; internal set; }
        }

        private class SearchPaginationResponse
        {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
            public string InitialPageUrl { get; set; }
            /// <summary>
            /// 0 when the meta block or the estimate is missing or does not parse.
            /// </summary>
            public long ProjectedPages { get; set; }
            /// <summary>
            /// True when the estimate exceeds 49, which sends the folder to contents recursion
            /// without reading any page.
            /// </summary>
            public bool TooManyPages { get; set; }
        }

        private class FolderEnumerationContext
        {
            public string ProjectId { get; set; }
            public string FolderId { get; set; }
            public string CurrentPath { get; set; }
            public bool Recurse { get; set; }
            public UnifiedEnumerationResult Result { get; set; }
            /// <summary>
            /// The same dictionary instance is handed down to every recursion level.
            /// </summary>
            public Dictionary<string, string> PathCache { get; set; }
            /// <summary>
            /// Starts at 0 for a starting folder and grows by one per level of recursion.
            /// </summary>
            public int Depth { get; set; }
            public UnifiedModificationFilterStatus ModFilterStatus { get; set; }
        }

        /// <summary>
        /// Gets search pagination response and checks for too many pages.
        /// </summary>
        private SearchPaginationResponse GetSearchResultsWithPaginationCheck(
            string projectId,
            string folderId,
            UnifiedModificationFilterStatus modFilterStatus)
        {
            try
            {
                var accessToken = _getAccessToken();
                IRestResponse response = null;

                var url = $"/data/v1/projects/{projectId}/folders/{folderId}/search";
                // The date filter is added whenever the flag is set, even when LastTimeEnumerated
                // is MinValue.
                if (modFilterStatus != null && modFilterStatus.UseSearchModifiedDateFilter)
                {
                    var filterTime = modFilterStatus.LastTimeEnumerated.ToString("o");
                    // LastTimeEnumerated is written in round-trip "o" format and escaped, and "?"
                    // is used because the base URL has no query; this URL is also used as the
                    // first page URL.
                    url += $"?filter[lastModifiedTime]-ge={Uri.EscapeDataString(filterTime)}";
                }

                var success = _reqRespHelper.SendGETRequest(url, accessToken, null, ref response);

                if (success)
                {
                    // The URL is passed along so the caller can request the first page again with
                    // the same filter.
                    return ParseSearchPaginationResponse(response.Content, url);
                }
                else
                {
                    return new SearchPaginationResponse
                    {
                        Success = false,
                        ErrorMessage = $"HTTP {(int)response.StatusCode}: {response.StatusDescription}"
                    };
                }
            }
            catch (Exception ex)
            {
                // Exceptions become a failed response carrying only the message and are not logged
                // here.
                return new SearchPaginationResponse
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        private ContentsApiResponse GetSearchPageWithRetry(string projectId, string url)
        {
            try
            {
                var accessToken = _getAccessToken();
                IRestResponse response = null;

                // The URL is either the filtered first-page URL or a next link from the API, used
                // as given.
                var success = _reqRespHelper.SendGETRequest(url, accessToken, null, ref response);

                if (success)
                {
                    // ParseSearchResponse turns version entries into file items and keeps the next
                    // link for the loop.
                    return ParseSearchResponse(response.Content);
                }
                else
                {
                    return new ContentsApiResponse
                    {
                        Success = false,
                        ErrorMessage = $"HTTP {(int)response.StatusCode}: {response.StatusDescription}"
                    };
                }
            }
            catch (Exception ex)
            {
                _log?.Warn($"Exception on search attempt  {ex.Message}");
                return new ContentsApiResponse
                {
                    Success = false,
                    ErrorMessage = $"Error searching for files in ACC: {ex.GetType()}: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Turns the collected search items into files with paths relative to the search root, and
        /// builds folder entries from those paths because search results carry no folder entries.
        /// </summary>
        private void ProcessSearchItems(string projectId, List<ContentsItem> items, string currentPath, string folderId, UnifiedEnumerationResult result)
        {
            // An empty folder adds nothing and makes no path requests.
            if (items == null || items.Count == 0)
            {
                return;
            }

            // Get paths in project for folder context accuracy
            var pathInProjectDictionary = getPathInProjectBulk(projectId, items);

            // Track created folders to avoid duplicates
            var createdFolders = new HashSet<string>();

            // Only File items exist here, since search parsing creates no folders.
            foreach (var item in items)
            {
                if (item.Type == ContentsItemType.File)
                {
                    // Get path from batch result, or fall back to currentPath if not available
                    string itemPathInProject = "";
                    // Without a path from the batch lookup, the file is placed under an empty
                    // folder path; e.g. "x.rvt" becomes "/x.rvt" below and, with an empty root,
                    // "x.rvt".
                    if (pathInProjectDictionary.TryGetValue(item.Id, out var path) && !string.IsNullOrEmpty(path))
                    {
                        // Check if path contains a valid GUID folder (indicates deleted/renamed folder - discard silently)
                        if (PathContainsGuid(path))
                        {
                            // A path segment in strict 8-4-4-4-12 hex form drops the file
                            // entirely: no file entry and no folder entries.
                            _log?.Debug($"Skipping file in deleted folder (GUID in path): {item.Name} - Path: {path}");
                            continue;
                        }
                        // Backslashes become slashes so the comparisons below see one separator.
                        itemPathInProject = path.Replace("\\", "/");
                    }

                    // Build the full relative path (folder path + file name)
                    var fullRelativePath = itemPathInProject;
                    // The project path may or may not already end with the file name; e.g.
                    // "Project Files/A" and "x.rvt" give "Project Files/A/x.rvt".
                    if (!fullRelativePath.EndsWith(item.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        fullRelativePath = fullRelativePath + "/" + item.Name;
                    }

                    // Strip the current path to make it relative to the enumeration root
                    var rootPath = NormalizePath(currentPath);
                    // The root is removed ignoring case, e.g. root "Project Files/A" turns
                    // "Project Files/A/B/x.rvt" into "B/x.rvt"; with an empty root only the
                    // leading slash goes.
                    if (fullRelativePath.TrimStart('/').StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // After the root is removed, a remaining leading slash is trimmed as well.
                        fullRelativePath = fullRelativePath.TrimStart('/').Substring(rootPath.Length).TrimStart('/');
                    }

                    var relativePath = fullRelativePath;

                    // Add the file to results
                    var enumFile = new EnumeratedFile
                    {
                        Id = item.Id,
                        CleanId = item.CleanId,
                        Name = item.Name,
                        FolderId = item.ParentFolderId ?? folderId,
                        Size = item.Size,
                        Version = item.Version,
                        VersionId = item.VersionId,
                        FolderPath = itemPathInProject,
                        RelativePath = relativePath,
                        ModifiedAt = item.ModifiedAt,
                        CreatedAt = item.CreatedAt,
                        MimeType = item.MimeType,
                        StorageLocation = item.StorageLocation,
                        Urn = item.Urn
                    };
                    // FolderId falls back to the starting folder when the parent id is unknown,
                    // and FolderPath keeps the full project path while RelativePath is relative to
                    // the root.
                    result.Files.Add(enumFile);

                    // Extract folder path from the file's relative path and create folders
                    // The folder path is everything except the file name
                    var folderPath = relativePath.EndsWith(item.Name, StringComparison.OrdinalIgnoreCase)
                        ? relativePath.Substring(0, relativePath.Length - item.Name.Length).TrimEnd('/')
                        : relativePath;

                    // The folder part is the relative path minus the file name, e.g. "B/C/x.rvt"
                    // gives "B/C"; a file directly in the root adds no folders.
                    if (!string.IsNullOrEmpty(folderPath))
                    {
                        // An empty current path is passed because the folder path is already
                        // relative to the root.
                        CreateFoldersFromPath(folderPath, "", result, createdFolders);
                    }
                }
            }
        }

        /// <summary>
        /// Creates folder entries from a file path (folder part only).
        /// </summary>
        private void CreateFoldersFromPath(string folderPath, string currentPath, UnifiedEnumerationResult result, HashSet<string> createdFolders)
        {
            // An empty path adds no folders.
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            // Splits on either slash and drops empty segments, so doubled separators add no empty
            // folder names.
            var pathParts = folderPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            var currentFolderPath = "";

            // Each prefix of the path gets its own entry, e.g. "B/C" yields "B" and then "B/C", so
            // every ancestor exists.
            foreach (var part in pathParts)
            {
                currentFolderPath = string.IsNullOrEmpty(currentFolderPath)
                    ? part
                    : currentFolderPath + "/" + part;

                // Check if this folder (or any parent) is already in our enumeration root
                // The folder could be a top-level folder or a child of one
                var relativePath = currentFolderPath;
                // Only active when a current path is given; it strips that prefix and skips the
                // current path itself.
                if (!string.IsNullOrEmpty(currentPath) && currentFolderPath.StartsWith(currentPath, StringComparison.OrdinalIgnoreCase))
                {
                    // Strip the current path to make it relative
                    relativePath = currentFolderPath.Substring(currentPath.Length).TrimStart('/');
                    if (string.IsNullOrEmpty(relativePath))
                    {
                        continue; // This is the current path itself
                    }
                }

                // The lower-cased full path is both the dedupe key and the folder id.
                var normalizedPath = currentFolderPath.ToLowerInvariant();

                // Check duplicates by path case-insensitively
                var folderExists = createdFolders.Contains(normalizedPath) ||
                    result.Folders.Any(f => f.RelativePath?.Equals(relativePath, StringComparison.OrdinalIgnoreCase) == true);

                // A folder is skipped if this call already created it or the result already holds
                // a folder with the same relative path, ignoring case, from any earlier source;
                // the second check scans the whole folder list for each part.
                if (!folderExists)
                {
                    // Built folders have no parent id and no rollup time.
                    var folder = new EnumeratedFolder
                    {
                        // The lowercase normalized path serves as an arbitrary id since paths are
                        // case insensitive and search results carry no folder ids.
                        Id = normalizedPath,
                        CleanId = normalizedPath,
                        Name = part,
                        RelativePath = relativePath,
                        ParentId = null
                    };
                    result.Folders.Add(folder);
                    // Recorded so later files in the same folder do not add it again.
                    createdFolders.Add(normalizedPath);
                }
            }
        }

        /// <summary>
        /// Collects pathInProject for file items, keyed by item id; items with no id are left out
        /// and get no path.
        /// </summary>
        private IDictionary<string, string> getPathInProjectBulk(string projectId, List<ContentsItem> items)
        {
            var result = new Dictionary<string, string>();
            if (items == null || items.Count == 0)
            {
                return result;
            }

            // Files without an id are excluded, since the command needs one resource id per item.
            var fileItems = items.Where(i => i.Type == ContentsItemType.File && !string.IsNullOrEmpty(i.Id)).ToList();
            if (fileItems.Count == 0)
            {
                return result;
            }

            // Batch into groups of 50 (API limit)
            const int batchSize = 50;
            // Sends one command per 50 files, e.g. 120 files give batches of 50, 50 and 20.
            for (int i = 0; i < fileItems.Count; i += batchSize)
            {
                var batch = fileItems.Skip(i).Take(batchSize).ToList();
                var batchResult = GetPathInProjectBatch(projectId, batch);
                foreach (var kvp in batchResult)
                {
                    // Batches are merged into one map; a failed batch adds nothing, so its files
                    // fall back to an empty folder path.
                    result[kvp.Key] = kvp.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets path in project for multiple items using the ListItems command.
        /// </summary>
        private IDictionary<string, string> GetPathInProjectBatch(string projectId, List<ContentsItem> items)
        {
            // Any failure returns this empty map, leaving every item in the batch without a path.
            var result = new Dictionary<string, string>();

            try
            {
                var accessToken = _getAccessToken();

                // Build the command payload with multiple resources
                var commandPayload = BuildListItemsCommandRequest(items);
                // The anonymous request object is serialized by Json.NET with its property names
                // as written.
                var payload = JsonConvert.SerializeObject(commandPayload);

                var endpoint = $"/data/v1/projects/{projectId}/commands";
                IRestResponse response = null;
                // The command is POSTed with the JSON:API media type.
                var success = _reqRespHelper.SendPostRequest(endpoint, accessToken, payload, "application/vnd.api+json", ref response);

                if (success)
                {
                    // The response is matched by item id, not by request order.
                    return ParsePathInProjectResponse(response.Content, items);
                }
                else
                {
                    _log?.Warn($"Failed to get path in project for batch: HTTP {(int)response.StatusCode}: {response.StatusDescription}");
                }
            }
            catch (Exception ex)
            {
                _log?.Error($"Error getting path in project for batch: {ex.Message}", ex);
            }

            return result;
        }

        /// <summary>
        /// Builds the ListItems command request payload for multiple items.
        /// </summary>
        private object BuildListItemsCommandRequest(List<ContentsItem> items)
        {
            // Each item becomes one resource reference of type "items" carrying its raw id.
            var resources = items.Select(item => new
            {
                type = "items",
                id = item.Id
            }).ToArray();

            // The body asks the ListItems command to include each item's pathInProject in the
            // resources it returns.
            return new
            {
                jsonapi = new { version = "1.0" },
                data = new
                {
                    type = "commands",
                    attributes = new
                    {
                        extension = new
                        {
                            type = "commands:autodesk.core:ListItems",
                            version = "1.1.0",
                            data = new
                            {
                                includePathInProject = true
                            }
                        }
                    },
                    relationships = new
                    {
                        resources = new
                        {
                            data = resources
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Parses the ListItems command response to extract paths for all items.
        /// </summary>
        private IDictionary<string, string> ParsePathInProjectResponse(string content, List<ContentsItem> requestedItems)
        {
            // Reads pathInProject from each returned resource; any failure yields an empty or
            // partial map instead of an exception.
            var result = new Dictionary<string, string>();

            try
            {
                var json = JsonConvert.DeserializeObject<JObject>(content);
                if (json == null)
                {
                    _log?.Warn("Failed to parse ListItems command response");
                    return result;
                }

                // Check that the command succeeded
                var commandStatus = json["data"]?["attributes"]?["status"]?.ToString();
                // Only a status of exactly "complete" is accepted; any other status, or none,
                // gives an empty map.
                if (commandStatus != "complete")
                {
                    _log?.Warn($"ListItems command not complete, status: {commandStatus}");
                    return result;
                }

                // Extract pathInProject from each resource in the response
                var data = json["data"]?["relationships"]?["resources"]?["data"] as JArray;
                // A missing or non-array resources list leaves the map empty.
                if (data != null)
                {
                    foreach (var resource in data)
                    {
                        var itemId = resource["id"]?.ToString();
                        var pathInProject = resource["meta"]?["attributes"]?["pathInProject"]?.ToString();

                        // Resources without an id or a path are skipped, so those files get no
                        // path.
                        if (!string.IsNullOrEmpty(itemId) && !string.IsNullOrEmpty(pathInProject))
                        {
                            result[itemId] = pathInProject;
                            _log?.Debug($"Retrieved path for {itemId}: {pathInProject}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.Error($"Error parsing path in project response: {ex.Message}", ex);
            }

            return result;
        }

        /// <summary>
        /// Reads only the page estimate from the probe response; Success stays true unless the JSON
        /// is null or parsing throws.
        /// </summary>
        private SearchPaginationResponse ParseSearchPaginationResponse(string content, string initialUrl)
        {
            var response = new SearchPaginationResponse
            {
                Success = true
            };

            try
            {
                var json = JsonConvert.DeserializeObject<JObject>(content);
                if (json == null)
                {
                    response.Success = false;
                    response.ErrorMessage = "Failed to parse JSON response";
                    return response;
                }

                // Check approximateNumberOfPages
                var meta = json["meta"];
                // A missing meta block or estimate leaves ProjectedPages 0 and TooManyPages false,
                // so search proceeds.
                if (meta != null)
                {
                    var approxPages = meta["approximateNumberOfPages"];
                    if (approxPages != null)
                    {
                        // A value that does not parse leaves 0; e.g. "50" gives 50, more than 49,
                        // so TooManyPages, while "49" does not.
                        long.TryParse(approxPages.ToString(), out long pages);
                        response.ProjectedPages = pages;
                        response.TooManyPages = pages > 49;
                    }
                }

                // The probe URL is handed back as the first page to request.
                response.InitialPageUrl = initialUrl;
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.ErrorMessage = $"Parse error: {ex.Message}";
            }

            return response;
        }

        /// <summary>
        /// Parses one search page: version entries in data become file items, and included entries
        /// supply each version's item.
        /// </summary>
        private ContentsApiResponse ParseSearchResponse(string content)
        {
            var response = new ContentsApiResponse
            {
                Success = true,
                Items = new List<ContentsItem>()
            };

            try
            {
                var json = JsonConvert.DeserializeObject<JObject>(content);
                if (json == null)
                {
                    response.Success = false;
                    response.ErrorMessage = "Failed to parse JSON response";
                    return response;
                }

                // Extract pagination link
                response.NextPageUrl = GetNextPageUrl(json);

                // Extract items - search API returns version data directly
                var data = (JArray)json["data"];
                // A non-array value for included makes the cast throw and fails the page.
                var included = (JArray)json["included"];

                if (data == null)
                {
                    return response;
                }

                // Build lookup for included items (shared folder IDs/metadata) keyed by id
                var includedLookup = new Dictionary<string, JObject>();
                // Builds an id lookup for the included entries; a repeated id keeps the last
                // entry, and a non-object entry throws and fails the page.
                if (included != null)
                {
                    foreach (var includedItem in included)
                    {
                        var id = includedItem["id"]?.ToString();
                        if (!string.IsNullOrEmpty(id))
                        {
                            includedLookup[id] = (JObject)includedItem;
                        }
                    }
                }

                // Process primary version data
                foreach (JObject versionItem in data)
                {
                    // Null comes back for non-version, deleted and FDX entries, which are dropped.
                    var item = ParseSearchVersionItem(versionItem, includedLookup);
                    if (item != null)
                    {
                        response.Items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.ErrorMessage = $"Parse error: {ex.Message}";
            }

            return response;
        }

        private ContentsItem ParseSearchVersionItem(JObject versionItem, Dictionary<string, JObject> includedLookup)
        {
            // Only entries of type "versions" become items.
            var type = versionItem["type"]?.ToString();
            if (type != "versions")
            {
                return null;
            }

            // Skip deleted items
            var extensionType = versionItem["attributes"]?["extension"]?["type"]?.ToString();
            // The deleted check looks for "Deleted" in the extension type, case-sensitive.
            if (!string.IsNullOrEmpty(extensionType) && extensionType.Contains("Deleted"))
            {
                _log?.Debug($"Skipping deleted item: {versionItem["attributes"]?["displayName"]?.ToString()}");
                return null;
            }

            // Skip FDX/Data Exchange files - mimeType is "application/vnd.autodesk.fdx"
            var mimeType = versionItem["attributes"]?["mimeType"]?.ToString();
            // FDX is recognised on the version by MIME type or version extension type.
            if (IsFDXFile(mimeType, extensionType))
            {
                _log?.Debug($"Skipping FDX/Data Exchange file: {versionItem["attributes"]?["displayName"]?.ToString()}");
                return null;
            }

            // The item id comes from the version's item relationship and may be null; such items
            // get no path lookup and appear under an empty folder path.
            var itemId = versionItem["relationships"]?["item"]?["data"]?["id"]?.ToString();

            // Look up the associated item (root item with proper name and parent info) from included using the id
            JObject associatedItem = null;
            // The associated item is optional; without it the name comes from the version only and
            // the parent folder id is null.
            if (!string.IsNullOrEmpty(itemId) && includedLookup.TryGetValue(itemId, out associatedItem))
            {
                var itemExtensionType = associatedItem["attributes"]?["extension"]?["type"]?.ToString();
                if (!string.IsNullOrEmpty(itemExtensionType) &&
                    itemExtensionType.Equals("items:autodesk.bim360:FDX", StringComparison.OrdinalIgnoreCase))
                {
                    _log?.Debug($"Skipping FDX/Data Exchange item: {associatedItem["attributes"]?["displayName"]?.ToString()}");
                    return null;
                }
            }

            // The name picks between the version and the associated item and avoids GUID-like
            // names where it can.
            var name = GetBestDisplayName(versionItem, associatedItem);
            var folderId = associatedItem?["relationships"]?["parent"]?["data"]?["id"]?.ToString();

            // CleanId is derived by the helper from the item id, while Id and Urn keep the raw
            // item id.
            var cleanItemId = BIM360JSONHelper.removeExtraUrn(itemId);

            // Use versionItem relationships.item.data.id as the item ID
            return new ContentsItem
            {
                Type = ContentsItemType.File,
                Id = itemId,
                CleanId = cleanItemId,
                Name = name,
                Size = GetSizeFromVersion(versionItem),
                Version = GetVersionNumber(versionItem),
                VersionId = versionItem["id"]?.ToString(),
                ModifiedAt = ParseDateTime(versionItem["attributes"]?["lastModifiedTime"]?.ToString()),
                CreatedAt = ParseDateTime(versionItem["attributes"]?["createTime"]?.ToString()),
                MimeType = mimeType,
                StorageLocation = GetStorageLocation(versionItem),
                Urn = itemId,
                ParentFolderId = folderId
                // FolderPath will be populated in batch via pathInProject API in ProcessSearchItems
            };
        }

        /// <summary>
        /// Checks if a string is in GUID format (8-4-4-4-12 hex characters).
        /// </summary>
        private bool IsGuidFormat(string input)
        {
            // Null or empty input is not a GUID.
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            // GUID format: 8-4-4-4-12 hex characters = 36 characters total
            if (input.Length != 36)
            {
                // 8-4-4-4-12 groups plus four hyphens make 36 characters.
                return false;
            }

            // Check format: 8-4-4-4-12
            if (input[8] != '-' || input[13] != '-' || input[18] != '-' || input[23] != '-')
            {
                // Hyphens must sit exactly at positions 8, 13, 18 and 23.
                return false;
            }

            // Check hex characters in specific positions to avoid redundant condition
            for (int i = 0; i < input.Length; i++)
            {
                // Skip hyphen positions
                if (i == 8 || i == 13 || i == 18 || i == 23)
                {
                    continue;
                }

                char c = input[i];
                // Every other character must be a hex digit, in either case; e.g. "0f3a..." passes
                // while any letter after "f" fails.
                if ((c < '0' || c > '9') && (c < 'a' || c > 'f') && (c < 'A' || c > 'F'))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if a path contains any folder names that are in GUID format.
        /// </summary>
        private bool PathContainsGuid(string path)
        {
            // An empty or null path contains no GUID segment.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Splits on either slash; a single segment in strict GUID form is enough to return
            // true.
            var parts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                if (IsGuidFormat(part))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if an item is an FDX/Data Exchange file (imported neutral format) that should be ignored by model derivatives.
        /// These files have mimeType: "application/vnd.autodesk.fdx"
        /// </summary>
        private bool IsFDXFile(string mimeType, string extensionType)
        {
            // Either the FDX MIME type or the FDX version extension type marks the file, each
            // compared ignoring case.
            if (!string.IsNullOrEmpty(mimeType) &&
                mimeType.Equals("application/vnd.autodesk.fdx", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Also check extension type for BIM360 FDX files
            if (!string.IsNullOrEmpty(extensionType) &&
                extensionType.Equals("versions:autodesk.bim360:FDX", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines the best display name for an item by checking multiple sources.
        /// Priority: attributes.displayName > attributes.name > extension.data.originalName (for deleted files)
        /// Also handles cases where displayName/name might be GUIDs (for renamed files)
        /// </summary>
        private string GetBestDisplayName(JObject versionItem, JObject associatedItem)
        {
            // First priority: check displayName on version attributes
            var displayName = versionItem["attributes"]?["displayName"]?.ToString();
            // A GUID-looking version displayName is passed over so that the associated item's
            // displayName can be used instead.
            if (!string.IsNullOrEmpty(displayName) && !IsGuidLikeName(displayName))
            {
                return displayName;
            }

            // Second priority: check associated item displayName
            var itemDisplayName = associatedItem?["attributes"]?["displayName"]?.ToString();
            // The associated item's displayName is used even if it looks like a GUID.
            if (!string.IsNullOrEmpty(itemDisplayName))
            {
                return itemDisplayName;
            }

            // Third priority: check name attribute (may be GUID for renamed files)
            var name = versionItem["attributes"]?["name"]?.ToString();
            // The version's name is used only if it does not look like a GUID.
            if (!string.IsNullOrEmpty(name) && !IsGuidLikeName(name))
            {
                return name;
            }

            // Fourth priority: for deleted files, check extension.data.originalName
            var originalName = versionItem["attributes"]?["extension"]?["data"]?["originalName"]?.ToString();
            // Failing all four sources, the code returns the GUID-like displayName or name anyway;
            // an empty displayName is returned as empty, and "Unknown" appears only when both are
            // null.
            if (!string.IsNullOrEmpty(originalName))
            {
                return originalName;
            }

            // Fallback: return the original name (may be empty)
            return displayName ?? name ?? "Unknown";
        }

        /// <summary>
        /// Checks if a name looks like a GUID (for renamed folders/files that display as GUID).
        /// </summary>
        private bool IsGuidLikeName(string name)
        {
            // GUID-like names are 30+ chars and only alphanumeric with hyphens
            if (name.Length >= 30 && name.Contains("-"))
            {
                // Looser than IsGuidFormat: at least 30 characters, a hyphen, and only letters,
                // digits and hyphens; e.g. "Level-1-Floor-Plan-Architectural-Rev" has 36
                // characters and counts as GUID-like.
                return name.All(c => char.IsLetterOrDigit(c) || c == '-');
            }
            return false;
        }

        private enum ContentsItemType
        {
            /// <summary>
            /// Only these two kinds are produced by the parsers, and both enumeration paths branch
            /// on them.
            /// </summary>
            File, Folder
        }

        /// <summary>
        /// Status of a search enumeration attempt.
        /// </summary>
        internal enum SearchResultStatus
        {
            /// <summary>
            /// Search was not tried; EnumerateItems then uses contents recursion.
            /// </summary>
            None,
            /// <summary>
            /// All pages were read and processed into the result.
            /// </summary>
            Success,
            /// <summary>
            /// The estimate or the page cap was exceeded; EnumerateItems then uses contents
            /// recursion for the folder.
            /// </summary>
            TooManyPages,
            /// <summary>
            /// An error was recorded; EnumerateItems throws, which ends the whole enumeration.
            /// </summary>
            Failure
        }
    }
}
