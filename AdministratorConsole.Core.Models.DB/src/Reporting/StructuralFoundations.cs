/*
 * Entity for one structural foundation, keyed by string UniqueId with a required RevitModel link.
 * It holds phase, design option, size, elevation, volume and mark values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class StructuralFoundations :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int ModelRefId { get; set; }

        /// <summary>
        /// Unlike most reporting entities, Id is a non-nullable long, so an unset value is 0 rather
        /// than null; it is still not the key.
        /// </summary>
        public long Id {get; set;}

        [ForeignKey("StructuralFoundationTypes")]
        public string TypeId {get; set;}

        public string PhaseCreated {get; set;}

        public string PhaseDemolished {get; set;}

        public string DesignOption {get; set;}

        public double? EstimatedReinforcementVolume {get; set;}

        public double? Volume {get; set;}

        public string Comments {get; set;}

        public double? Length {get; set;}

        public double? ElevationatBottom {get; set;}

        public double? Width {get; set;}

        public string Mark {get; set;}

        public RevitModel RevitModel { get; set; }

        public StructuralFoundations()
        { }
    }
}
