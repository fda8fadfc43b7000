/*
 * Carries data for signed-URL storage uploads: a record of a completed upload with empty-string
 * and zero defaults, download info that starts out marked as an error with size -1, and upload
 * info holding an upload key, expiry times and a list of part URLs.
 */
using System;
using System.Collections.Generic;

namespace Dalrafen.SkyScraperApiProxy
{
    internal class SignedS3CompletedUpload
    {
        public string bucketKey { get; set; } = "";

        public string objectId { get; set; } = "";

        public string objectKey { get; set; } = "";

        public long size { get; set; } = 0;

        public string contentType { get; set; } = "";

        public string location { get; set; } = "";

    }

    public class SignedS3UrlInfo
    {
        /// <summary>
        /// Until filled in, Size -1 and Status "error" mark the instance as not yet valid; Url and
        /// Sha1 remain null.
        /// </summary>
        public SignedS3UrlInfo()
        {
            Size = -1;
            Status = "error";
            Params = null;
            Urls = null;
        }

        public long Size { get; internal set; }

        public string Url { get; internal set; }

        public string Sha1 { get; internal set; }

        public string Status { get; internal set; }

        public IDictionary<string, string> Params { get; internal set; }

        public IDictionary<string, string> Urls { get; internal set; }

    }

    public class SignedS3UrlUploadInfo
    {
        internal SignedS3UrlUploadInfo()
        {
            Urls = null;
            UploadKey = "";
        }

        /// <summary>
        /// True only for a non-null list with at least one URL.
        /// </summary>
        private bool IsChunking
        {
            get
            {
                if (Urls == null)
                    return false;
                return Urls.Count > 0;
            }
        }

        public string UploadKey { get; internal set; }

        public DateTime UploadExpiration { get; internal set; }

        public DateTime UrlExpiration { get; internal set; }

        public IList<string> Urls { get; internal set; }

        /// <summary>
        /// Urls must be set before this is called with a non-null log, because its Count is read; a
        /// null log makes the call do nothing.
        /// </summary>
        internal void output(Action<dynamic> log)
        {
            if (null != log) log("Upload INFO: " + UploadKey);
            if (null != log) log(string.Format("=> UploadExp: {0}", UploadExpiration));
            if (null != log) log(string.Format("=> URLExp: {0}", UrlExpiration));
            if (null != log) log(string.Format("=> Url Count: {0}", Urls.Count));
        }
    }
}
