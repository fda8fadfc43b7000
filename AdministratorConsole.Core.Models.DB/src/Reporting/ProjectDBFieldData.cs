namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per value of a project database field for an element (the project database's ProjectDBFieldData table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class ProjectDBFieldData : RevitElement
    {
        public string ElementId { get; set; }
        public string TableName { get; set; }
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
    }
}
