namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per duct exported from a model (the project database's Ducts table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Ducts : RevitElementInstance
    {
        public string SystemName { get; set; }
        public string SystemType { get; set; }
        public double? Width { get; set; }
        public double? Height { get; set; }
        public double? Diameter { get; set; }
        public double? Length { get; set; }
    }
}
