using System;
using System.Net;

namespace TaskActionAPI
{
    /// <summary>The service asked to slow down (HTTP 429 and the like); retry after DelaySeconds.</summary>
    public class RateLimitException : Exception
    {
        public RateLimitException(string message) : base(message)
        {
        }

        /// <summary>The service's Retry-After in seconds; 0 when it gave none.</summary>
        public int DelaySeconds { get; set; }
    }

    /// <summary>A transient failure (gateway errors, broken connections) worth another try.</summary>
    public class RetryableRESTException : Exception
    {
        public RetryableRESTException(string message) : base(message)
        {
        }

        public RetryableRESTException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public HttpStatusCode Code { get; set; }
    }

    /// <summary>The token's daily call quota is used up; retrying today is pointless.</summary>
    public class RESTTooManyDailyCallsException : Exception
    {
        public RESTTooManyDailyCallsException(string message) : base(message)
        {
        }
    }
}
