using System.Linq;
using Newtonsoft.Json.Linq;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Helpers for the ids and "included" blocks of the data management answers.
    /// </summary>
    public static class BIM360JSONHelper
    {
        /// <summary>
        /// The bare id of a urn: "urn:adsk.wipprod:dm.lineage:AbC" gives "AbC" and
        /// "urn:adsk.wipprod:fs.file:vf.AbC?version=3" gives "vf.AbC".
        /// </summary>
        public static string removeExtraUrn(string urn)
        {
            if (string.IsNullOrEmpty(urn))
                return "";
            var id = removeEndVersion(urn);
            return id.Substring(id.LastIndexOf(':') + 1);
        }

        /// <summary>
        /// The urn without its "?version=N" part.
        /// </summary>
        public static string removeEndVersion(string urn)
        {
            if (string.IsNullOrEmpty(urn))
                return "";
            int i = urn.IndexOf("?version=");
            return i < 0 ? urn : urn.Substring(0, i);
        }

        /// <summary>
        /// The N of a version urn's "?version=N", or "" when it has none.
        /// </summary>
        public static string getTipVersionNumber(string urn)
        {
            if (string.IsNullOrEmpty(urn))
                return "";
            int i = urn.IndexOf("?version=");
            return i < 0 ? "" : urn.Substring(i + "?version=".Length);
        }

        /// <summary>
        /// For a folder contents item: its tip version among the included versions.
        /// </summary>
        public static JObject GetAssociateTipVersion(JObject itemJSON, JArray included)
        {
            var tipId = JSONUtils.LookupJSONValue(itemJSON, "relationships.tip.data.id");
            return findById(included, tipId);
        }

        /// <summary>
        /// For a search result version: its item among the included items.
        /// </summary>
        public static JObject GetAssociateItem(JObject versionJSON, JArray included)
        {
            var itemId = JSONUtils.LookupJSONValue(versionJSON, "relationships.item.data.id");
            return findById(included, itemId);
        }

        private static JObject findById(JArray included, string id)
        {
            if (included == null || string.IsNullOrEmpty(id))
                return null;
            return included.OfType<JObject>().FirstOrDefault(x => (string)x["id"] == id);
        }
    }
}
