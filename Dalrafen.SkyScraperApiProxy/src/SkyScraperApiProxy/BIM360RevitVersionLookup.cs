using System;
using System.Linq;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Finds the Revit version a model was saved in: from the version's extension data when the
    /// service gives it, else from the "Document Information" of the model derivative manifest.
    /// </summary>
    internal class BIM360RevitVersionLookup
    {
        private readonly Func<string> _getAccessToken;
        private readonly HTTPClientRequest _reqRespHelper;
        private readonly ILog _log;

        internal BIM360RevitVersionLookup(Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
        {
            _getAccessToken = getAccessToken;
            _reqRespHelper = reqRespHelper;
            _log = log;
        }

        /// <summary>
        /// Sets the project's Revit version from this model when the project has none yet.
        /// </summary>
        internal void populateProjectRevitVersion(SkyScraperApiProject project, ItemJSONParser itemParser)
        {
            if (!string.IsNullOrEmpty(project.RevitVersion))
                return;
            var version = itemParser.GetFromVersion("attributes.extension.data.revitProjectVersion");
            if (string.IsNullOrEmpty(version))
            {
                var derivativeId = itemParser.GetFromVersion("relationships.derivatives.data.id");
                if (!string.IsNullOrEmpty(derivativeId))
                    version = GetRevitVersionForDocument(derivativeId, itemParser.Storage, itemParser.Name);
            }
            if (!string.IsNullOrEmpty(version))
                project.RevitVersion = version;
        }

        /// <summary>
        /// The RVTVersion of the derivative's document information, or "" when not found.
        /// </summary>
        internal string GetRevitVersionForDocument(string derivativeId, string storageLocation, string name)
        {
            IRestResponse response = null;
            if (!_reqRespHelper.SendGETRequest("/modelderivative/v2/designdata/" + derivativeId + "/manifest", _getAccessToken(), null, ref response))
            {
                _log?.Debug(ResponseFormatter.FormatResponseShort($"Manifest of {name} ({storageLocation}) returned error: ", response));
                return "";
            }
            var manifest = JsonConvert.DeserializeObject<JObject>(response.Content);
            var derivatives = manifest?["derivatives"] as JArray;
            return derivatives?.OfType<JObject>()
                       .Select(d => JSONUtils.LookupJSONValue(d, "properties.Document Information.RVTVersion"))
                       .FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";
        }
    }
}
