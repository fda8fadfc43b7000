using System;
using System.Linq;

namespace Dalrafen.SkyScraperApiProxy
{
    public static class BIM360Utils
    {
        public static bool IsFormattedUrn(string urn)
        {
            return urn.IsProperlyFormattedUrn(null);
        }

        /// <summary>
        /// Removes the first of the given prefixes the text starts with, e.g.
        /// ("items:autodesk.bim360:File", "items", "versions") gives ":autodesk.bim360:File".
        /// </summary>
        public static string removeStartString(string text, params string[] starts)
        {
            if (string.IsNullOrEmpty(text))
                return text ?? "";
            var start = starts.FirstOrDefault(s => text.StartsWith(s, StringComparison.OrdinalIgnoreCase));
            return start == null ? text : text.Substring(start.Length);
        }

        /// <summary>
        /// The last part of an extension type, e.g. "items:autodesk.bim360:C4RModel" gives "C4RModel".
        /// </summary>
        public static string PrintableFileType(string fileType)
        {
            if (string.IsNullOrEmpty(fileType))
                return "(unknown)";
            return fileType.Substring(fileType.LastIndexOf(':') + 1);
        }

        /// <summary>
        /// The data centre of a urn from its "urn:adsk.{region}:" part, e.g. wipemea gives "EMEA";
        /// "US" for the US centre and anything unknown.
        /// </summary>
        public static string getRegionForUrn(string urn)
        {
            var parts = (urn ?? "").Split(':');
            var centre = parts.Length > 1 ? parts[1].Replace("adsk.", "") : "";
            switch (centre)
            {
                case "wipemea":
                    return "EMEA";
                case "wipprodanz":
                    return "AUS";
                case "wips2nfl":
                    return "JPN";
                case "wips5jku":
                    return "DEU";
                case "wips9vkd":
                    return "IND";
                case "wipsa3f7":
                    return "GBR";
                case "wips7bwc":
                    return "CAN";
                default:
                    return "US";
            }
        }
    }
}
