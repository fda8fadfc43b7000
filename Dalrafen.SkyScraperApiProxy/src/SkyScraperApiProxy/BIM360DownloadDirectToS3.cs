/*
 * Downloads a stored item through signed URLs, either to a file on disk (Download) or into a byte
 * array (DownloadBytes). Both methods get a descriptor from the signed-URL generator that holds a
 * size, a status, a single URL or a map of chunk URLs, and a SHA-1. A status other than "chunked"
 * fetches the single URL; otherwise every chunk URL is fetched in the map's enumeration order and
 * appended to one output. Each fetch runs as a lambda under RetryHelper with the default
 * exponential backoff, and each chunk attempt first cuts its output back to where that chunk
 * began. Most failures come back as result values, while ForgeForbiddenApiException is rethrown to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Dalrafen.SkyScraperMonitor.Utils;
using log4net;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Besides the injected collaborators, the only state is ExpectedSize, which every call
    /// overwrites, so concurrent calls on one instance see each other's sizes.
    /// </summary>
    public class BIM360DownloadDirectToS3
    {
        /// <summary>
        /// Used only when DownloadBytes builds its own signed-URL generator; Download receives a
        /// ready-made generator instead.
        /// </summary>
        private readonly Func<string> _getAccessToken;
        private readonly ILog _log;
        private readonly HTTPClientRequest _reqRespHelper;

        public BIM360DownloadDirectToS3(Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
        {
            _getAccessToken = getAccessToken;
            _reqRespHelper = reqRespHelper;
            _log = log;
        }

        /// <summary>
        /// Set from the descriptor size right after the zero check. In the single-URL path of
        /// DownloadBytes it is also the byte count to read: for a 3,000,000-byte item, ReadBytes
        /// asks for 3000000 bytes.
        /// </summary>
        public long ExpectedSize { get; private set; }

        /// <summary>
        /// Returns (true, "") on success, or (false, message) for timeouts, a missing chunk map and
        /// any other exception, which is logged; ForgeForbiddenApiException propagates to the
        /// caller.
        /// </summary>
        public Tuple<bool, string> Download(BIM360SignedS3UrlGenerator signedUrlGenerator, string destinationLocation, bool checkSHA, string projectScope = null)
        {
            try
            {
                var signedS3Data = signedUrlGenerator.GetSignedDownloadUrl();
                // A size of zero or less throws ApplicationException, which the general catch
                // below turns into a (false, message) result naming the file.
                if(signedS3Data.Size <= 0) { throw new ApplicationException("Unable to download document from BIM360 because the storage size is 0!"); }
                ExpectedSize = signedS3Data.Size;
                
                var downloaded = false;

                // Any status other than exactly "chunked", including null, takes the single-URL
                // path.
                if(signedS3Data.Status != "chunked")
                {
                    // Integer division, so a 1,500,000-byte item logs as 1464 KB.
                    _log.Debug("Direct-From-S3 Downloading entire file without chunking (" + signedS3Data.Size/1024 + " KB)");
                    // One attempt covers the fetch, the file write and the optional hash check, so
                    // a repeated attempt redoes all three.
                    RetryHelper.RetryOnExceptionExpBackoff(ExponentialBackoff.GetDefaultExponentalBackoff(), () =>
                    {
                        var request = (HttpWebRequest)WebRequest.Create(signedS3Data.Url);
                        var response = (HttpWebResponse)request.GetResponse();
                        var stream = response.GetResponseStream();
                        // When RetryStatusCode accepts the status, the body is written; otherwise
                        // the response is closed and an exception is chosen by status.
                        if(RetryHelper.RetryStatusCode((int)response.StatusCode))
                        {
                            // File.Create truncates any existing file, so every attempt starts
                            // from an empty file.
                            using(var fileStream = File.Create(destinationLocation))
                            {                        
                                stream.CopyTo(fileStream);
                                fileStream.Close();                                            
                            }
                            response.Close();     

                            if(checkSHA)
                            {
                                // The file is reopened after the write stream is closed, and its
                                // hash is compared by FileUtils against the descriptor SHA-1; a
                                // mismatch throws ForgeApiException inside the attempt.
                                using(var fileStream = File.OpenRead(destinationLocation))
                                { 
                                    if(!FileUtils.IsSameSHA1Hash(signedS3Data.Sha1, fileStream)){
                                        throw new ForgeApiException("File hash is not the expected value!");
                                    };
                                }
                            }
                            // The flag is set only after the write and the optional hash check
                            // succeed; if no attempt reaches this point, the final return yields
                            // the unknown-error result.
                            downloaded = true;
                        }
                        else
                        {
                            response.Close();                        
                            // Forbidden gets its own exception type so the outer catch rethrows it
                            // instead of turning it into a result.
                            if(response.StatusCode == HttpStatusCode.Forbidden)
                            {
                                throw new ForgeForbiddenApiException("Forbidden returned from Forge download signed s3 data. Check BIM360 Docs permissions.");
                            }
                            else
                            {
                                throw new ForgeApiException(string.Format("Bad Request returned from Forge download signed s3 data: Status={0}", response.StatusCode));
                            }
                        }
                    }, new List<Type> { typeof(ForgeApiException) });
                }
                else
                {
                    // A "chunked" status with a null or empty map returns a failure before any
                    // file is created.
                    if(signedS3Data.Urls == null || signedS3Data.Urls.Count <= 0)
                    {
                        _log.Warn("Chunks for s3 file download do not exist!");
                        return new Tuple<bool, string>(false,"Chunks for s3 file download do not exist!");
                    }

                    // One stream spans all chunks, so the file is their concatenation in the map's
                    // enumeration order; checkSHA is not consulted in this branch.
                    using(var outputStream = File.Create(destinationLocation))
                    {
                    
                        foreach (KeyValuePair<string,string> chunk in signedS3Data.Urls)
                        {
                            // Captured before the retry starts. After two chunks of 5,242,880
                            // bytes, chunkStart is 10,485,760, and every attempt at the third
                            // chunk first cuts the file back to that length.
                            long chunkStart = outputStream.Length;
                            RetryHelper.RetryOnExceptionExpBackoff(ExponentialBackoff.GetDefaultExponentalBackoff(), () =>
                            {
                                outputStream.SetLength(chunkStart);
                                // Logs the total item size, not the chunk size, once per attempt:
                                // 10,485,760 bytes logs as 10 MB.
                                _log.Info("Direct-From-S3 CopyTo Downloading piece(s) of file (" + (float)signedS3Data.Size/1024/1024 + " MB)");

                                var request = (HttpWebRequest)WebRequest.Create(chunk.Value);
                                var response = (HttpWebResponse)request.GetResponse();
                                if(RetryHelper.RetryStatusCode((int)response.StatusCode))
                                {
                                    var stream = response.GetResponseStream();                         
                                    // As in the in-memory path, a failed attempt here is rolled
                                    // back, so a retry overwrites any bytes a broken earlier
                                    // attempt already wrote.
                                    outputStream.Seek(chunkStart, SeekOrigin.Begin);
                                    stream.CopyTo(outputStream);
                                    response.Close();                            
                                }
                                else
                                {
                                    response.Close();                            
                                    if(response.StatusCode == HttpStatusCode.Forbidden)
                                    {
                                        throw new ForgeForbiddenApiException("Forbidden returned from Forge download signed s3 data. Check BIM360 Docs permissions.");
                                    }
                                    else
                                    {
                                        throw new ForgeApiException(string.Format("Bad Request returned from Forge download signed s3 data: Status={0}", response.StatusCode));
                                    }
                                }
                            }, new List<Type> { typeof(ForgeApiException) });
                            // Reached only after the retry helper returns for this chunk.
                            _log.Debug("The Chunk " + chunk.Key + " has been processed.");
                        }                
                    outputStream.Close();
                    // Set only after every chunk has been written.
                    downloaded = true;
                    }
                }
                return !downloaded ? new Tuple<bool, string>(false,"Unknown error downloading signed storage item.") : new Tuple<bool, string>(true,"");
            }
            catch(TimeoutException te)
            {
                // Timeouts return their message rather than being logged as uncaught errors.
                return new Tuple<bool, string>(false,"Timeout occured: " + te.Message);                
            }
            catch (ForgeForbiddenApiException)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
            catch(Exception e)
            {
                _log.Error("Uncaught error while downloading signed storage item", e);
                // Only the file-name part of the destination goes into the message.
                return new Tuple<bool, string>(false,string.Format("Error downloading {0}. {1} : {2}", Path.GetFileName(destinationLocation), e.GetType(), e.Message));
            }
        }

        /// <summary>
        /// Builds its own generator from the storage location and the injected token source, and
        /// fills an S3DownloadBytesResults; Success becomes true only at the very end, after the
        /// optional hash check.
        /// </summary>
        internal S3DownloadBytesResults DownloadBytes(string storageLocation, bool checkSHA, string projectScope = null)
        {
            S3DownloadBytesResults downloadResults = new S3DownloadBytesResults();
            try
            { 
                // Splits the location into bucket and object key, which are picked by the
                // STORAGE_POSITION indexes and passed as a tuple.
                string[] seg = BIM360Storage.GetBucketAndObjectKey(storageLocation);
                var signedS3Urlgen = new BIM360SignedS3UrlGenerator(new Tuple<string, string>(seg[(int)BIM360Storage.STORAGE_POSITION.BUCKET], 
                                                                                        seg[(int)BIM360Storage.STORAGE_POSITION.OBJECT_KEY]),
                                                                                        projectScope,
                                                                                        _getAccessToken,
                                                                                        _reqRespHelper,
                                                                                        _log);
                var signedS3Data = signedS3Urlgen.GetSignedDownloadUrl();
                // As in Download, a non-positive size throws, and the general catch turns it into
                // an error message on the result.
                if(signedS3Data.Size <= 0) { throw new ApplicationException("Unable to download document from BIM360 because the storage size is 0!"); }
                ExpectedSize = signedS3Data.Size;
                
                var downloaded = false;

                if (signedS3Data.Status != "chunked")
                {
                    _log.Debug("Direct-From-S3 Downloading entire file without chunking (" + signedS3Data.Size / 1024 + " KB)");
                    RetryHelper.RetryOnExceptionExpBackoff(ExponentialBackoff.GetDefaultExponentalBackoff(), () =>
                    {
                        var request = (HttpWebRequest)WebRequest.Create(signedS3Data.Url);
                        var response = (HttpWebResponse)request.GetResponse();
                        var stream = response.GetResponseStream();
                        // Here the failure case is handled first, so a rejected status throws
                        // before the body is read.
                        if(!RetryHelper.RetryStatusCode((int)response.StatusCode))
                        {
                            response.Close();                            
                            if (response.StatusCode == HttpStatusCode.Forbidden)
                            {
                                throw new ForgeForbiddenApiException("BYTES TRANSFER: Forbidden returned from Forge download signed s3 data. Check BIM360 Docs permissions. Url = " + signedS3Data.Url + " ");
                            }
                            else
                            {   
                                throw new ForgeApiException(string.Format("BYTES TRANSFER: Bad Request returned from Forge download signed s3 data: Status={0}. Url = {1}", response.StatusCode, signedS3Data.Url));
                            }
                        }

                        // Reads exactly ExpectedSize bytes, so this path only handles sizes that
                        // fit in an int; ReadBytes returns fewer bytes if the stream ends early.
                        using(var memoryReader = new BinaryReader(stream))
                        {
                            downloadResults.resultBytes = memoryReader.ReadBytes((int)ExpectedSize);
                        }
                        response.Close();     
                        // This flag is set inside the attempt, so it stays false if no attempt
                        // gets this far.
                        downloaded = true;

                    }, new List<Type> { typeof(ForgeApiException) });
                }
                else
                {
                    // An empty or null map returns at once with only ErrorMessage set and Success
                    // left at its default.
                    if (signedS3Data.Urls == null || signedS3Data.Urls.Count <= 0)
                    {
                        _log.Warn("Chunks for s3 file download do not exist!");
                        downloadResults.ErrorMessage = "Chunks for s3 file download do not exist!";
                        return downloadResults;
                    }

                    // All chunks accumulate in one MemoryStream, so the whole item is held in
                    // memory.
                    var chunkBuffer = new MemoryStream();
                    _log.Info($"BYTE Direct-From-S3 Downloading {signedS3Data.Urls.Count} piece(s) of file (" + (float)signedS3Data.Size/1024/1024 + " MB)");
                    foreach (KeyValuePair<string,string> chunk in signedS3Data.Urls)
                    {
                        _log.Debug("BYTES Direct-From-S3 Downloading " + chunk.Key + " piece of file: " + chunk.Value);
                        // Same rollback point as in Download, taken before the retry so every
                        // attempt rewrites this chunk from its start.
                        long chunkStart = chunkBuffer.Length;
                        RetryHelper.RetryOnExceptionExpBackoff(ExponentialBackoff.GetDefaultExponentalBackoff(), () =>
                        {
                            chunkBuffer.SetLength(chunkStart);
                            var request = (HttpWebRequest)WebRequest.Create(chunk.Value);
                            var response = (HttpWebResponse)request.GetResponse();
                            if(!RetryHelper.RetryStatusCode((int)response.StatusCode))
                            {
                                response.Close();
                                if (response.StatusCode == HttpStatusCode.Forbidden)
                                {
                                    throw new ForgeForbiddenApiException("BYTES TRANSFER: Forbidden returned from Forge download signed s3 data. Check BIM360 Docs permissions. " + chunk.Key + " Url = " + chunk.Value);
                                }
                                else
                                {
                                    throw new ForgeApiException(string.Format("BYTES TRANSFER: Bad Request returned from Forge download signed s3 data: Status={0}. {1} Url = {2}", response.StatusCode, chunk.Key, chunk.Value));
                                }                                
                            }

                            var stream = response.GetResponseStream();
                            chunkBuffer.Seek(chunkStart, SeekOrigin.Begin);
                            stream.CopyTo(chunkBuffer);
                            response.Close();                            

                        }, new List<Type> { typeof(ForgeApiException) });
                        _log.Debug("The Chunk " + chunk.Key + " has been processed.");
                        // Set once per processed chunk, so any non-empty map leaves it true once
                        // the loop completes.
                        downloaded = true;
                    }
                    // ToArray copies the buffer into a new array of exactly the written length.
                    downloadResults.resultBytes = chunkBuffer.ToArray();
                }
                if (downloaded == false)
                {
                    downloadResults.ErrorMessage = "Unknown error downloading signed storage item.";
                    return downloadResults;
                }

                // The check runs only when it is requested and the descriptor carries a non-empty
                // hash.
                if (checkSHA == true && !string.IsNullOrEmpty(signedS3Data.Sha1))
                {
                    try
                    {
                        using (var sha1provider = new SHA1CryptoServiceProvider())
                        {
                            // The hash is rendered as lowercase hex without dashes: bytes AB 0C
                            // become "AB-0C", then "ab0c". The comparison with the descriptor hash
                            // is an ordinal string match, so it matches only if the descriptor
                            // gives the same lowercase form.
                            string fileSha1 = BitConverter.ToString(sha1provider.ComputeHash(downloadResults.resultBytes)).Replace("-", "").ToLower();
                            if (signedS3Data.Sha1 != fileSha1)
                            {
                                throw new ForgeApiException("File hash is not the expected value!");
                            }
                        }
                    }
                    catch (Exception exsha) when (!(exsha is ForgeApiException))
                    {
                        _log.Warn("unable to check SHA1 hash: " + exsha.Message);
                    }
                }

                downloadResults.Success = true;
                return downloadResults;
            }
            catch(TimeoutException te)
            {
                downloadResults.ErrorMessage = "Timeout occured: " + te.Message;
                return downloadResults;
            }
            catch (ForgeForbiddenApiException fe)
            {
                // The message is recorded on the result object before the exception is rethrown.
                downloadResults.ErrorMessage = "Forbidden error occured: " + fe.Message;
                throw;
            }
            catch (Exception e)
            {
                _log.Error("Uncaught error while downloading signed storage item: " + storageLocation, e);
                // Unlike Download, the message names the full storage location, and the error log
                // includes it too.
                downloadResults.ErrorMessage = string.Format("Error downloading {0}. {1} : {2}", storageLocation, e.GetType(), e.Message);
                return downloadResults;
            }
        }
    }
}
