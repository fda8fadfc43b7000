/*
 * Runs a delegate until it succeeds, waiting with doubling delays between failed attempts and
 * rethrowing the last exception once the attempt limit is reached; messages go to an optional
 * callback.
 */
using log4net;
using System;
using System.Threading.Tasks;

namespace Telsavia.Tasks.Helpers
{
    class RetryHelper
    {
        internal static TResult RetryOnException<TResult>(Func<TResult> operation, int maxRetries = 3, int initialWaitMilliseconds = 1000, Action<string, bool> log = null)
        {
            int retryCount = 0;
            TResult result;

            while (true)
            {
                try
                {
                    if (retryCount > 0                                   )
                    {
                        log?.Invoke($"Retry attempt {retryCount} for operation", false);
                    }
                    // retryCount is raised before each call, so it holds the number of the attempt
                    // in progress, and maxRetries counts all attempts, the first included.
                    retryCount++;
                    result = operation();
                    break; // Success, exit the loop
                }
                catch (Exception ex)
                {
                    if (log != null)
                    {
                        log($"Exception of type {ex.GetType()} caught: {ex.Message}", false);
                    }

                    // Exponential backoff
                    int waitTime = Math.Min(initialWaitMilliseconds * (int)Math.Pow(2, retryCount - 1), 60000); // 1 second, 2 second, 4 second, etc., max 1 minute

                    // With the defaults, attempt 1 fails and waits 1000 ms, and attempt 2 waits
                    // 2000 ms. Attempt 3 then rethrows at once through throw;, which keeps the
                    // original stack trace.
                    if (retryCount == maxRetries)
                    {
                        if (log != null)
                        {
                            log("Maximum retry attempts!", false);
                        }
                        throw;
                    }

                    if (log != null)
                    {
                        log($"Retrying in {waitTime} milliseconds...", false);
                    }

                    System.Threading.Tasks.Task.Delay(waitTime).Wait(); // Blocking wait
                }
            }

            return result;
        }
    }
}
