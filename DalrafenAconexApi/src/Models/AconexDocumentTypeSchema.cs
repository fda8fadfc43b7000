/*
 * Declares a public model class that holds no fields and defines no members.
 */
namespace DalrafenAconexApi.Models
{
    public class AconexDocumentTypeSchema
    {
    }
}
