namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per floor type exported from a model (the project database's FloorTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class FloorTypes : RevitElementType
    {
        public double? Thickness { get; set; }
        public string Function { get; set; }
    }
}
