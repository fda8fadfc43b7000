using System;
using System.Globalization;
using System.Linq;
using log4net;
using Newtonsoft.Json.Linq;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Look-ups in service answers by dotted path, e.g. "data.attributes.displayName". A missing
    /// value gives "" (or the given default), never an exception; with logIfMissing set the miss
    /// is logged.
    /// </summary>
    public static class JSONUtils
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(JSONUtils));

        private static JToken lookupToken(JToken json, string path, bool logIfMissing)
        {
            JToken token = json;
            foreach (var part in path.Split('.'))
            {
                token = (token as JObject)?[part];
                if (token == null)
                    break;
            }
            if ((token == null || token.Type == JTokenType.Null) && logIfMissing)
                _log.Debug($"JSON value '{path}' is missing.");
            return token == null || token.Type == JTokenType.Null ? null : token;
        }

        public static string LookupJSONValue(JToken json, string path, bool logIfMissing = false)
        {
            var token = lookupToken(json, path, logIfMissing);
            if (token == null)
                return "";
            // Dates keep the service's round-trip form rather than the local culture's.
            if (token.Type == JTokenType.Date)
                return ((DateTime)token).ToString("o", CultureInfo.InvariantCulture);
            return token.ToString();
        }

        public static string LookupJSONValueNum(JToken json, string path, int defaultValue, bool logIfMissing)
        {
            var value = LookupJSONValue(json, path, logIfMissing);
            return string.IsNullOrEmpty(value) ? defaultValue.ToString() : value;
        }

        /// <summary>
        /// A missing or unreadable date gives DateTimeUtils.MinDateTime().
        /// </summary>
        public static DateTime LookupJSONDateValue(JToken json, string path, bool logIfMissing = false)
        {
            var token = lookupToken(json, path, logIfMissing);
            if (token == null)
                return DateTimeUtils.MinDateTime();
            if (token.Type == JTokenType.Date)
                return (DateTime)token;
            DateTime result;
            if (DateTime.TryParse(token.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result))
                return result;
            return DateTimeUtils.MinDateTime();
        }

        /// <summary>
        /// The values of an array joined with commas, e.g. scopes ["b360project.x","global"].
        /// </summary>
        public static string LookupJSONChildrenAsString(JToken json, string path, bool logIfMissing)
        {
            var token = lookupToken(json, path, logIfMissing);
            if (token == null)
                return "";
            if (token is JArray array)
                return string.Join(",", array.Select(x => x.ToString()));
            return token.ToString();
        }

        /// <summary>
        /// The folder's name or display name, as chosen; the other one when the chosen one is empty.
        /// </summary>
        public static string LookupJSONFolderNameValue(JToken folderJson, bool useNameForFolderName)
        {
            var name = LookupJSONValue(folderJson, "attributes.name");
            var displayName = LookupJSONValue(folderJson, "attributes.displayName");
            if (useNameForFolderName)
                return string.IsNullOrEmpty(name) ? displayName : name;
            return string.IsNullOrEmpty(displayName) ? name : displayName;
        }

        /// <summary>
        /// Reads the next page link under "links" (e.g. path "next.href"). Returns true and sets
        /// nextHref when there is another page; otherwise clears nextHref.
        /// </summary>
        public static bool getHREFNext(ref string nextHref, JToken json, string path)
        {
            nextHref = LookupJSONValue(json, "links." + path);
            return !string.IsNullOrEmpty(nextHref);
        }
    }
}
