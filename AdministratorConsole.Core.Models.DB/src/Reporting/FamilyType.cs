namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per family type exported from a model (the project database's FamilyType table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class FamilyType : RevitElementType
    {
        public string FamilyId { get; set; }
        public string Category { get; set; }
    }
}
