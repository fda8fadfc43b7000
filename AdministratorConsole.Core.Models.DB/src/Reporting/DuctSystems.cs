namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per duct system of a model (the project database's DuctSystems table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class DuctSystems : RevitElement
    {
        public string Name { get; set; }
        public string SystemClassification { get; set; }
        public string TypeId { get; set; }
    }
}
