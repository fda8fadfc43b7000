namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per plumbing fixture instance exported from a model (the project database's PlumbingFixtures table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class PlumbingFixtures : RevitElementInstance
    {
        public string SystemName { get; set; }
        public string Host { get; set; }
    }
}
