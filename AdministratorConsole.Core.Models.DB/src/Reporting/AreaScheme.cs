namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per area scheme exported from a model (the project database's AreaSchemes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class AreaScheme : RevitElement
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
