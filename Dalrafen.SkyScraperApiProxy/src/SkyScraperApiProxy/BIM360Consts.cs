/*
 * Holds the BIM 360 type and mime strings, the accepted region codes and size and count limits
 * that the proxy compares against API data. The type strings come in a bare form and in forms
 * prefixed with "items:", "versions:" or "derived:". The two helper methods choose a type or mime
 * string from a search flag.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Dalrafen.SkyScraperApiProxy
{
    public static class BIM360Consts
    {
        public const int SIGNED_URL_MAX_COUNT = 25;
        /// <summary>
        /// Format template for other mime types: string.Format(otherMimeType, ".revit") produces
        /// the same text as revitMimeType.
        /// </summary>
        public const string otherMimeType = "application/vnd.autodesk{0}";
        public const string revitMimeType = "application/vnd.autodesk.revit";
        public const string revitCloudMimeType = "application/vnd.autodesk.r360";
        public const string bim360ViewableType = "autodesk.bim360:Document";
        public const string bim360CloudWorksharedExtensionType = "autodesk.bim360:C4RModel";
        public const string bim360CloudModelExtensionType = "autodesk.bim360:CloudModel";
        public const string bim360ItemViewableType = "items:autodesk.bim360:Document";
        public const string bim360VersionViewableType = "versions:autodesk.bim360:Document";
        public const string bim360ItemCloudExtensionType = "items:autodesk.bim360:C4RModel";
        public const string bim360VersionCloudExtensionType = "versions:autodesk.bim360:C4RModel";
        public const string bim360FileType = "autodesk.bim360:File";
        public const string bim360ItemFileType = "items:autodesk.bim360:File";
        public const string bim360VersionFileType = "versions:autodesk.bim360:File";
        public const string derivedPlan = "derived:autodesk.bim360:FileToDocument";
        public const string derivedPlanCopied = "derived:autodesk.bim360:CopyDocument";
        public const string bim360FolderType = "folders:autodesk.bim360:Folder";
        /// <summary>
        /// Region codes are upper case, and List.Contains compares them by exact, case-sensitive
        /// match.
        /// </summary>
        public static readonly List<string> ValidRegions = new List<string>() { "US", "EMEA", "AUS", "APAC", "JPN", "DEU", "IND", "GBR", "CAN" };

        /// <summary>
        /// 200 × 1024 × 1024 = 209,715,200 bytes.
        /// </summary>
        public static long TWO_HUNDRED_MB_IN_BYTES => 209715200;
        internal const string DELETED_KEYWORD = "{{Deleted}}";








        /// <summary>
        /// With search true it returns the "versions:"-prefixed C4RModel type. With search false it
        /// returns the bare C4RModel type.
        /// </summary>
        public static string CloudBIM360ExtensionType(bool search)
        {
            return search ? BIM360Consts.bim360VersionCloudExtensionType :BIM360Consts.bim360CloudWorksharedExtensionType;
        }

        public static string CloudBIM360MimeType(bool search)
        {
            return revitCloudMimeType;
        }
    }
}
