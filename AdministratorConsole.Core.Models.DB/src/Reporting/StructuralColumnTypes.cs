namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per structural column type exported from a model (the project database's StructuralColumnTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class StructuralColumnTypes : RevitElementType
    {
        public string Section { get; set; }
        public double? Width { get; set; }
        public double? Depth { get; set; }
    }
}
