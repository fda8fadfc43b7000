namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per electrical equipment type exported from a model (the project database's ElectricalEquipmentTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class ElectricalEquipmentTypes : RevitElementType
    {
    }
}
