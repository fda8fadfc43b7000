namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per wall type exported from a model (the project database's WallTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class WallTypes : RevitElementType
    {
        public double? Width { get; set; }
        public string Function { get; set; }
        public string FireRating { get; set; }
    }
}
