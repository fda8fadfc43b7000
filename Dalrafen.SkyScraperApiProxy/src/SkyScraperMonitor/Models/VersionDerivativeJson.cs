/*
 * Plain property bags shaped like a JSON:API item and version document: a top-level jsonapi
 * version, a data object with type, id and attributes, plus links and relationships that point to
 * related resources. Property names are lower-case to mirror the JSON keys they carry. Several
 * small types (Self, Related, WebView, Schema, Link) each hold only an href. Extension and Jsonapi
 * are also reused by JobResultModel.
 */
using System;

namespace Dalrafen.SkyScraperMonitor.Models
{
    /// <summary>
    /// Attribute block for an item or version; versionNumber is typed int, and storageSize is typed
    /// long so large files fit.
    /// </summary>
    public class Attributes
    {
        public string name { get; set; }
        public string displayName { get; set; }
        /// <summary>
        /// createTime and lastModifiedTime are non-nullable, so a document without them leaves
        /// DateTime.MinValue.
        /// </summary>
        public DateTime createTime { get; set; }
        public string createUserId { get; set; }
        public string createUserName { get; set; }
        public DateTime lastModifiedTime { get; set; }
        public string lastModifiedUserId { get; set; }
        public string lastModifiedUserName { get; set; }
        public int versionNumber { get; set; }
        public string mimeType { get; set; }
        public long storageSize { get; set; }
        public string fileType { get; set; }
        /// <summary>
        /// Wraps the type-specific ExtensionData, which holds per-version details such as model and
        /// processing state fields.
        /// </summary>
        public Extension extension { get; set; }
    }

    public class Data
    {
        public string type { get; set; }
        public string id { get; set; }
        public Attributes attributes { get; set; }
        public Links links { get; set; }
        public Relationships relationships { get; set; }
    }

    public class ExtensionData
    {
        public int modelVersion { get; set; }
        public bool hasLinks { get; set; }
        public bool isCompositeDesign { get; set; }
        public string mimeType { get; set; }
        public int revitProjectVersion { get; set; }
        public string compositeParentFile { get; set; }
        public string projectGuid { get; set; }
        public string publishType { get; set; }
        public string originalItemUrn { get; set; }
        public string modelType { get; set; }
        public string latestEpisodeGuid { get; set; }
        public string modelGuid { get; set; }
        public string processState { get; set; }
        public string extractionState { get; set; }
        public string splittingState { get; set; }
        public string reviewState { get; set; }
        public string revisionDisplayLabel { get; set; }
        public string sourceFileName { get; set; }
        public string conformingStatus { get; set; }
    }

    public class Derivatives
    {
        public Data data { get; set; }
        public Meta meta { get; set; }
    }

    public class DownloadFormats
    {
        public Links links { get; set; }
    }

    /// <summary>
    /// Shared by version attributes here and by CommandAttributes, so a change to its shape affects
    /// both responses.
    /// </summary>
    public class Extension
    {
        public string type { get; set; }
        public string version { get; set; }
        public Schema schema { get; set; }
        public ExtensionData data { get; set; }
    }

    public class Item
    {
        public Data data { get; set; }
        public Links links { get; set; }
    }

    public class Jsonapi
    {
        public string version { get; set; }
    }

    public class Link
    {
        public string href { get; set; }
    }

    /// <summary>
    /// Links contains a property of its own type, so links can nest to any depth the JSON supplies.
    /// </summary>
    public class Links
    {
        public Self self { get; set; }
        public WebView webView { get; set; }
        public Related related { get; set; }
        public Links links { get; set; }
    }

    public class Meta
    {
        public Link link { get; set; }
    }

    public class Refs
    {
        public Links links { get; set; }
    }

    public class Related
    {
        public string href { get; set; }
    }

    /// <summary>
    /// Each relationship is its own small wrapper; Derivatives, Storage and Thumbnails all pair a
    /// data object with a meta link.
    /// </summary>
    public class Relationships
    {
        public Item item { get; set; }
        public Links links { get; set; }
        public Refs refs { get; set; }
        public DownloadFormats downloadFormats { get; set; }
        public Derivatives derivatives { get; set; }
        public Thumbnails thumbnails { get; set; }
        public Storage storage { get; set; }
        /// <summary>
        /// Uses a resources type from the Dalrafen.SkyScraperApiProxy.Models namespace rather than
        /// this one.
        /// </summary>
        public Dalrafen.SkyScraperApiProxy.Models.Resources resources { get; set; }
    }

    /// <summary>
    /// Top-level shape for a single item tip response: the jsonapi version, links, and one data
    /// object.
    /// </summary>
    public class ItemTipModel
    {
        public Jsonapi jsonapi { get; set; }
        public Links links { get; set; }
        public Data data { get; set; }
    }

    public class Schema
    {
        public string href { get; set; }
    }

    public class Self
    {
        public string href { get; set; }
    }

    public class Storage
    {
        public Data data { get; set; }
        public Meta meta { get; set; }
    }

    public class Thumbnails
    {
        public Data data { get; set; }
        public Meta meta { get; set; }
    }

    public class WebView
    {
        public string href { get; set; }
    }
}
