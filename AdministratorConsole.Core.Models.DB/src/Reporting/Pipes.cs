namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per pipe exported from a model (the project database's Pipes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Pipes : RevitElementInstance
    {
        public string SystemName { get; set; }
        public string SystemType { get; set; }
        public double? Diameter { get; set; }
        public double? Length { get; set; }
        public double? Slope { get; set; }
    }
}
