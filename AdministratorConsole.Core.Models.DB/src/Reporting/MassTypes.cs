namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per mass type exported from a model (the project database's MassTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class MassTypes : RevitElementType
    {
    }
}
