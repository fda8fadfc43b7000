namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per linked or imported CAD file type in a model (the project database's CADLinkTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class CADLinkTypes : RevitElementType
    {
        public string Path { get; set; }
        public int? IsLinked { get; set; }
    }
}
