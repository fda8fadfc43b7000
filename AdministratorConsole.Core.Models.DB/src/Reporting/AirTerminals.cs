namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per air terminal instance exported from a model (the project database's AirTerminals table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class AirTerminals : RevitElementInstance
    {
        public string SystemName { get; set; }
        public string SystemType { get; set; }
        public double? Flow { get; set; }
    }
}
