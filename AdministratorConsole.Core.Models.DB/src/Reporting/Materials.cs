namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per material of a model (the project database's Materials table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Materials : RevitElement
    {
        public string Name { get; set; }
        public string MaterialClass { get; set; }
        public string Description { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Keynote { get; set; }
        public string Mark { get; set; }
        public double? Cost { get; set; }
    }
}
