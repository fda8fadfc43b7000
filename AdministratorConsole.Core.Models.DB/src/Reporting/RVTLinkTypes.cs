namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per Revit link type in a model (the project database's RVTLinkTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class RVTLinkTypes : RevitElementType
    {
        public string Path { get; set; }
        public int? IsNested { get; set; }
    }
}
