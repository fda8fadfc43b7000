using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Runs an action again when it throws one of the listed exception types (or a type derived
    /// from one). Any other exception, and the last failure, goes to the caller.
    /// </summary>
    public static class RetryHelper
    {
        /// <summary>
        /// True for the status codes that count as a good answer (2xx).
        /// </summary>
        public static bool RetryStatusCode(int statusCode)
        {
            return statusCode >= 200 && statusCode <= 299;
        }

        /// <summary>
        /// Up to retries attempts, waiting delay between them.
        /// </summary>
        public static void RetryOnException(int retries, TimeSpan delay, Action action, List<Type> exceptionsToRetry)
        {
            retry(retries, attempt => delay, action, exceptionsToRetry);
        }

        /// <summary>
        /// Up to backoff.MaxRetries attempts, waiting longer after each failure.
        /// </summary>
        public static void RetryOnExceptionExpBackoff(ExponentialBackoff backoff, Action action, List<Type> exceptionsToRetry)
        {
            retry(backoff.MaxRetries, backoff.GetDelay, action, exceptionsToRetry);
        }

        private static void retry(int attempts, Func<int, TimeSpan> delay, Action action, List<Type> exceptionsToRetry)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex) when (attempt + 1 < attempts && exceptionsToRetry != null && exceptionsToRetry.Any(t => t.IsInstanceOfType(ex)))
                {
                    Thread.Sleep(delay(attempt));
                }
            }
        }
    }

    /// <summary>
    /// Delays that double after each attempt, up to MaxDelay.
    /// </summary>
    public class ExponentialBackoff
    {
        public ExponentialBackoff(int maxRetries, TimeSpan initialDelay, TimeSpan maxDelay)
        {
            MaxRetries = maxRetries;
            InitialDelay = initialDelay;
            MaxDelay = maxDelay;
        }

        public int MaxRetries { get; }

        public TimeSpan InitialDelay { get; }

        public TimeSpan MaxDelay { get; }

        /// <summary>
        /// Delay after the given failed attempt (0 based): 2 s, 4 s, 8 s ... at most 60 s by default.
        /// </summary>
        public TimeSpan GetDelay(int attempt)
        {
            var ms = InitialDelay.TotalMilliseconds * Math.Pow(2, attempt);
            return TimeSpan.FromMilliseconds(Math.Min(ms, MaxDelay.TotalMilliseconds));
        }

        public static ExponentialBackoff GetDefaultExponentalBackoff()
        {
            return new ExponentialBackoff(5, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(60));
        }
    }
}
