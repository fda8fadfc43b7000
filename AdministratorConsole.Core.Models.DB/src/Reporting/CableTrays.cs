namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per cable tray exported from a model (the project database's CableTrays table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class CableTrays : RevitElementInstance
    {
        public double? Width { get; set; }
        public double? Height { get; set; }
        public double? Length { get; set; }
        public string ServiceType { get; set; }
    }
}
