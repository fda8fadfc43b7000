namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per area exported from a model (the project database's Areas table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Area : RevitElement
    {
        public string ElementGuid { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string AreaSchemeId { get; set; }
        public string LevelId { get; set; }
        public string PhaseId { get; set; }
        public double? Perimeter { get; set; }
        public string Comments { get; set; }
    }
}
