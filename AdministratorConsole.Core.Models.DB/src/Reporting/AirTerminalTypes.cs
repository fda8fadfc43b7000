namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per air terminal type exported from a model (the project database's AirTerminalTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class AirTerminalTypes : RevitElementType
    {
    }
}
