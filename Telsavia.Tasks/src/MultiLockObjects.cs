using System.Collections.Concurrent;

namespace Telsavia.Tasks
{
    public class MultiLockObjects<TKey>
    {
        public object this[TKey key]
        {
            get
            {
                // Concurrent first calls for one key may each create an object, but GetOrAdd keeps
                // one and returns it to every caller.
                return _multiLocker.GetOrAdd(key, tKey => new object());
            }
        }
        private readonly ConcurrentDictionary<TKey, object> _multiLocker = new ConcurrentDictionary<TKey, object>();
    }

}
