/*
 * Declares an internal model class, visible only inside its assembly, with no members.
 */
using System.Xml.Serialization;

namespace DalrafenAconexApi.Models
{
    internal class AconexField
    {
    }
}
