using System.Collections.Concurrent;
using log4net;
using Dalrafen.SkyScraperApiProxy;

namespace Dalrafen.SkyScraperMonitor.Cache
{
    /// <summary>
    /// Per-instance caches of folders and computed paths. Entries are only ever added, never
    /// replaced, so the first value stored for a key wins.
    /// </summary>
    internal class OptimizedFolderIdCache
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(OptimizedFolderIdCache));

        // Cache by folder ID (primary) - for fast ID lookups and path computation
        private readonly ConcurrentDictionary<string, ForgeFolder> _folderById =
            new ConcurrentDictionary<string, ForgeFolder>();

        // Cache by name+parentId (for GetFolderByName lookups)
        private readonly ConcurrentDictionary<string, ForgeFolder> _nameParentToId =
            new ConcurrentDictionary<string, ForgeFolder>();

        // Cache computed full paths (expensive computation - cache results)
        private readonly ConcurrentDictionary<string, string> _pathCache =
            new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Primary lookup: get folder by name within a specific parent folder
        /// </summary>
        public ForgeFolder GetByNameAndParentId(string name, string parentId)
        {
            var key = GetNameParentKey(name, parentId);
            if (_nameParentToId.TryGetValue(key, out var folder))
            {
                return folder;
            }
            return null;
        }

        /// <summary>
        /// Cache a folder by name and parent ID for future lookups
        /// </summary>
        public void CacheNameAndParentToId(string name, string parentId, ForgeFolder folder)
        {
            var key = GetNameParentKey(name, parentId);
            _nameParentToId.TryAdd(key, folder);
        }

        /// <summary>
        /// Cache a folder by its ID
        /// </summary>
        public void CacheFolderById(string folderId, ForgeFolder folder)
        {
            _folderById.TryAdd(folderId, folder);
        }

        /// <summary>
        /// Try to get cached path computation result
        /// </summary>
        public bool TryGetPath(string targetFolderId, out string cachedPath)
        {
            return _pathCache.TryGetValue(targetFolderId, out cachedPath);
        }

        /// <summary>
        /// Cache the computed path for a folder ID
        /// </summary>
        public void CachePath(string folderId, string fullPath)
        {
            // TryAdd keeps the first path stored for a folder. A later recomputation does not
            // overwrite it.
            _pathCache.TryAdd(folderId, fullPath);
        }

        /// <summary>
        /// Consistent key generation for name+parentId combinations
        /// </summary>
        private string GetNameParentKey(string name, string parentId)
        {
            // The name is upper-cased so that lookups ignore case, but the parent ID keeps its
            // case. Example: "Arch" under "f1" becomes the key "ARCH__f1".
            return $"{name?.ToUpper()}__{parentId}";
        }

        /// <summary>
        /// Calls are removed from builds where DEBUG is not defined, so this logging costs nothing
        /// in release builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void LogCacheOperation(string operation, string key, string folderName)
        {
            _log.Debug($"FolderCache {operation}: {key} -> {folderName ?? "NULL"}");
        }
    }
}
