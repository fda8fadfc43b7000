using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrafen.SkyScraperApiProxy
{
    public class BIM360ApprovalStatus
    {
        public string label { get; set; }
        public string value { get; set; }
    }

    public class BIM360CustomAttribute
    {
        public int id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }

    public class BIM360DocumentMetadata
    {
        public string urn { get; set; } // A unique identifier for a document. Do not include the trailing slash, e.g. / .
        public string itemUrn { get; set; } // A unique identifier for an item. Do not include the trailing slash, e.g. / .
        public string name { get; set; }
        public string title { get; set; }
        public string number { get; set; }
        /// <summary>
        /// Deserialized from the ISO time in the response; a missing value becomes
        /// DateTime.MinValue.
        /// </summary>
        public DateTime createTime { get; set; } // Time the document was created, e.g. 2018-01-01T01:30:00.000Z
        public string createUserId { get; set; }
        public string createUserName { get; set; }
        public DateTime lastModifiedTime { get; set; } // Time the document was modified, e.g. 2018-01-01T01:30:00.000Z
        public string lastModifiedUserId { get; set; }
        public string lastModifiedUserName { get; set; }
        public string storageUrn { get; set; } // Before submisson document library, e.g. urn:adsk.objects:os.object:bucketName/objectName
        public string description { get; set; }
        /// <summary>
        /// Size of the stored object as a 64-bit count, so large files fit.
        /// </summary>
        public long storageSize { get; set; }
        public int revisionNumber { get; set; }
        public BIM360ApprovalStatus approvalStatus { get; set; }

        public List<BIM360CustomAttribute> customAttributes { get; set; }
        
        /// <summary>
        /// Matches the attribute name case-insensitively and returns an empty string when it is
        /// absent. Throws if customAttributes is null or an attribute has a null name.
        /// </summary>
        public string GetDalrafenHash()
        {
            var t = customAttributes.FirstOrDefault(x => x.name.ToUpper() == "DALRAFENHASH");
            if (t != null)
            {
                return t.value;
            }
            return "";
        }
    }

    // Error Object
    public class BIM360MetadataError
    {
        // For PatchAsync
        public string urn { get; set; }

        public string code { get; set; }

        public string title { get; set; }

        public string detail { get; set; }
    }

    // Generated from the results of https://forge.autodesk.com/en/docs/bim360/v1/reference/http/metadata-management-GET-batch
    public class BIM360MetadataGetResponse
    {
        public List<BIM360DocumentMetadata> results { get; set; }

        public List<BIM360MetadataError> errors { get; set; }
    }


}
