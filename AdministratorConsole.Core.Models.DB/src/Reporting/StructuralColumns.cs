/*
 * Entity for one structural column, keyed by string UniqueId and optionally linked to a
 * RevitModel. It holds phase, design option, offsets, levels, length, volume and mark.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class StructuralColumns :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        /// <summary>
        /// Being int?, the model link is optional.
        /// </summary>
        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }

        public long? Id {get; set;}

        [ForeignKey("StructuralColumnTypes")]
        public string TypeId {get; set;}

        public string PhaseCreated {get; set;}

        public string PhaseDemolished {get; set;}

        public string DesignOption {get; set;}

        public double? EstimatedReinforcementVolume {get; set;}

        public double? Volume {get; set;}

        public string Comments {get; set;}

        public double? TopOffset {get; set;}

        public double? BaseOffset {get; set;}

        /// <summary>
        /// TopLevel and BaseLevel are plain text, not foreign keys.
        /// </summary>
        public string TopLevel {get; set;}

        public string BaseLevel {get; set;}

        /// <summary>
        /// AnalyzeAs is a nullable integer code with no meaning assigned here.
        /// </summary>
        public int? AnalyzeAs {get; set;}

        public double? Length {get; set;}

        public string Mark {get; set;}

        public RevitModel RevitModel { get; set; }

        public StructuralColumns()
        { }
    }
}
