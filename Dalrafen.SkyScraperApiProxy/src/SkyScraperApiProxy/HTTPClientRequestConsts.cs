/*
 * Shared settings for HTTP requests to the API: retry and timeout values, status codes the client
 * reacts to, a page size, a JSON:API content type, a connection limit, signed-URL lifetimes, a
 * base address and a chunk size.
 */
namespace Dalrafen.SkyScraperApiProxy
{
    internal static class HTTPClientRequestConsts
    {
        public const int defaultRetryInSeconds = 15;
        public const int defaultTimeout = 100000;
        public const int secondTryTimeout = 300000;
        public const int HTTPStatusCode429 = 429;
        /// <summary>
        /// 403 is the standard HTTP Forbidden status, named here for expired URLs.
        /// </summary>
        public const int HTTPStatusCodeURLExpired = 403;

        public const int PageLimitForPagination = 200;

        internal const string JsonContentType = "application/vnd.api+json";
        public const int MAX_REFRESH_RETRY = 2;
        /// <summary>
        /// Equals int.MaxValue.
        /// </summary>
        public const int DEFAULT_CONNECTION_LIMIT = 2147483647;



        public const int maxRetryBeforeSwitchScanMechanism = 2;
        public const int defaultToggleScanMechanismInMinutes = 4;

        internal static object SignedUploadMinutesExpiration = 60;

        public const int SignedDownloadMinutesExpiration = 60;

        public const string AutodeskClientURL = "https://developer.api.autodesk.com";
        public const int DEFAULTMAXCHUNK_L = 4000000;
    }
}
