namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per design option set of a model (the project database's DesignOptionSets table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class DesignOptionSets : RevitElement
    {
        public string Name { get; set; }
    }
}
