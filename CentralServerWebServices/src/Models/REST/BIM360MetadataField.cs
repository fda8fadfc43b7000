using System.Collections.Generic;

namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// A metadata field of a BIM360 folder: built in, or custom with its allowed values.
    /// </summary>
    public class BIM360MetadataField
    {
        public string type { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public List<string> arrayValues { get; set; }
    }
}
