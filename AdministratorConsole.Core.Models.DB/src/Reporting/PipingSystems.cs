/*
 * Entity for one piping system, keyed by string UniqueId, with a nullable ModelRefId and a long Id
 * that is not the key. It also holds optional fluid, flow, pressure and volume figures; the class
 * only stores values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class PipingSystems :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId {get; set;}

        /// <summary>
        /// Id is not the key, so two rows may share it as long as their UniqueId differs.
        /// </summary>
        public long? Id {get; set;}

        public string DesignOption {get; set;}

        public int? NumberofElements {get; set;}

        public string SystemEquipment {get; set;}

        public string SystemName {get; set;}

        public double? FixtureUnits {get; set;}

        public double? Volume {get; set;}

        public double? StaticPressure {get; set;}

        public int? FluidType {get; set;}

        public double? FluidTemperature {get; set;}

        public double? FluidViscosity {get; set;}

        public double? FluidDensity {get; set;}

        public double? Flow {get; set;}

        public string Comments {get; set;}

        public PipingSystems()
        { }
    }
}
