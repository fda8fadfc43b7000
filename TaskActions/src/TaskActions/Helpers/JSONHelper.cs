using Newtonsoft.Json.Linq;

namespace TaskActions.Helpers
{
    /// <summary>
    /// Look-ups in service answers by dotted path, e.g. "data.attributes.extension.type".
    /// </summary>
    public static class JSONHelper
    {
        /// <summary>
        /// The value at path, else at alternatePath (when given), else null.
        /// </summary>
        public static string LookupJSONValue(JToken json, string path, string alternatePath)
        {
            var token = json?.SelectToken(path);
            if ((token == null || token.Type == JTokenType.Null) && alternatePath != null)
                token = json.SelectToken(alternatePath);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }
    }
}
