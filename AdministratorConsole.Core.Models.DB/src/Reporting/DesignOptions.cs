namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per design option of a model (the project database's DesignOptions table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class DesignOptions : RevitElement
    {
        public string Name { get; set; }
        public string DesignOptionSetId { get; set; }
        public int? IsPrimary { get; set; }
    }
}
