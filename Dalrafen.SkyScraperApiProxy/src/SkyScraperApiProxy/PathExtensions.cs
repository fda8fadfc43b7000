using System;
using System.Linq;

namespace Dalrafen.SkyScraperApiProxy
{
    public static class PathExtensions
    {
        /// <summary>
        /// True when one of the path's folders is a bare GUID, i.e. a folder whose name could not
        /// be read (a deleted or hidden parent).
        /// </summary>
        public static bool ContainsGuid(this string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            Guid g;
            return path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Any(part => Guid.TryParseExact(part, "D", out g));
        }

        /// <summary>
        /// The folder path parts joined with '/', for log messages.
        /// </summary>
        public static string getPrintablePath(this string[] path)
        {
            return path == null ? "(none)" : string.Join("/", path);
        }
    }

    public static class StringExtensions
    {
        private const string ObjectUrnPrefix = "urn:adsk.objects:os.object:";

        /// <summary>
        /// True for a urn that already carries its "urn:adsk." prefix (lineage, item or version urn).
        /// </summary>
        public static bool IsProperlyFormattedUrn(this string urn, string region)
        {
            return !string.IsNullOrEmpty(urn) && urn.StartsWith("urn:adsk.", StringComparison.OrdinalIgnoreCase) && urn.Count(c => c == ':') >= 3;
        }

        /// <summary>
        /// An error title that is a bare code (no spaces, e.g. "ERR_BAD_INPUT") says little; the
        /// detail is shown instead.
        /// </summary>
        public static bool IsCrypticMessage(this string message)
        {
            return !string.IsNullOrEmpty(message) && !message.Trim().Contains(' ');
        }

        /// <summary>
        /// Turns a storage link ("https://.../oss/v2/buckets/{bucket}/objects/{object}?scopes=...")
        /// into the storage urn "urn:adsk.objects:os.object:{bucket}/{object}". A urn is returned
        /// unchanged.
        /// </summary>
        public static string FormatStorageLocation(this string storageLocation)
        {
            if (string.IsNullOrEmpty(storageLocation) || storageLocation.StartsWith(ObjectUrnPrefix))
                return storageLocation;
            var path = storageLocation.Split('?')[0];
            int b = path.IndexOf("/buckets/", StringComparison.OrdinalIgnoreCase);
            int o = path.IndexOf("/objects/", StringComparison.OrdinalIgnoreCase);
            if (b < 0 || o < b)
                return storageLocation;
            var bucket = path.Substring(b + "/buckets/".Length, o - b - "/buckets/".Length);
            var objectKey = Uri.UnescapeDataString(path.Substring(o + "/objects/".Length));
            return ObjectUrnPrefix + bucket + "/" + objectKey;
        }
    }
}
