namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per mechanical equipment instance exported from a model (the project database's MechanicalEquipment table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class MechanicalEquipment : RevitElementInstance
    {
        public string SystemName { get; set; }
        public string Host { get; set; }
    }
}
