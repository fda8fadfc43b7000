namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per electrical equipment instance exported from a model (the project database's ElectricalEquipment table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class ElectricalEquipment : RevitElementInstance
    {
        public string PanelName { get; set; }
        public string SystemName { get; set; }
        public string Host { get; set; }
    }
}
