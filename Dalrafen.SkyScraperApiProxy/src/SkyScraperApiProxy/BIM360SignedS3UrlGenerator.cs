/*
 * Gets signed object-store urls for the one bucket and object key fixed at construction. A
 * download goes through GetSignedDownloadUrl. An upload first asks UploadUrlCount how many parts
 * it needs, then fetches part urls with GetSignedUploadUrl, passing back the uploadKey of the
 * first answer on later calls. After the parts are PUT
 * (HTTPClientRequest.SendPUTRequestUploadSignedUrl returns each ETag), completeUpload sends those
 * ETags to finish the object. Every call builds its resource from objectResource and takes a fresh
 * token from _getAccessToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Signed object-store urls of one object (bucket and object key): a download url (or one per
    /// chunk), upload urls for its parts, and the completion of an upload.
    /// </summary>
    public class BIM360SignedS3UrlGenerator
    {
        private readonly string _bucketKey;
        private readonly string _objectKey;
        private readonly string _projectScope;
        private readonly Func<string> _getAccessToken;
        private readonly HTTPClientRequest _reqRespHelper;
        private readonly ILog _log;

        /// <summary>
        /// The array needs at least two elements, bucket first and object key second, which is the
        /// shape BIM360Storage.GetBucketAndObjectKey returns; a null array (that method's answer
        /// for an unparsable location) throws NullReferenceException here.
        /// </summary>
        public BIM360SignedS3UrlGenerator(string[] bucketAndObjectKey, string projectScope, Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
            : this(new Tuple<string, string>(bucketAndObjectKey[0], bucketAndObjectKey[1]), projectScope, getAccessToken, reqRespHelper, log)
        { }

        public BIM360SignedS3UrlGenerator(string[] bucketAndObjectKey, Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
            : this(bucketAndObjectKey, null, getAccessToken, reqRespHelper, log)
        { }

        public BIM360SignedS3UrlGenerator(Tuple<string, string> bucketAndObjectKey, Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
            : this(bucketAndObjectKey, null, getAccessToken, reqRespHelper, log)
        { }

        /// <summary>
        /// The project scope is optional; without it the download request carries no "scopes"
        /// parameter.
        /// </summary>
        public BIM360SignedS3UrlGenerator(Tuple<string, string> bucketAndObjectKey, string projectScope, Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
        {
            _bucketKey = bucketAndObjectKey.Item1;
            _objectKey = bucketAndObjectKey.Item2;
            _projectScope = projectScope;
            _getAccessToken = getAccessToken;
            _reqRespHelper = reqRespHelper;
            _log = log;
        }

        /// <summary>
        /// Relative, so HTTPClientRequest sends it to its BaseUrl with the bearer token.
        /// </summary>
        private string objectResource => $"/oss/v2/buckets/{_bucketKey}/objects/{_objectKey}";

        /// <summary>
        /// Number of signed urls (parts) for an upload of this length: one per started
        /// DEFAULTMAXCHUNK_L bytes, and at least two, as the byte ranges need.
        /// </summary>
        public static int UploadUrlCount(long length)
        {
            // The division is done in double so the ceiling counts a partly filled last chunk: a
            // length of 2.5 chunks gives 3 parts, and a length of 0 gives 0, which Math.Max raises
            // to 2.
            return Math.Max(2, (int)Math.Ceiling((double)length / HTTPClientRequestConsts.DEFAULTMAXCHUNK_L));
        }

        public SignedS3UrlInfo GetSignedDownloadUrl()
        {
            // The expiry in minutes comes from HTTPClientRequestConsts and is sent as its decimal
            // text.
            var parameters = new Dictionary<string, string> { { "minutesExpiration", HTTPClientRequestConsts.SignedDownloadMinutesExpiration.ToString() } };
            if (!string.IsNullOrEmpty(_projectScope))
                parameters["scopes"] = _projectScope;
            IRestResponse response = null;
            // By the time this returns false, HTTPClientRequest has already waited out and retried
            // any 429 answers.
            if (!_reqRespHelper.SendGETRequest(objectResource + "/signeds3download", _getAccessToken(), parameters, ref response))
            {
                // A failure whose status equals HTTPStatusCodeURLExpired is raised as
                // ForgeForbiddenApiException so callers can catch that case apart from other
                // failures.
                if ((int)response.StatusCode == HTTPClientRequestConsts.HTTPStatusCodeURLExpired)
                    throw new ForgeForbiddenApiException("Signed download url refused: ", response);
                throw new ForgeApiException("Signed download url request failed: ", response);
            }

            var json = JsonConvert.DeserializeObject<JObject>(response.Content);
            // long.Parse throws a FormatException if the looked-up size text is not a whole
            // number.
            var info = new SignedS3UrlInfo
            {
                Status = JSONUtils.LookupJSONValue(json, "status"),
                Url = JSONUtils.LookupJSONValue(json, "url"),
                Sha1 = JSONUtils.LookupJSONValue(json, "sha1"),
                Size = long.Parse(JSONUtils.LookupJSONValueNum(json, "size", -1, true)),
                Params = toDictionary(json["params"]),
                Urls = toDictionary(json["urls"])
            };
            return info;
        }

        /// <summary>
        /// Signed urls for parts firstPart .. firstPart + parts - 1 (one url when parts is 0); an
        /// uploadKey continues an upload already started.
        /// </summary>
        public SignedS3UrlUploadInfo GetSignedUploadUrl(int firstPart, int parts, string uploadKey)
        {
            var parameters = new Dictionary<string, string>
            {
                { "firstPart", firstPart.ToString() },
                { "minutesExpiration", HTTPClientRequestConsts.SignedUploadMinutesExpiration.ToString() }
            };
            // A parts value of 0 or less leaves the parameter out entirely.
            if (parts > 0)
                parameters["parts"] = parts.ToString();
            if (!string.IsNullOrEmpty(uploadKey))
                parameters["uploadKey"] = uploadKey;
            IRestResponse response = null;
            if (!_reqRespHelper.SendGETRequest(objectResource + "/signeds3upload", _getAccessToken(), parameters, ref response))
                throw new ForgeApiException("Signed upload url request failed: ", response);

            var json = JsonConvert.DeserializeObject<JObject>(response.Content);
            var info = new SignedS3UrlUploadInfo
            {
                UploadKey = JSONUtils.LookupJSONValue(json, "uploadKey"),
                UploadExpiration = JSONUtils.LookupJSONDateValue(json, "uploadExpiration"),
                UrlExpiration = JSONUtils.LookupJSONDateValue(json, "urlExpiration"),
                Urls = (json["urls"] as JArray)?.Select(x => x.ToString()).ToList() ?? new List<string>()
            };
            // Logs the answer's fields at Debug level; nothing is logged when _log is null.
            info.output(x => _log?.Debug(x));
            return info;
        }

        /// <summary>
        /// Completes the upload of all parts; the eTags are those of the parts, in part order.
        /// </summary>
        internal SignedS3CompletedUpload completeUpload(string uploadKey, long size, IList<string> eTags)
        {
            var body = new JObject { ["uploadKey"] = uploadKey };
            // A size of 0 or less is left out of the body, and so is a null eTags list.
            if (size > 0)
                body["size"] = size;
            if (eTags != null)
                body["eTags"] = new JArray(eTags);
            IRestResponse response = null;
            if (!_reqRespHelper.SendPostRequest(objectResource + "/signeds3upload", _getAccessToken(), body.ToString(Formatting.None), "application/json", ref response))
                throw new ForgeApiException("Completing the signed upload failed: ", response);
            // The answer body is deserialized into SignedS3CompletedUpload; a failed post throws
            // before this point.
            return JsonConvert.DeserializeObject<SignedS3CompletedUpload>(response.Content);
        }

        /// <summary>
        /// An object keeps its property names as keys. An array is keyed by one-based position, so
        /// ["a","b"] gives { part1: "a", part2: "b" }. A missing token, or any other kind, gives
        /// null.
        /// </summary>
        private static IDictionary<string, string> toDictionary(JToken token)
        {
            if (token is JObject obj)
                return obj.Properties().ToDictionary(p => p.Name, p => p.Value.ToString());
            if (token is JArray array)
                return array.Select((x, i) => new { x, i }).ToDictionary(p => "part" + (p.i + 1), p => p.x.ToString());
            return null;
        }
    }
}
