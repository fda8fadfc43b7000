/*
 * Keeps ForgeFolder records in memory under two thread-safe maps: one keyed by folder id, one
 * keyed by upper-cased name plus parent id. AddWithParent fills both maps, while Add fills only
 * the id map, so a folder stored through Add cannot be found by name. Both lookups return null on
 * a miss.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Dalrafen.SkyScraperApiProxy;
using log4net;

namespace Dalrafen.SkyScraperMonitor.Cache;

internal class FolderIdCache
{
    private readonly static ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    private ConcurrentDictionary<string, ForgeFolder> _folderIdToInfo = new ConcurrentDictionary<string, ForgeFolder>();
    private ConcurrentDictionary<string, ForgeFolder> _nameAndParentToInfo = new ConcurrentDictionary<string, ForgeFolder>();

    public FolderIdCache()
    {
    }

    public ForgeFolder GetByNameAndParentId(string name, string parentId)
    {
        if (_nameAndParentToInfo.TryGetValue(getKey(name, parentId), out var folder))
        {
            _log.Info("Found FolderIdCache by name parent: " + name + " " + parentId + " - " + folder.Name);
            return folder;
        }
        return null;
    }
    public ForgeFolder GetById(string id)
    {
        if (_folderIdToInfo.TryGetValue(id, out var folder))
        {
            _log.Info("Found FolderIdCache by Id: " + id + " - " + folder.Name);
            return folder;
        }
        return null;
    }
    /// <summary>
    /// TryAdd keeps the first entry stored under a key, so a later add with the same key is ignored
    /// but still returns true.
    /// </summary>
    public bool AddWithParent(string id, string parentId, ForgeFolder details)
    {
        _nameAndParentToInfo.TryAdd(getKey(details.Name, parentId), details);
        _folderIdToInfo.TryAdd(id, details);
        return true;
    }
    public bool Add(string id, ForgeFolder details)
    {
        _folderIdToInfo.TryAdd(id, details);
        return true;
    }

    /// <summary>
    /// The name is upper-cased, so "Docs" and "DOCS" under parent "p1" both give the key
    /// "DOCS__p1".
    /// </summary>
    private string getKey(string name, string parentId)
    {
        return name.ToUpper() + "__" + parentId;
    }

}
