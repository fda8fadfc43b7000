namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per family instance exported from a model (the project database's FamilyInstance table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class FamilyInstance : RevitElementInstance
    {
        public string Category { get; set; }
        public string Host { get; set; }
        public string Room { get; set; }
    }
}
