using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Counts the requests sent to the service, and the failed ones by status and resource, for
    /// the analytics summary.
    /// </summary>
    public class RequestCounter
    {
        private int _numRequests;
        private readonly ConcurrentDictionary<string, int> _errorRequests = new ConcurrentDictionary<string, int>();

        internal void Add(string method, string resource, int statusCode)
        {
            Interlocked.Increment(ref _numRequests);
            if (statusCode < 200 || statusCode > 299)
            {
                // The query is left out so that pages of one call count together.
                var path = resource?.Split('?')[0];
                _errorRequests.AddOrUpdate($"{statusCode} {method} {path}", 1, (k, v) => v + 1);
            }
        }

        public int NumRequests() => _numRequests;

        public void Reset()
        {
            Interlocked.Exchange(ref _numRequests, 0);
            _errorRequests.Clear();
        }

        /// <summary>
        /// One line per failed call: "status method resource = count".
        /// </summary>
        public string GetErrorRequests()
        {
            return string.Join(System.Environment.NewLine, _errorRequests.OrderBy(x => x.Key).Select(x => $"{x.Key} = {x.Value}"));
        }
    }
}
