using System.Linq;
using System.Runtime.Caching;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// The application's one in-process cache of view data; writes that bypass the data context
    /// drop the entries they make stale.
    /// </summary>
    public sealed class DalrafenMemoryCache
    {
        private static readonly DalrafenMemoryCache _instance = new DalrafenMemoryCache();
        private readonly MemoryCache _cache = new MemoryCache("DalrafenMemoryCache");

        private DalrafenMemoryCache()
        {
        }

        public static DalrafenMemoryCache Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Removes every entry whose key starts with the given text, e.g. all users' entries of one view.
        /// </summary>
        public void DeleteItemsWithPartialKey(string partialKey)
        {
            foreach (string key in _cache.Select(item => item.Key).Where(key => key.StartsWith(partialKey)).ToList())
            {
                _cache.Remove(key);
            }
        }
    }
}
