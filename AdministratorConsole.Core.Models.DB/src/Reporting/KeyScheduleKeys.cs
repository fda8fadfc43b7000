namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per key of a key schedule (the project database's KeyScheduleKeys table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class KeyScheduleKeys : RevitElement
    {
        public string KeyScheduleId { get; set; }
        public string KeyName { get; set; }
    }
}
