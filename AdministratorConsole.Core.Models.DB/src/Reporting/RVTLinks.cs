namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per Revit link instance in a model (the project database's RVTLinks table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class RVTLinks : RevitElementInstance
    {
        public string Name { get; set; }
        public string SharedSite { get; set; }
    }
}
