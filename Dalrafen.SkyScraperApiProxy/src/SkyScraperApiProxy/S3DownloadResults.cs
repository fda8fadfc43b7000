/*
 * Result holders for a download. The base class carries a success flag, an error message and an
 * expected size, and the derived class adds the downloaded bytes. Setters are internal, so only
 * this assembly fills the results; the parameterless constructor leaves Success false.
 */
using System;

namespace Dalrafen.SkyScraperApiProxy
{
    public class S3DownloadResults
    {
        public S3DownloadResults()
        {
            this.Success = false;
        }
        public S3DownloadResults(bool success, string errMsg)
        {
            this.Success = success;
            this.ErrorMessage = errMsg;
        }

        public string ErrorMessage { get; internal set; }
        public bool Success { get; internal set; }
        public long ExpectedSize { get; internal set; }
    }
    
    public class S3DownloadBytesResults : S3DownloadResults, IDisposable
    {
        public S3DownloadBytesResults() : base()
        {
            resultBytes = null;
        }
        public S3DownloadBytesResults(bool success, string errMsg) : base(success, errMsg)
        {}
        /// <summary>
        /// Null after the parameterless constructor. Dispose has an empty body, so disposing leaves
        /// these bytes as they are.
        /// </summary>
        public byte[] resultBytes { get; internal set; }


        public void Dispose()
        {
        }
    }
}
