namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per level exported from a model (the project database's Levels table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Level : RevitElement
    {
        public string Name { get; set; }
        public double? Elevation { get; set; }
        public int? BuildingStory { get; set; }
        public string LevelType { get; set; }
    }
}
