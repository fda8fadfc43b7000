using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TaskActionAPI;

namespace TaskActions.Helpers
{
    /// <summary>
    /// Retries of service calls that may fail for a while (rate limits, gateway errors).
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// Runs the operation up to maxAttempts times while it throws one of the given exception
        /// types, waiting retryInterval between tries (a RateLimitException's DelaySeconds when the
        /// service gave one). Other exceptions, and the last failure, reach the caller.
        /// </summary>
        public static void RetryOnException(Logging logging, int maxAttempts, TimeSpan retryInterval, Action operation, List<Type> retryOnExceptions)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    operation();
                    return;
                }
                catch (Exception ex) when (attempt < maxAttempts && retryOnExceptions.Any(t => t.IsInstanceOfType(ex)))
                {
                    var wait = retryInterval;
                    var rateLimit = ex as RateLimitException;
                    if (rateLimit != null && rateLimit.DelaySeconds > 0)
                        wait = TimeSpan.FromSeconds(rateLimit.DelaySeconds);

                    logging?.Add($"Attempt {attempt} of {maxAttempts} failed ({ex.GetType().Name}: {ex.Message}); retrying in {wait.TotalSeconds} seconds", false);
                    Thread.Sleep(wait);
                }
            }
        }
    }
}
