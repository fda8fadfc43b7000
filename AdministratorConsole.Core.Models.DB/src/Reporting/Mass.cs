namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per mass instance exported from a model (the project database's Mass table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Mass : RevitElementInstance
    {
        public double? GrossFloorArea { get; set; }
        public double? GrossSurfaceArea { get; set; }
        public double? GrossVolume { get; set; }
    }
}
