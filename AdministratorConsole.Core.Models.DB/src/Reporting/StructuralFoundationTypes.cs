namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per structural foundation type exported from a model (the project database's StructuralFoundationTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class StructuralFoundationTypes : RevitElementType
    {
        public double? Width { get; set; }
        public double? Length { get; set; }
        public double? Thickness { get; set; }
    }
}
