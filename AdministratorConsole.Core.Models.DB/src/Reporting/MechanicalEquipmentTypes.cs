namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per mechanical equipment type exported from a model (the project database's MechanicalEquipmentTypes table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class MechanicalEquipmentTypes : RevitElementType
    {
    }
}
