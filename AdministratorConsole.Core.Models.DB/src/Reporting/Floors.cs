namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per floor exported from a model (the project database's Floors table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Floors : RevitElementInstance
    {
        public double? Area { get; set; }
        public double? Perimeter { get; set; }
        public double? Volume { get; set; }
        public double? Thickness { get; set; }
        public double? HeightOffsetFromLevel { get; set; }
    }
}
