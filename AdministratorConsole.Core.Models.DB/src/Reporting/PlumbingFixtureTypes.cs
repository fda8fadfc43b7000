/*
 * Entity for one plumbing fixture type, keyed by string UniqueId, holding fixture-unit figures,
 * connection codes and catalogue text as optional columns.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class PlumbingFixtureTypes :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        /// <summary>
        /// No ForeignKey attribute or navigation is declared, so this is a plain nullable column
        /// and nothing here ties it to a RevitModel row.
        /// </summary>
        public int? ModelRefId {get; set;}

        public long? Id {get; set;}

        public string Keynote {get; set;}

        public double? WFU {get; set;}

        public double? HWFU {get; set;}

        public double? CWFU {get; set;}

        /// <summary>
        /// The four connection values are nullable integer codes, and the class gives them no
        /// meaning.
        /// </summary>
        public int? VentConnection { get; set; }

        public int? WasteConnection { get; set; }

        public int? CWConnection { get; set; }

        public int? HWConnection { get; set; }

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

        public PlumbingFixtureTypes()
        { }
    }
}
