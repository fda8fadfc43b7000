namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per pipe material type of a model (the project database's PipeMaterialTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class PipeMaterialTypes : RevitElement
    {
        public string Name { get; set; }
        public string Material { get; set; }
    }
}
