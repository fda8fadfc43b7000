namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per wall exported from a model (the project database's Walls table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Walls : RevitElementInstance
    {
        public string BaseConstraint { get; set; }
        public double? BaseOffset { get; set; }
        public string TopConstraint { get; set; }
        public double? TopOffset { get; set; }
        public double? UnconnectedHeight { get; set; }
        public double? Length { get; set; }
        public double? Area { get; set; }
        public double? Volume { get; set; }
        public int? StructuralUsage { get; set; }
        public int? RoomBounding { get; set; }
    }
}
