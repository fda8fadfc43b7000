using System;
using System.Collections.Generic;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Storage (object store) locations of items: finds them, splits them into bucket and object
    /// key, and reads their size from the bucket.
    /// </summary>
    public class BIM360Storage
    {
        public enum STORAGE_POSITION { BUCKET = 0, OBJECT_KEY = 1 }

        private readonly Func<string> _getAccessToken;
        private readonly HTTPClientRequest _reqRespHelper;
        private readonly ILog _log;

        public BIM360Storage(Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
        {
            _getAccessToken = getAccessToken;
            _reqRespHelper = reqRespHelper;
            _log = log;
        }

        /// <summary>
        /// "urn:adsk.objects:os.object:wip.dm.prod/abc.rvt" (or its storage link) gives
        /// { "wip.dm.prod", "abc.rvt" }; anything else gives null.
        /// </summary>
        public static string[] GetBucketAndObjectKey(string storageLocation)
        {
            var urn = storageLocation.FormatStorageLocation();
            if (string.IsNullOrEmpty(urn))
                return null;
            var path = urn.Substring(urn.LastIndexOf(':') + 1);
            int slash = path.IndexOf('/');
            if (slash <= 0 || slash == path.Length - 1)
                return null;
            return new[] { path.Substring(0, slash), path.Substring(slash + 1) };
        }

        /// <summary>
        /// The storage location and size of the item's tip version. On failure Item2 is -999 and
        /// Item1 holds the details.
        /// </summary>
        internal Tuple<string, long> GetStorageLocation(string modelUrn, string fileName, string projectId)
        {
            IRestResponse response = null;
            if (!_reqRespHelper.SendGETRequest("/data/v1/projects/" + projectId + "/items/" + modelUrn + "/tip", _getAccessToken(), null, ref response))
                return new Tuple<string, long>(ResponseFormatter.FormatResponseShort("Tip of " + fileName + " returned error: ", response), -999);
            var tip = JsonConvert.DeserializeObject<JObject>(response.Content);
            return storageOfVersion(tip?["data"] as JObject);
        }

        /// <summary>
        /// From an item answer (content) whose included tip version has no storage link: the
        /// storage id of that version, or else the item's tip looked up again.
        /// </summary>
        internal Tuple<string, long> GetStorageLocation(string content, string itemId, string itemName, string projectId)
        {
            var item = JsonConvert.DeserializeObject<JObject>(content);
            var included = (item?["included"] as JArray)?.First as JObject;
            var result = storageOfVersion(included);
            if (!string.IsNullOrEmpty(result.Item1))
                return result;
            _log?.Debug("No storage in item answer for " + itemName + ", reading its tip.");
            return GetStorageLocation(itemId, itemName, projectId);
        }

        private static Tuple<string, long> storageOfVersion(JObject version)
        {
            if (version == null)
                return new Tuple<string, long>("", 0);
            var location = JSONUtils.LookupJSONValue(version, "relationships.storage.meta.link.href");
            if (string.IsNullOrEmpty(location))
                location = JSONUtils.LookupJSONValue(version, "relationships.storage.data.id");
            long size;
            long.TryParse(JSONUtils.LookupJSONValue(version, "attributes.storageSize"), out size);
            return new Tuple<string, long>(location, size);
        }

        /// <summary>
        /// The object's size from the bucket's object details; 0 when it cannot be read.
        /// </summary>
        internal long GetModelSizeFromOSBucket(string storageLocation)
        {
            var bucketAndKey = GetBucketAndObjectKey(storageLocation);
            if (bucketAndKey == null)
                return 0;
            IRestResponse response = null;
            if (!_reqRespHelper.SendGETRequest($"/oss/v2/buckets/{bucketAndKey[(int)STORAGE_POSITION.BUCKET]}/objects/{bucketAndKey[(int)STORAGE_POSITION.OBJECT_KEY]}/details",
                    _getAccessToken(), null, ref response))
            {
                _log?.Warn(ResponseFormatter.FormatResponseShort("Object details returned error: ", response));
                return 0;
            }
            long size;
            long.TryParse(JSONUtils.LookupJSONValue(JsonConvert.DeserializeObject<JObject>(response.Content), "size"), out size);
            return size;
        }
    }
}
