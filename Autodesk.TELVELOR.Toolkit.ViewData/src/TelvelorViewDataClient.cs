/*
 * Wraps a REST model-viewing and object-storage service behind one client class built on RestSharp
 * and Json.NET. It obtains client-credential tokens, creates and queries buckets and objects,
 * uploads files through signed URLs, starts translation jobs and reads manifests. Most requests go
 * through one RestClient bound to the service URL and use the TokenResponse held on the instance.
 * Authenticate must run first; after that, most request methods call checkExpiredToken, which
 * re-authenticates with the default scopes once Expiration has passed. Uploads go from UploadFile
 * to getSignedUploadUrl for signed URLs, then PUTs of the bytes, then completeUpload to finalize
 * the object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using VelbeDor.ViewAndData;
using VelbeDor.ViewAndData.DataContracts;
using RestSharp;
using System.Linq;
using static System.Text.Encoding;
using System.Web;
using Autodesk.TELVELOR.Toolkit.ViewData.DataContracts;
using Newtonsoft.Json;

namespace Autodesk.TELVELOR.Toolkit.ViewData
{
    /// <summary>
    /// Holds one service connection and one current token per instance. All request methods read
    /// and may replace TokenResponse, so an instance shared across threads shares that token state.
    /// </summary>
    public class TelvelorViewDataClient
    {
        /// <summary>
        /// Passed as the minutesExpiration query value on every signed-upload URL request, so it
        /// sets how long each batch of upload URLs stays usable. It can only be set inside this
        /// class.
        /// </summary>
        public int SignedUploadMinutesExpiration { get; private set; }
        /// <summary>
        /// Bound to the service base URL given to the constructor; every relative path below, such
        /// as "oss/v2/buckets", is resolved against it.
        /// </summary>
        private RestClient _restClient;
        /// <summary>
        /// Kept with the secret so that both Authenticate and GetAccessToken can rebuild the Basic
        /// credential on every token request, including the automatic renewal from
        /// checkExpiredToken.
        /// </summary>
        private string _clientKey;
        private string _secretKey;

        /// <summary>
        /// Stores the credentials and creates the client but makes no network call; callers still
        /// have to call Authenticate before the request methods hold a usable access token.
        /// </summary>
        public TelvelorViewDataClient(string serviceUrl, string clientKey, string secretKey, bool autoRefresh = true)
        {
            // ServicePointManager is process-wide, so constructing any instance switches every
            // HttpWebRequest-based connection in the process to TLS 1.2.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this._clientKey = clientKey;
            this._secretKey = secretKey;
            AutoRefresh = autoRefresh;
            // Starts with an empty token object rather than null, so the later null checks pass
            // and the first refresh decision depends on this object's Expiration value.
            TokenResponse = new TokenResponse();
            _restClient = new RestClient(serviceUrl);
            SignedUploadMinutesExpiration = 15; //default is 15 minutes as per old/original behavior.
        }
        public bool AutoRefresh { get; set; }
        public TokenResponse TokenResponse { get; private set; }

        /// <summary>
        /// Requests a token limited to the data:read scope. Unlike Authenticate, it returns the
        /// token without storing it in TokenResponse or setting its Expiration, so the instance's
        /// own requests keep using the stored token.
        /// </summary>
        private TokenResponse GetAccessToken()
        {
            var request = new RestRequest("authentication/v2/token", Method.POST);
            // HTTP Basic credential: the base64 of "clientKey:secretKey" in UTF-8.
            var authToken = Convert.ToBase64String(UTF8.GetBytes(_clientKey + ":" + _secretKey));

            request.AddHeader("Authorization", "Basic " + authToken);

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            //Get the scope to see what operations are needed

            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("scope", "data:read");

            var response = _restClient.Execute<TokenResponse>(request);

            // Success is judged only by the deserialized body's IsOk result, not by the HTTP
            // status code; any other outcome throws with RestSharp's transport error message and
            // exception.
            if (response.Data.IsOk())
            {
                return response.Data;
            }
            throw new SystemException(response.ErrorMessage, response.ErrorException);
        }

        /// <summary>
        /// Requests the four default scopes as one space-separated string. This is also the
        /// overload checkExpiredToken uses, so a renewed token always carries these scopes,
        /// whatever scopes the caller first asked for.
        /// </summary>
        public TokenResponse Authenticate()
        {
            var scopes = "bucket:create bucket:read data:read data:write";
            return Authenticate(scopes);
        }

        /// <summary>
        /// Posts a client_credentials grant for the given scopes. On HTTP 200 the result replaces
        /// TokenResponse and gets its absolute Expiration; any other status throws with the status
        /// and raw body.
        /// </summary>
        public TokenResponse Authenticate(string scopes)
        {
            var request = new RestRequest("authentication/v2/token", Method.POST);
            var authToken = Convert.ToBase64String(UTF8.GetBytes(_clientKey + ":" + _secretKey));

            request.AddHeader("Authorization", "Basic " + authToken);

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            //Get the scope to see what operations are needed

            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("scope", scopes);

            var response = _restClient.Execute<TokenResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Unable to authenticate: " + response.StatusCode.ToString() + ": " + response.Content);
            }

            TokenResponse = response.Data;
            // Turns the relative lifetime in seconds into a local clock time. Example:
            // ExpirationTime 3599 received at 10:00:00 gives Expiration 10:59:59, after which
            // checkExpiredToken renews the token.
            TokenResponse.Expiration = DateTime.Now.AddSeconds(TokenResponse.ExpirationTime);

            return response.Data;
        }

        /// <summary>
        /// Posts the bucket definition as JSON. It returns the details only when the status is 200
        /// and the body is present and reports IsOk; every other outcome throws.
        /// </summary>
        public BucketDetailsResponse CreateBucket(BucketCreationData bucketData)
        {
            var request = new RestRequest("oss/v2/buckets", Method.POST);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            // Renewal happens before the Authorization header is built, so the header always
            // carries the token that is current after any refresh.
            checkExpiredToken();

            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");
            // With RestSharp, the content type name combined with ParameterType.RequestBody sends
            // the string as the raw request body rather than as a form field.
            request.AddParameter("application/json", bucketData.ToJsonString(), ParameterType.RequestBody);

            var response = _restClient.Execute<BucketDetailsResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Forge: Error Response: " + response.StatusCode.ToString() + ": " + response.Content);
            }
            if (response.Data != null && response.Data.IsOk())
            {
                return response.Data;
            }
            throw new SystemException(response.ErrorMessage, response.ErrorException);
        }

        /// <summary>
        /// Get the bucket details for bucket.
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns>null if Bucket is not found, Exceptions on errors, BucketDetailsResponse on success</returns>
        /// <exception cref="ArgumentException">if bucketKey is not set</exception>
        public BucketDetailsResponse GetBucketDetails(string bucketKey)
        {
            // Rejects null and empty keys up front; an empty key would otherwise produce the path
            // "oss/v2/buckets//details".
            if (String.IsNullOrEmpty(bucketKey)) throw new ArgumentException("Bucket key may not be null/empty");

            //v2, so make sure that they bucket key is lower case
            var request = new RestRequest("oss/v2/buckets/" + bucketKey.ToLower() + "/details", Method.GET);
            // Same token guard and renewal as every other bearer-token request in this class.
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();

            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");

            var response = _restClient.Execute<BucketDetailsResponse>(request);
            
            if (response == null)
            {
                throw new SystemException("GetBucketDetails: Returned a null response. Autodesk?");
            }
            // A 404 is returned as null instead of an exception, so a caller can treat null as
            // "bucket does not exist yet" and call CreateBucket.
            if (response.StatusCode == HttpStatusCode.NotFound) //not an error? This means that we need to create a bucket.
            {
                return null;
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Bad Response from Forge: " + response.StatusCode.ToString() + ": " + response.Content);
            }
            else
            {
                // A 200 whose body could not be deserialized into BucketDetailsResponse is treated
                // as an error, not returned as null, so null keeps meaning only "not found".
                if (response.Data == null)
                {
                    throw new SystemException("GetBucketDetails: Returned a response that did not have a BucketDetailsResponse attached. Autodesk?");
                }
                if (response.Data.IsOk())
                {
                    return response.Data;
                }
                throw new SystemException(response.ErrorMessage, response.ErrorException);
            }
        }
        
        /// <summary>
        /// Looks up an object's metadata. The bucket key is lower-cased, but the object key is put
        /// into the path exactly as passed, so callers must supply it already in URL-encoded form
        /// if it contains reserved characters.
        /// </summary>
        public ObjectDetailsResponse GetObjectDetails(string bucketKey, string objectKey)
        {
            //v2, so make sure that they bucket key is lower case
            var request = new RestRequest("oss/v2/buckets/" + bucketKey.ToLower() + "/objects/" + objectKey + "/details", Method.GET);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();

            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");

            // Retry policy: at most 3 attempts, a 5000 ms pause after each retried failure, and
            // only HTTP 500 counts as retryable.
            const int limit = 3;                        //These magic numbers are used in retry for ForgeAPI
            const int timeout = 5000;
            const HttpStatusCode internalError = System.Net.HttpStatusCode.InternalServerError;
            int counter = 0;
            List<HttpStatusCode> codesToRetry = new List<HttpStatusCode>();
            codesToRetry.Add(internalError);
            IRestResponse<ObjectDetailsResponse> response = null;
            // Trace: 500, 500, 500 makes three attempts and three 5-second sleeps, about 15 s in
            // total, then falls through to the throw below. 500 followed by 200 takes one sleep
            // and returns the data. A 404 on any attempt returns null immediately.
            while (counter < limit)
            {
                response = _restClient.Execute<ObjectDetailsResponse>(request);
                if(response.StatusCode == HttpStatusCode.NotFound) //bail, return null.
                {
                    return null;
                }
                // Any status that is neither 200 nor in codesToRetry, such as 403, leaves the loop
                // at once and is reported by the status check that follows.
                if (response.StatusCode == HttpStatusCode.OK || codesToRetry.Contains(response.StatusCode) == false) //break out if we have a response or if the status code is not something we want to retry.
                {
                    break;
                }
                else
                {
                    counter++;
                    System.Threading.Thread.Sleep(timeout);
                }
            }
            // Reached after success, after a non-retryable status, or after all retries are used
            // up; only 200 gets past this point.
            if(response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Error on GetObjectDetails: " + response.StatusCode.ToString() + " " + response.Content);
            }
            if (response.Data.IsOk() && response.Data == null)
            {
                throw new SystemException("GetObjectDetails returns no objects for those keys!");
            }

            return response.Data;
        }

        /// <summary>
        /// Tests if the derivative service is working as expected for this file
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public bool TestDerivativeService(string fileId)
        {
            //Debug only.
#warning - This class is for debugging purposes only
            string unencodedFileId = "/derivativeservice/v2/manifest/" + fileId;
            // The leading slash and the base64 form of fileId make up the path resolved against
            // the client's base URL.
            var request = new RestRequest("/derivativeservice/v2/manifest/" + fileId.ToBase64(), Method.GET);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();
            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);

            var response = _restClient.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                //Debug only.
                #warning - This class is for debugging purposes only
                request = new RestRequest(unencodedFileId, Method.GET);
                var unencodedResponse = _restClient.Execute(request);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uploads a file to a bucket
        /// </summary>
        /// <param name="bucketKey">The key which is used for the bucket</param>
        /// <param name="fi">the FileUploadInfo object</param>
        /// <returns></returns>
        public ObjectDetailsResponse UploadFile(string bucketKey, FileUploadInfo fi)
        {
            //input checks/early exit
            if (bucketKey == null)
            {
                throw new ArgumentNullException("Bucket Key");
            }
            if (fi == null)
            {
                throw new ArgumentNullException("FileUploadInfo");
            }
            if (fi.Key == null)
            {
                throw new ArgumentException("FileUpload Key is null?");
            }
            // Also the batch size for signed URL requests, and the modulus that maps iter to an
            // index in the current batch's Urls.
            const int limit = 25; //25 chunks at a time.

            // Filled in part order, one entry per uploaded chunk, because completeUpload sends the
            // list in that order to assemble the object.
            IList<string> eTags = new List<string>();
            // Encoded once here. completeUpload and getSignedUploadUrl both put this form in their
            // paths.
            string objectKey = HttpUtility.UrlEncode(fi.Key);

            if (fi.NeedsChunking)
                {
                    // Tracks byte ranges per iteration: CurrentIterationByteRange gives the number
                    // of bytes to read for the current part, and SetNextIteration moves on and
                    // reports whether more data remains.
                    var bytesUtil = new FileUploadInfoByteRangesUtil(fi);
                    int partNum = 1;
                    int chunksToGenerate = limit;
                    SignedS3UrlUploadInfo urlsObj = null;
                    // Disposing the BinaryReader also closes fi.InputStream by default, so the
                    // stream cannot be reused after a chunked upload.
                    using (BinaryReader br = new BinaryReader(fi.InputStream))
                    {
                        int iter = 0;
                        int generateUrlsCallsIncrements = 0;    //use this to keep track of only calling generateSignedUrls every limit() part uploads. 
                        while (bytesUtil.DataStillSending)
                        {
                            if (iter % limit == 0) //first pass or when we hit the first of limit many chunks that we upload, we'll refresh the generateSignedUrl limit() many urls. E.g.
                                                   //chunking with limit of 25. We create a request for a signedUrl at iter==0 to iter==24. We upload, get eTags, then create a new generateSignedUrl
                                                   //for iter = 25 to iter = 49, and so on.
                            {
                                // Worked example with ChunksCount 86: iter 0 gives partNum 0; iter
                                // 25 gives 25; iter 50 gives 50; iter 75 gives 75. The first three
                                // batches request 25 URLs each and the last requests 86 - 75 = 11.
                                partNum = generateUrlsCallsIncrements == 0 ? 0 : generateUrlsCallsIncrements * limit; //first pass we don't need to offset, second pass we need to start with 25, third pass is 50, etc.
                                chunksToGenerate = (fi.ChunksCount - partNum) < limit //(fi.ChunksCount - partNum) 86 - 75 == 11 so there's 11 left.
                                    ? (fi.ChunksCount - partNum)   //less than the limit, we need less chunk urls.
                                    : limit;    //the remaining count of chunks require us to generate the magic number of Url tickets.
                                // Incrementing partNum here turns the 0-based offset into the
                                // 1-based firstPart the service expects (1, 26, 51, 76 in the
                                // example). Every batch after the first passes the previous
                                // batch's UploadKey so that all parts belong to one upload
                                // session.
                                urlsObj = getSignedUploadUrl(bucketKey.ToLower(), objectKey, (partNum = partNum + 1), chunksToGenerate, (generateUrlsCallsIncrements > 0 ? urlsObj.UploadKey : ""));
                                generateUrlsCallsIncrements++;
                            }

                            // iter % limit picks the URL inside the current batch. Example: iter
                            // 30 is index 5 of the second batch, which was issued for part 31.
                            string s3Url = urlsObj.Urls[iter % limit];
                            // Reads exactly this part's bytes from the current stream position, so
                            // parts must be read strictly in order; skipping a read would shift
                            // every later part.
                            byte[] allData = br.ReadBytes(bytesUtil.CurrentIterationByteRange());
                            RestRequest request = new RestRequest(s3Url, Method.PUT);
                            // The PUT goes to the signed URL with no bearer header, but the token
                            // is still required and renewed here so that the next
                            // getSignedUploadUrl and completeUpload calls have a valid one.
                            if (TokenResponse == null)
                            {
                                throw new UnauthorizedAccessException("No Authorization Token set yet!");
                            }
                            checkExpiredToken();
                            request.AddParameter("application/octet-stream", allData, ParameterType.RequestBody);
                            // One hour, in milliseconds, per part.
                            request.Timeout = 3600000;
                        
                            IRestResponse response = _restClient.Execute(request);
                            // 304 NotModified is accepted alongside 200 as a successful part
                            // upload.
                            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NotModified)
                            {
                                throw new SystemException("Upload File Error: Http Status: " + response.StatusCode.ToString());
                            }
                            // Each part's ETag comes from the response headers; a missing header
                            // adds an empty string, which keeps the list aligned with part
                            // numbers.
                            eTags.Add(getEtag(response.Headers.ToList()));

                            if (bytesUtil.SetNextIteration(++iter) == false) //end result is that you can't upload a zero length object to s3 :/
                            {
                                //was last piece of the data, do the completion call.
                                var detailsResponse = completeUpload(urlsObj.UploadKey, fi.Length, eTags, bucketKey.ToLower(), objectKey);
                                return detailsResponse;
                            }
                        } //end while loop;
                    } //end using
                } 
                else
            {
                // With the default arguments (firstPart 1, chunksCount 0, no upload key), a single
                // signed URL is requested with only minutesExpiration in the query.
                var urlsObj = getSignedUploadUrl(bucketKey.ToLower(), objectKey);
                //Now upload the entire file to the url

                var request = new RestRequest(urlsObj.Urls[0], Method.PUT);
                if (TokenResponse == null)
                {
                    throw new UnauthorizedAccessException("No Authorization Token set yet!");
                }
                checkExpiredToken();
                // The whole stream is buffered in memory as one array before sending, which is why
                // larger files take the chunked path.
                request.AddParameter("application/octet-stream", fi.InputStream.ReadAllBytes(), ParameterType.RequestBody);
                request.Timeout = 3600000;

                var response = _restClient.Execute<ObjectDetailsResponse>(request);
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NotModified)
                {
                    throw new SystemException("Upload File Error: Http Status: " + response.StatusCode.ToString());
                }

                // Passing null for eTags makes completeUpload send only the upload key, the
                // single-part form of the completion body.
                var detailsResponse = completeUpload(urlsObj.UploadKey, fi.Length, null, bucketKey.ToLower(), objectKey);
                return detailsResponse;
            }
            return null;
        }

        /// <summary>
        /// Returns the ETag header value with its double quotes removed. Example: "\"a1b2\""
        /// becomes "a1b2". A null or empty header list, or no header named exactly "ETag", gives an
        /// empty string.
        /// </summary>
        private string getEtag(List<Parameter> parameters)
        {
            if (parameters == null)
            {
                return "";
            }
            if (parameters.Count == 0)
            {
                return "";
            }
            Parameter etag = parameters.Find(x => x.Name == "ETag");
            if (etag == null)
            {
                return "";
            }
            string s = etag.Value.ToString().Replace("\"", string.Empty);
            return s;
        }

        /// <summary>
        /// Finalizes a signed upload: it posts the upload key, plus the size and ordered ETags for
        /// multipart uploads, to the same signeds3upload path used to get the URLs. It throws on
        /// any non-200 status or an empty body.
        /// </summary>
        private ObjectDetailsResponse completeUpload(string uploadKey, long fileSize, IList<string> eTags, string bucketKey,string objectKey)
        {
            string json = "";
            //no chunks? -> spit out the single eTag and Name, or eTagsArray and name
            if (eTags != null) //chunks
            {
                // Serializes to {"uploadKey":...,"size":...,"eTags":[...]}, with the property
                // names taken from the anonymous type members.
                json = JsonConvert.SerializeObject(new
                {
                    uploadKey = uploadKey,
                    size = fileSize,
                    eTags = eTags
                });
            }
            else //no chunks
            {
                json = JsonConvert.SerializeObject(new
                {
                    uploadKey = uploadKey
                });
            }
            //serialize json from the eTags and the key.
            if (String.IsNullOrEmpty(json)) throw new ApplicationException("No json for Direct-To-S3 upload complete request!");

            // bucketKey and objectKey are inserted as given; UploadFile has already lower-cased
            // the bucket and URL-encoded the object key.
            var request = new RestRequest("oss/v2/buckets/" + bucketKey + "/objects/" + objectKey + "/signeds3upload", Method.POST);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();

            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", json, ParameterType.RequestBody);

            IRestResponse<ObjectDetailsResponse> response = _restClient.Execute<ObjectDetailsResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Forge: Error Response: " + response.StatusCode.ToString() + ": " + response.Content);
            }

            if (response.Data != null)
            {
                return response.Data;
            }
            throw new SystemException(response.ErrorMessage, response.ErrorException);
        }

        /// <summary>
        /// Public helper that PUTs a byte array to a signed URL with its own RestClient, since the
        /// signed URL carries its full address. It returns true and the unquoted ETag on 200. On
        /// any other status it returns false and an empty eTag, and in both cases it hands back the
        /// raw response through the ref parameter.
        /// </summary>
        public bool SendPUTRequestUploadSignedUrl(string signedUrl, byte[] inputStream, ref string eTag, ref IRestResponse response)
        {
            try
            {
                RestClient client = new RestClient(signedUrl);
                RestRequest request = new RestRequest(Method.PUT);

                request.AddParameter("application/octet-stream", inputStream, ParameterType.RequestBody);
                // 60,000,000 ms, which is 1000 minutes.
                request.Timeout = 60000000;

                response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var v = response.Headers.ToList().Find(x => x.Name == "ETag");
                    // On a 200, this assumes the ETag header is present; the value is then
                    // stripped of its surrounding quotes on the next line.
                    eTag = v.Value.ToString(); //should look like: "a553e3dda6555cc37a04eeb505185b28"
                    eTag = eTag.Replace("\"", string.Empty);

                    return true;
                }
                else
                {
                    eTag = "";
                    return false;
                }
            }
            catch (TimeoutException)
            {
                //bubble
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Uncaught error in S3 Upload request to BIM360 Api: " + signedUrl,ex);
            }
        }
        /// <summary>
        /// Get the URLs for uploading a Signed URL
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="objectKey"></param>
        /// <param name="firstPart"></param>
        /// <param name="chunksCount"></param>
        /// <param name="uploadKey"></param>
        /// <returns></returns>
        private SignedS3UrlUploadInfo getSignedUploadUrl(string bucketKey, string objectKey, int firstPart = 1, int chunksCount = 0, string uploadKey = "")
        {
            try
            {
                string apiString = @"oss/v2/buckets/" + bucketKey + "/objects/" + objectKey + "/signeds3upload?minutesExpiration=" + SignedUploadMinutesExpiration;

                // Example: bucket "b", object "o", 11 parts from 76 with 15-minute expiry gives
                // "oss/v2/buckets/b/objects/o/signeds3upload?parts=11&firstPart=76&minutesExpiration=15",
                // with "&uploadKey=..." appended when a key is passed.
                if(chunksCount > 0)
                {
                    apiString = string.Format("oss/v2/buckets/{0}/objects/{1}/signeds3upload?parts={2}&firstPart={3}&minutesExpiration={4}",
                        bucketKey,
                        objectKey,
                        chunksCount,
                        firstPart,
                        SignedUploadMinutesExpiration);
                    if(string.IsNullOrEmpty(uploadKey) == false)
                    {
                        apiString += "&uploadKey=" + uploadKey;
                    }
                }

                RestRequest request = new RestRequest(apiString, Method.GET);

                if (TokenResponse == null)
                {
                    throw new UnauthorizedAccessException("No Authorization Token set yet!");
                }
                checkExpiredToken();

                request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
                request.AddHeader("Content-Type", "application/json");

                var response = _restClient.Execute<SignedS3UrlUploadInfo>(request);
                if (response == null) throw new SystemException("GetSignedUploadUrl: Returned a null response. Autodesk?");
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // Records the HTTP status on the deserialized error object before the request
                    // fails with the status and body.
                    response.Data.Error.StatusCode = response.StatusCode;
                    throw new SystemException("Bad Response from Forge: " + response.StatusCode.ToString() + ": " + response.Content);
                }
                if (response.Data.IsOk())
                {
                    return response.Data;
                }
            }
            catch(Exception ex)
            {
                throw new Exception("Error getting direct-to-s3 signed URL(s) for: " + objectKey, ex);
            }
            return null;
        }

        /// <summary>
        /// Starts a translation job for fileId and asks for svf output with both 2d and 3d views.
        /// The x-ads-force header is sent with every job, and any non-200 status throws.
        /// </summary>
        public JobResponse CreateJob(string fileId, string rootFilename)
        {
            var request = new RestRequest("modelderivative/v2/designdata/job", Method.POST);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();

            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("x-ads-force", "true");

            request.RequestFormat = DataFormat.Json;
            JobInputOutput jobRequest = new JobInputOutput();
            // The input urn is the base64 form of the object id returned by GetFileId.
            jobRequest.input.urn = fileId.ToBase64();
            // Marked as compressed when the id ends in .zip, in any case. Example: "…/model.Zip"
            // becomes "…/MODEL.ZIP" and gives true; rootFilename then names the file inside the
            // archive to translate.
            jobRequest.input.compressedUrn = fileId.ToUpper().EndsWith(".ZIP");
            jobRequest.input.rootFilename = rootFilename;
            jobRequest.output.formats.Add(new JobFormat() { type = "svf", views = new List<string> { "2d", "3d" } });
            // With RequestFormat set to Json, AddBody serializes jobRequest as the JSON request
            // body.
            request.AddBody(jobRequest);
            var response = _restClient.Execute<JobResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Forge: Error Response: " + response.StatusCode.ToString() + ": " + response.Content);
            }
            return response.Data;
        }

        [Obsolete("This has been replaced with the CreateJob API",true)] //4/22/2021 - Can no longer register files with viewingservice/v2/register 
        public RegisterResponse Register(string fileId)
        {
            var request = new RestRequest("viewingservice/v2/register", Method.POST);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();

            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("x-ads-force", "true");

            // Builds the JSON by hand: {"urn":"<base64 of fileId>"}.
            var jsonBody = "{\"urn\":\"" + fileId.ToBase64() + "\"}";
            request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

            var response = _restClient.Execute<RegisterResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Forge: Error Response: " + response.StatusCode.ToString() + ": " + response.Content);
            }
            return response.Data;
        }

        [Obsolete("The v1 API is no longer supported.",true)]
        public ThumbnailResponse GetThumbnail(string fileId, int width = 150, int height = 150, string guid = "")
        {
            ThumbnailResponse bytes = new ThumbnailResponse();
            try
            {
                var request = new RestRequest("viewingservice/v1/thumbnails/" + fileId.ToBase64(), Method.GET);
                if (TokenResponse == null)
                {
                    throw new UnauthorizedAccessException("No Authorization Token set yet!");
                }
                checkExpiredToken();

                request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
                request.AddParameter("width", width);
                request.AddParameter("height", height);
                if (guid != "")
                {
                    request.AddParameter("guid", guid);
                }

                var response = _restClient.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // A non-empty error body is parsed as ViewDataError JSON; an empty one yields
                    // an error that carries only the status code.
                    if (response.Content != String.Empty)
                    {
                        bytes.Error = JsonConvert.DeserializeObject<ViewDataError>(response.Content);
                        bytes.Error.StatusCode = response.StatusCode;
                    }
                    else
                    {
                        bytes.Error = new ViewDataError(response.StatusCode);
                    }
                }
                else 
                {
                    // The image is decoded from the raw response bytes.
                    using (MemoryStream ms = new MemoryStream(response.RawBytes))
                    {
                        bytes.Image = System.Drawing.Image.FromStream(ms);
                    }
                }

                return bytes;
            }
            catch (Exception ex)
            {
                bytes.Error = new ViewDataError(ex);
                return bytes;
            }
        }

        /// <summary>
        /// Fetches the derivative manifest for the base64 form of fileId, requesting gzip encoding.
        /// On any non-200 status it throws a message built from the status, a short body and any
        /// troubleshooting header.
        /// </summary>
        public ManifestResponse GetManifest(string fileId)
        {
            var request = new RestRequest("modelderivative/v2/designdata/" + fileId.ToBase64() + "/manifest", Method.GET);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();
            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Accept-Encoding", "gzip");

            var response = _restClient.Execute<ManifestResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                string msg = "Error on GetManifest: " + response.StatusCode.ToString();
                // Only bodies under 200 bytes are appended, which keeps large non-error payloads
                // out of the exception text.
                if (response.ContentLength < 200) //errors are in json and usually less than 100 chars.
                {
                    msg += " " + response.Content;
                }
                //shows up in Forge Responses documentation
                if(response.Headers.Any(h => h.Name == "x-ads-troubleshooting"))
                {
                    msg += " Troubleshooting: " + response.Headers.First(h => h.Name == "x-ads-troubleshooting").Value?.ToString();
                }
                throw new SystemException(msg);
            }

            return response.Data;
        }

        [Obsolete("This has been replaced with the GetManifest call",true)] //5.8.2021 - the v2 API no longer has an equivalent /all endpoint
        public ViewableResponse GetViewable(string fileId, ViewableOptionEnum option = ViewableOptionEnum.kDefault, string guid = "")
        {
            string optionText = "";
            switch (option)
            {
                case ViewableOptionEnum.kStatus:
                    optionText = "/status";
                    break;
                case ViewableOptionEnum.kAll:
                    optionText = "/all";
                    break;
                default:
                    break;
            }
            var request = new RestRequest("viewingservice/v1/" + fileId.ToBase64() + optionText, Method.GET);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();
            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            if (guid != "")
            {
                request.AddParameter("guid", guid);
            }
            var response = _restClient.Execute<ViewableResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                string msg = "Error on GetViewable: " + response.StatusCode.ToString();
                if (response.ContentLength < 200) //errors are in json and usually less than 100 chars.
                {
                    msg += " " + response.Content;
                }
                throw new SystemException(msg);
            }

            return response.Data;
        }
        [Obsolete("The v1 API is no longer supported",true)]
        public FormatResponse GetSupported()
        {
            var request = new RestRequest("viewingservice/v1/supported", Method.GET);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();
            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");

            var response = _restClient.Execute<FormatResponse>(request);
            return response.Data;
        }
        [Obsolete("The v1 API is no longer supported.",true)]
        public ReferenceDataResponse SetReference(ReferenceData data)
        {
            var request = new RestRequest("references/v1/setreference", Method.POST);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();

            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);
            request.AddHeader("Content-Type", "application/json");

            var json = JsonConvert.SerializeObject(data);
            request.AddHeader("Content-Length", json.Length.ToString());

            request.AddParameter("application/json", json, ParameterType.RequestBody);

            var response = _restClient.Execute<ReferenceDataResponse>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                string msg = "Error on GetViewable: " + response.StatusCode.ToString();
                if (response.ContentLength < 200) //errors are in json and usually less than 100 chars.
                {
                    msg += " " + response.Content;
                }
                throw new SystemException(msg);
            }

            return response.Data;
        }

        /// <summary>
        /// Builds the object id used by CreateJob and GetManifest. Example: bucket "MyBucket" and
        /// object "a.rvt" give "urn:adsk.objects:os.object:mybucket/a.rvt". Only the bucket is
        /// lower-cased; the object key is kept as passed.
        /// </summary>
        public string GetFileId(string bucketKey, string objectKey)
        {
            return "urn:adsk.objects:os.object:" + bucketKey.ToLower() + "/" + objectKey;
        }
        [Obsolete("The v1 API is no longer available",true)]
        public string GetItem(string urn, string folder)
        {
            var request = new RestRequest("viewingservice/v1/items/" + Uri.EscapeDataString(urn), Method.GET);
            if (TokenResponse == null)
            {
                throw new UnauthorizedAccessException("No Authorization Token set yet!");
            }
            checkExpiredToken();
            request.AddHeader("Authorization", "Bearer " + TokenResponse.AccessToken);

            var response = _restClient.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException(response.StatusCode.ToString() + ": " + response.StatusDescription + " URN: " + urn);
            }

            // Keeps everything after the first '/' as a relative path. Example: urn
            // "x/sub/file.svf" with folder "C:\out" gives "sub/file.svf", then "sub\file.svf",
            // then "C:\out\sub\file.svf".
            var endOfString = urn.Substring(urn.IndexOf('/') + 1);
            var localPath = Path.Combine(folder, endOfString.Replace('/', '\\').TrimStart(new char[] { '\\' }));
            var theFolder = Path.GetDirectoryName(localPath);
            if (!Directory.Exists(theFolder))
                Directory.CreateDirectory(theFolder);

            File.WriteAllBytes(localPath, response.RawBytes);
            return localPath;
        }

        /// <summary>
        /// Given a root viewable and a role, return the first viewable that has that role. 
        /// </summary>
        /// <param name="input">The root viewable of the files to find</param>
        /// <param name="roleName">"Viewable role to search for"</param>
        /// <returns>Viewable</returns>
        public ViewableResponse FindViewableRole(ViewableResponse input, string roleName)
        {
            if (input == null)
            {
                return null;
            }
            if (input.Role == roleName)
            {
                return input;
            }
            if (input.Children != null)
            {
                foreach (ViewableResponse response in input.Children)
                {
                    ViewableResponse pvr = FindViewableRole(response, roleName);
                    if (pvr != null)
                    {
                        return pvr;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses response.Content as a ViewDataError, stamps it with the HTTP status, and returns
        /// the same object it was given.
        /// </summary>
        private ViewDataResponseBase setError(ViewDataResponseBase errorResponse, RestResponse response)
        {
            errorResponse.Error = JsonConvert.DeserializeObject<ViewDataError>(response.Content);
            errorResponse.Error.StatusCode = response.StatusCode;
            return errorResponse;
        }

        /// <summary>
        /// Renews the token only once its Expiration is earlier than the local clock. The renewal
        /// calls the parameterless Authenticate, which replaces TokenResponse and throws if
        /// authentication fails, so every caller can fail with that exception too.
        /// </summary>
        private void checkExpiredToken()
        {
            if (TokenResponse == null)
            {
                return;
            }
            if (TokenResponse.Expiration < DateTime.Now)
            {
                Authenticate();
            }
        }
    }


}
