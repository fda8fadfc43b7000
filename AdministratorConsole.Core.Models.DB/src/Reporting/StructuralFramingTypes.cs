/*
 * Holds one structural framing type row keyed by UniqueId. It declares RevitElement's key and
 * model fields itself, and the ForeignKey attribute ties ModelRefId to the RevitModel navigation
 * property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per structural framing type exported from a model.
    /// </summary>
    public class StructuralFramingTypes : ODataModel
    {
        [Key]
        public string UniqueId { get; set; }

        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }

        public long? Id { get; set; }

        public string FamilyName { get; set; }

        public string TypeName { get; set; }

        public RevitModel RevitModel { get; set; }

        public StructuralFramingTypes()
        { }
    }
}
