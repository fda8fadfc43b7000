/*
 * Describes a stored model whose size and version are held as strings, and derives values from
 * them. SizeL and VersionL parse those strings, FullName joins the folder path and name, and the
 * Urn getter formats the stored raw urn for the current Region on every read. FormatUrn prefixes
 * bare ids with a region-specific lineage segment chosen by validRegionForId. The default
 * constructor sets most strings to empty values, the default MIME type and the region "US".
 */
using System;
using System.IO;

namespace Dalrafen.SkyScraperApiProxy
{
    public class SkyScraperApiModel
    {
        string _urn;

        public string FolderId { get; set; }

        public string ProjectId { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string MimeType { get; set; }

        public string Size { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastUpdated { get; set; }

        public string Urn
        {
            get
            {
                // Formatting happens on read, so changing Region after setting Urn changes what is
                // returned; an empty raw urn is returned unchanged.
                if (!string.IsNullOrEmpty(_urn))
                    return FormatUrn(_urn, Region);
                return _urn;
            }
            set
            {
                _urn = value;
            }
        }

        internal bool IsBIM360()
        {
            // An empty ProjectId also counts as BIM360.
            return string.IsNullOrEmpty(ProjectId) || ProjectId.StartsWith("b.");
        }

        public string Guid { get; set; }

        public string FolderPath { get; set; }

        public string ProjectGuid { get; set; }

        public string StorageLocation { get; set; }

        public string Region { get; set; }

        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(FolderPath))
                {
                    return Path.Combine(FolderPath, Name);
                }
                return Name;
            }
        }

        public long SizeL
        {
            get
            {
                // A failed parse leaves v at 0, so "abc" or an empty Size gives 0 while "1024"
                // gives 1024.
                long.TryParse(Size, out var v);
                return v;
            }
        }

        public long VersionL
        {
            get
            {
                long.TryParse(Version, out var v);
                return v;
            }
        }

        public SkyScraperApiModel()
        {
            MimeType = "application/vnd.autodesk.r360";
            FolderId = FolderPath = "";
            Size = "";
            Version = "";
            LastUpdated = DateTimeUtils.MinDateTime();
            Created = DateTimeUtils.MinDateTime();
            ProjectId = "";
            Id = _urn = Name = "";
            Guid = ProjectGuid = StorageLocation = "";
            Region = "US";
        }

        public SkyScraperApiModel(SkyScraperApiModel m)
        {
            // Calling ToString requires the source's ProjectId and Version to be non-null.
            ProjectId = m.ProjectId.ToString();
            Id = m.Id;
            Urn = m.Urn;
            Name = m.Name;

            FolderId = m.FolderId;
            FolderPath = m.FolderPath;

            MimeType = m.MimeType;
            Version = m.Version.ToString();
            Size = m.Size;
            Created = m.Created;
            LastUpdated = m.LastUpdated;
            Guid = m.Guid;
            ProjectGuid = m.ProjectGuid;

            StorageLocation = m.StorageLocation;
            Region = m.Region;
        }

        public void SetSizeL(long s)
        {
            string curSize = Size;

            // Keeps a non-zero existing size and fills in s only when Size is empty or zero: ""
            // with 500 gives "500", but "200" stays "200". A non-numeric Size makes
            // Convert.ToInt64 throw FormatException.
            long l = string.IsNullOrEmpty(curSize) ? 0 : Convert.ToInt64(curSize);

            if (string.IsNullOrEmpty(curSize) || l == 0)
            {
                curSize = s.ToString();
            }

            Size = curSize;
        }

        /// <summary>
        /// The default constructor sets this MIME type, so a new model counts as a cloud model
        /// until MimeType changes.
        /// </summary>
        public bool IsCloudModel => string.IsNullOrEmpty(MimeType) || MimeType == "application/vnd.autodesk.r360";

        /// <summary>
        /// A case-insensitive suffix test, so "Tower.RVT" gives true; Name must be non-null.
        /// </summary>
        public bool IsRevitModel => Name.ToLower().EndsWith("rvt");

        public static string FormatUrn(string urn, string region)
        {
            if (string.IsNullOrEmpty(urn)) return "";

            // A urn that the IsProperlyFormattedUrn extension accepts for the region is returned
            // as is.
            if (urn.IsProperlyFormattedUrn(region))
                return urn;

            // A null or empty region uses the same segment as "US"; with "EMEA", "abc" becomes
            // "urn:adsk.wipemea:dm.lineage:abc".
            string regionStr = "wipprod";
            if (!string.IsNullOrEmpty(region))
            {
                regionStr = validRegionForId(region);
            }

            return "urn:adsk." + regionStr + ":dm.lineage:" + urn;
        }

        private static string validRegionForId(string region)
        {
            // Matching is case-sensitive, APAC and AUS share a segment, and any unlisted code gets
            // the US segment.
            switch (region)
            {
                case "US":
                    return "wipprod";
                case "EMEA":
                    return "wipemea";
                case "APAC":
                    return "wipprodanz";
                case "AUS":
                    return "wipprodanz";
                case "JPN":
                    return "wips2nfl";
                case "DEU":
                    return "wips5jku";
                case "IND":
                    return "wips9vkd";
                case "GBR":
                    return "wipsa3f7";
                case "CAN":
                    return "wips7bwc";
                default:
                    return "wipprod";
            }
        }

        internal void LogToOutput()
        {
            string b = "Syscraper Api Model: " + Name + " : " + Id;
            b += Environment.NewLine + " => Project: " + ProjectId;
            b += Environment.NewLine + " => Urn: " + Urn;
            b += Environment.NewLine + " => Folder: " + FolderId + " : " + FolderPath;
            b += Environment.NewLine + " => Guid: " + Guid;
            b += Environment.NewLine + " => ProjectGuid: " + ProjectGuid;
            b += Environment.NewLine + " => Size: " + Size;
            b += Environment.NewLine + " => MimeType: " + MimeType;
        }

        public bool HasSize()
        {
            // Empty, non-numeric or zero sizes report false.
            if (string.IsNullOrEmpty(Size)) return false;

            int.TryParse(Size, out int t);
            return t != 0;
        }
    }
}
