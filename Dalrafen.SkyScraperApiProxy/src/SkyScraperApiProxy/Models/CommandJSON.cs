/*
 * Shapes the bodies of data management commands. CommandJSON reuses Jsonapi and Data from
 * Dalrafen.SkyScraperMonitor.Models. CommandPermissionsJSON nests its own types:
 * attributes.extension carries a type, a version and a list of required actions, and
 * relationships.resources lists the resources the check covers.
 */
using System.Collections.Generic;
using Dalrafen.SkyScraperMonitor.Models;

namespace Dalrafen.SkyScraperApiProxy.Models
{
    /// <summary>
    /// Body of a data management command on items.
    /// </summary>
    public class CommandJSON
    {
        public Jsonapi jsonapi { get; set; }
        public Data data { get; set; }
    }

    /// <summary>
    /// Body of a CheckPermission command on folders.
    /// </summary>
    public class CommandPermissionsJSON
    {
        public Jsonapi jsonapi { get; set; }
        public DataForPermissions data { get; set; }
    }

    public class Datum
    {
        public string type { get; set; }
        public string id { get; set; }
    }

    public class DataForPermissions
    {
        public string type { get; set; }
        public AttributesForPermissions attributes { get; set; }
        public RelationshipsForPermissions relationships { get; set; }
    }

    public class AttributesForPermissions
    {
        public ExtensionForPermissions extension { get; set; }
    }

    public class ExtensionForPermissions
    {
        public string type { get; set; }
        public string version { get; set; }
        public RequiredActions data { get; set; }
    }

    public class RequiredActions
    {
        /// <summary>
        /// The actions whose permission the CheckPermission command asks about.
        /// </summary>
        public List<string> requiredActions { get; set; }
    }

    public class RelationshipsForPermissions
    {
        public Resources resources { get; set; }
    }

    public class Resources
    {
        /// <summary>
        /// Each Datum names one resource by its type and id.
        /// </summary>
        public List<Datum> data { get; set; }
    }
}
