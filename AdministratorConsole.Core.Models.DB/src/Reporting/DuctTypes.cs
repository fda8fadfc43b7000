namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per duct type exported from a model (the project database's DuctTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class DuctTypes : RevitElementType
    {
        public double? Roughness { get; set; }
        public int? Shape { get; set; }
    }
}
