namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per linked or imported CAD instance in a model (the project database's CADLinkInstances table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class CADLinkInstances : RevitElementInstance
    {
        public string Name { get; set; }
        public string OwnerView { get; set; }
        public int? IsLinked { get; set; }
    }
}
