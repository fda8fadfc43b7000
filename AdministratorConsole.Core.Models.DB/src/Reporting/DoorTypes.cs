namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per door type exported from a model (the project database's DoorTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class DoorTypes : RevitElementType
    {
        public double? Width { get; set; }
        public double? Height { get; set; }
        public double? Thickness { get; set; }
        public string FireRating { get; set; }
        public string Function { get; set; }
    }
}
