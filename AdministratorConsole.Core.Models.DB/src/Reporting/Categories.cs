namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per category of a model (the project database's Categories table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Categories : RevitElement
    {
        public string Name { get; set; }
        public string ParentId { get; set; }
        public int? CategoryType { get; set; }
    }
}
