namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per loadable family of a model (the project database's Family table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Family : RevitElement
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public int? IsInPlace { get; set; }
    }
}
