/*
 * Declares a public class with no members, fields or behavior.
 */
using System.Xml.Serialization;

namespace DalrafenAconexApi.Models {
    public class AconexDocumentMetadata {

    }
}
