namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per material quantity of an element (the project database's MaterialQuantities table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class MaterialQuantities : RevitElement
    {
        public string ElementId { get; set; }
        public string MaterialId { get; set; }
        public double? Area { get; set; }
        public double? Volume { get; set; }
    }
}
