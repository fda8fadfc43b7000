/*
 * Entity for one pipe type read from a Revit model, keyed by a string UniqueId and linked to its
 * RevitModel row through ModelRefId. Every other column is an optional text or number with no
 * logic attached.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class PipeTypes :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        /// <summary>
        /// The attribute pairs this column with the RevitModel navigation below; being int?, the
        /// link is optional, so a pipe type may exist without a model row.
        /// </summary>
        [ForeignKey("RevitModel")]
        public int? ModelRefId {get; set;}

        public long? Id {get; set;}

        public string Keynote {get; set;}

        public double? Roughness {get; set;}

        public int? Material {get; set;}

        public int? ConnectionType {get; set;}

        public int? Class {get; set;}

        public string Model {get; set;}

        public string Manufacturer {get; set;}

        public string TypeComments {get; set;}

        public string URL {get; set;}

        public string Description {get; set;}

        public string AssemblyCode {get; set;}

        public string FamilyName {get; set;}

        public string TypeName {get; set;}

        public string TypeMark {get; set;}

        public double? Cost {get; set;}

        public RevitModel RevitModel { get; set; }

        public PipeTypes()
        { }
    }
}
