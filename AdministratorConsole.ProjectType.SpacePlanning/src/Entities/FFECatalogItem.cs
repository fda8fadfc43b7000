namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// Row type for SpaceProgramFFECatalogItem; room type requirements refer to an item by FFECode.
    /// </summary>
    [Dapper.Contrib.Extensions.Table("SpaceProgramFFECatalogItem")]
    public class FFECatalogItem : BaseEntity
    {
        public string ExternalId { get; set; }
        public int FFECatalogId { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string FFECode { get; set; }
        public string ItemCode { get; set; }
        public string Family { get; set; }
        public bool IsModeled { get; set; }
    }
}
