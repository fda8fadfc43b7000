/*
 * Requests signed S3 upload URLs for one bucket and object, then maps the JSON reply into a
 * SignedS3UrlUploadInfo. The URL is relative to the injected RestClient, and the request goes
 * through RestHelper.GetWebRequest with a bearer token header. Exceptions raised while requesting
 * or parsing are logged and swallowed, so the caller always receives an object and must check its
 * UploadKey and Urls itself.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using TaskActions.BIM360;
using System.Web;
using System.Collections.Generic;
using TaskActionAPI;

namespace TaskActions.BIM360
{
    public class BIM360SignedS3UrlGenerator
    {
        private Logging _logging;
        RestClient _apiRestClient;


        public BIM360SignedS3UrlGenerator(RestClient apiRestClient, Logging logging)
        {
            _logging = logging;
            _apiRestClient = apiRestClient;
 
        }


        /// <summary>
        /// When chunksCount is 0 or less, a single-part URL is requested and firstPart and
        /// uploadKey are ignored. Otherwise chunksCount URLs starting at part firstPart are
        /// requested, and a non-empty uploadKey is appended to the query. Item1 is the bucket key
        /// and Item2 the object key.
        /// </summary>
        public SignedS3UrlUploadInfo GetSignedUploadUrl(string accessToken, Tuple<string, string> bucketAndObjectKey, 
                                                    int firstPart = 1, int chunksCount = 0, string uploadKey = "")
        {

            var ret = new SignedS3UrlUploadInfo();

            if (bucketAndObjectKey != null)
            {

                try
                {

                    string url = string.Format("oss/v2/buckets/{0}/objects/{1}/signeds3upload?minutesExpiration={2}",
                        HttpUtility.UrlEncode(bucketAndObjectKey.Item1),
                        HttpUtility.UrlEncode(bucketAndObjectKey.Item2),
                        BIM360DataHelper.SignedUploadMinutesExpiration);

                    // Example: bucket "b", object "my file.rvt", chunksCount 3 and firstPart 1
                    // give
                    // "oss/v2/buckets/b/objects/my+file.rvt/signeds3upload?parts=3&firstPart=1&minutesExpiration=30".
                    if (chunksCount > 0)
                    {
                        url = string.Format("oss/v2/buckets/{0}/objects/{1}/signeds3upload?parts={2}&firstPart={3}&minutesExpiration={4}",
                            HttpUtility.UrlEncode(bucketAndObjectKey.Item1),
                            HttpUtility.UrlEncode(bucketAndObjectKey.Item2),
                            chunksCount,
                            firstPart,
                            BIM360DataHelper.SignedUploadMinutesExpiration);
                        
                        if (!string.IsNullOrEmpty(uploadKey))
                        {
                            url += "&uploadKey=" + uploadKey;
                        }
                    }
                    
                    _logging.AddDebug("Sending request to Forge DM: " + url);

                    string response = string.Empty;
                    bool success = RestHelper.GetWebRequest(_apiRestClient, url,
                                                new Dictionary<string, string>
                                                 { { "Authorization", "Bearer " + accessToken } },
                                                out response);

                    // A false return leaves ret empty and logs nothing here.
                    if (success)
                    {
                        try
                        {
                            JObject responseObj = null;
                            responseObj = JObject.Parse(response);

                            if (responseObj["uploadKey"] != null)
                            {
                                ret.UploadKey = responseObj["uploadKey"].ToString();
                            }

                            if (responseObj["uploadExpiration"] != null)
                            {
                                ret.UploadExpiration = responseObj["uploadExpiration"].ToObject<DateTime>();

                            }

                            if (responseObj["urlExpiration"] != null)
                            {
                                ret.UrlExpiration = responseObj["urlExpiration"].ToObject<DateTime>();
                            }

                            if (responseObj["urls"] != null)
                            {
                                // Urls is assigned before the count check, so an empty list still
                                // ends up on the returned object, alongside any UploadKey and
                                // expirations already read.
                                ret.Urls = responseObj["urls"].ToObject<List<string>>();

                                if (ret.Urls.Count < 1)
                                {
                                    throw new Exception(string.Format("Incorrect number '{0}' returned when retrieving signed upload urls for {1} : {2}",
                                        ret.Urls.Count, bucketAndObjectKey.Item2, response));
                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            _logging.Add(string.Format("Unable to parse signed upload url data, Details: {0} : {1}", ex.GetType(), ex.Message), true);
                            // Rethrown only to reach the outer catch below, which logs again and
                            // returns ret, so nothing escapes the method.
                            throw;
                        }
                    }

                }
                catch (Exception ex)
                {
                    _logging.AddDebug(string.Format("An error happened when getting signed upload URL for: {0}: {1}", bucketAndObjectKey.Item2, ex));
                    _logging.Add("An error happened when getting signed upload URL for: " + bucketAndObjectKey.Item2, true);
                }
            }
            else
            {
                // Here bucketAndObjectKey is null, so the ?. makes the message end with no key.
                _logging.Add("nvalid Bucket and Object Key for : " + bucketAndObjectKey?.Item2, true);
            }
            return ret;
        }

    }
}
