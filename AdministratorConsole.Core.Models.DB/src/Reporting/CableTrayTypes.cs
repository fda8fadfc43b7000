namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per cable tray type exported from a model (the project database's CableTrayTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class CableTrayTypes : RevitElementType
    {
    }
}
