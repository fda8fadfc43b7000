namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per furniture type exported from a model (the project database's FurnitureTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class FurnitureTypes : RevitElementType
    {
        public double? Width { get; set; }
        public double? Depth { get; set; }
        public double? Height { get; set; }
    }
}
