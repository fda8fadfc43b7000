/*
 * Entity for one structural framing member, keyed by string UniqueId and optionally linked to a
 * RevitModel and to a StructuralFramingTypes row. It stores phase, design option, levels, lengths,
 * usage, volume and mark.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class StructuralFraming :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }

        public long? Id {get; set;}

        /// <summary>
        /// Pairs with the StructuralFramingTypes navigation below; null leaves the member without a
        /// type.
        /// </summary>
        [ForeignKey("StructuralFramingTypes")]
        public string TypeId {get; set;}

        public string PhaseCreated {get; set;}

        public string PhaseDemolished {get; set;}

        public string DesignOption {get; set;}

        public double? EstimatedReinforcementVolume {get; set;}

        public double? Volume {get; set;}

        public string Comments {get; set;}

        /// <summary>
        /// Level and ReferenceLevel are plain text, not links to a level entity.
        /// </summary>
        public string Level {get; set;}

        public double? CutLength {get; set;}

        public string ReferenceLevel {get; set;}

        public string StructuralUsage {get; set;}

        public double? Length {get; set;}

        public string Mark {get; set;}

        public RevitModel RevitModel { get; set; }
        public StructuralFramingTypes StructuralFramingTypes { get; set; }

        public StructuralFraming()
        { }
    }
}
