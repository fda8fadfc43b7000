using System;
using System.IO;

namespace TaskActions.BIM360
{
    /// <summary>
    /// Splits totalLength into fixed-size ranges of totalLength / (numberOfChunks - 1); the
    /// division truncates, so one extra short chunk covers the remainder. Example: 1000 bytes in 4
    /// chunks gives 333, 333, 333 and then 1 byte.
    /// </summary>
    internal class FileUploadInfoByteRangesUtil
    {
        long _totalLength;
        long _byteRange;
        bool _dataStillSending;
        long _bytesLeftToSend;
        long _startBytes;
        long _endBytes;

        public FileUploadInfoByteRangesUtil(long totalLength, int numberOfChunks)
        {
            // At least 2 is required, otherwise the range division is by zero or a negative
            // number.
            if (numberOfChunks <= 1)
            {
                throw new ArgumentException("Number of chunks must be greater than 1");
            }
            _totalLength = totalLength;
            _byteRange = totalLength / (numberOfChunks - 1);
            _dataStillSending = true;
            // -1 marks "not yet computed", so the first range keeps the full size.
            _bytesLeftToSend = -1;
            _startBytes = 0;
            _endBytes = _byteRange;
        }

        /// <summary>
        /// Gives the remaining bytes on the short final chunk, once SetNextIteration has set a
        /// positive remainder. The full range is kept for later SetNextIteration calls.
        /// </summary>
        internal long CurrentIterationByteRange()
        {
            if (_bytesLeftToSend < _byteRange && _bytesLeftToSend > 0)
            {
                return _bytesLeftToSend;
            }
            return _byteRange;
        }

        /// <summary>
        /// iter is the number of chunks already sent; must be called with 1, 2, 3... in order,
        /// because _startBytes accumulates.
        /// </summary>
        internal bool SetNextIteration(int iter)
        {
            //Recalculate the bytes and byte range for the last chunk
            _bytesLeftToSend = _totalLength - (_byteRange * iter);
            _startBytes += _byteRange;

            //Final loop if we have gone past number of bytes left
            if (_bytesLeftToSend < _byteRange)
            {
                _endBytes = _totalLength;
            }
            else
            {
                _endBytes += _byteRange;
            }

            // Stays true while the remainder is zero, so one extra iteration with zero bytes may
            // follow an exact split.
            _dataStillSending = _bytesLeftToSend >= 0;
            return _dataStillSending;
        }
    }

    /// <summary>
    /// Holds data needed for uploading a file. 
    /// </summary>
    public class FileUploadInfo
    {
        //Use the static method below to create
        private FileUploadInfo()
        {
        }
        /// <summary>
        /// SessionId is a string generated from the current timestamp
        /// </summary>
        public string SessionId
        {
            get
            {
                // A new value on every read, so read it once and keep it when one id is needed for
                // the whole upload.
                return "DalrafenBIM360Upload-" + DateTime.Now.Ticks.ToString();
            }
        }

        /// <summary>
        /// The object key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Stream associated with the upload. 
        /// </summary>
        public Stream InputStream { get; set; }
        /// <summary>
        /// The file length; 
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// Convenience function to create a new FileUploadInfo from a filename.
        /// </summary>
        /// <param name="key">Key for the object</param>
        /// <param name="filename">local filename</param>
        /// <returns></returns>
        public static FileUploadInfo CreateFromFile(string key, string filename)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("The specified file was not found: " + filename, filename);
            }
            var upload = new FileUploadInfo
            {
                Key = key
            };

            // FileShare.ReadWrite lets the file be opened while other processes write to it;
            // Length is taken once here. The caller owns the stream and must dispose it.
            var stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            upload.Length = stream.Length;
            upload.InputStream = stream;
            return upload;
        }

    }
    public static class StreamExtensions
    {
        public static byte[] ReadAllBytes(this Stream instream)
        {
            // MemoryStream.ToArray returns the whole buffer regardless of the current Position;
            // other streams are read only from the current Position.
            if (instream is MemoryStream)
                return ((MemoryStream)instream).ToArray();

            using (var memoryStream = new MemoryStream())
            {
                instream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }


    /// <summary>
    /// Property names are lower-case to match the JSON field names when deserialized.
    /// </summary>
    internal class SignedS3CompletedUpload
    {
        public string bucketKey { get; set; } = "";
        public string objectId { get; set; } = "";
        public string objectKey { get; set; } = "";
        public long size { get; set; }
        public string contentType { get; set; } = "";
        public string location { get; set; } = "";
    }


    /// <summary>
    /// Information about a communication for uploading large files to BIM 360
    /// </summary>
    public class SignedS3UrlUploadInfo
    {
        /*
             {
                "uploadKey": "some-long-key-returned-from-...createSignedUrl",
                "uploadExpiration": "2014-12-08T20:50:13.907Z",
                "urlExpiration": "2014-12-02T21:20:13.908Z",
                "urls": [
                  "https://fakes3.example.com/v1/s3/uploads/...",
                  "https://fakes3.example.com/v1/s3/uploads/...",
                  "https://fakes3.example.com/v1/s3/uploads/..."
                ]
            }

         */

        public SignedS3UrlUploadInfo()
        {
        }

        /// <summary>
        /// Whether this upload is doing a chunk upload (for large files that are delivered in parts) - there would be a Urls array with information if true
        /// </summary>
        private bool IsChunking
        {
            // Never read in the shown code.
            get
            {
                if (this.Urls == null) return false;
                return this.Urls.Count > 0;
            }
        }

        /// <summary>
        /// An id used to finalize the upload - use this to get the complete upload from BIM 360
        /// </summary>
        public string UploadKey { get; internal set; }
        /// <summary>
        /// Time that the upload id will expire.
        /// </summary>
        public DateTime UploadExpiration { get; internal set; }
        /// <summary>
        /// Time that the signed URLs expire
        /// </summary>
        public DateTime UrlExpiration { get; internal set; }
        /// <summary>
        /// Collection of signed URL bits for communicating the upload to BIM 360
        /// </summary>
        public System.Collections.Generic.IList<string> Urls { get; internal set; }

        internal void output(Action<object> log)
        {
            if (log != null) log("Upload INFO: " + this.UploadKey);
            if (log != null) log(string.Format("=> UploadExp: {0}", this.UploadExpiration));
            if (log != null) log(string.Format("=> URLExp: {0}", this.UrlExpiration));
            // Throws NullReferenceException when Urls was never set, although the null checks
            // above only guard log.
            if (log != null) log(string.Format("=> Url Count: {0}", this.Urls.Count));
        }
    }
}
