using System;

namespace Dalrafen.SkyScraperMonitor.Models
{
    public class TipVersion
    {
        public TipVersion(string name, string versionId, string id, string version, string size, DateTime? modificationDate)
        {
            this.Name = name;
            this.VersionUrn  = versionId;
            this.Id = id;
            this.Size = size;
            this.Version = version;
            // A missing date becomes the construction time in UTC, not the server time.
            this.ModificationDate = modificationDate.HasValue ? modificationDate.Value : DateTime.UtcNow;
        }
        public TipVersion() { }

        public string Name { get; internal set; }
        /// <summary>
        /// Essential for doing the actual download from forge.
        /// </summary>
        public string VersionUrn { get; internal set; }
        /// <summary>
        /// The current version number of this file.
        /// </summary>
        public string Version { get; internal set; }
        /// <summary>
        /// Last server modification date.
        /// </summary>
        public DateTime ModificationDate { get; internal set; }
        /// <summary>
        /// Often duplicated to the version urn.
        /// </summary>
        public string Id { get; internal set; }
        /// <summary>
        /// the file size
        /// </summary>
        public string Size { get; internal set; }
        public long SizeL {
            get {
                long val;
                // Unparsable or null text gives 0, as does VersionL below.
                long.TryParse (this.Size, out val);
                return val;
            }
        }

        public long VersionL
        {
            get
            {
                long val;
                long.TryParse(this.Version, out val);
                return val;
            }
        }
    }
}
