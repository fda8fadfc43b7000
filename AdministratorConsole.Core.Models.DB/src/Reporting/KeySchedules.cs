namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per key schedule of a model (the project database's KeySchedules table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class KeySchedules : RevitElement
    {
        public string Name { get; set; }
        public string Category { get; set; }
    }
}
