/*
 * Entity for SpaceProgramFFECatalog rows. Its ExternalId is the value a project's FFECatalog
 * setting holds, as FFECatalogItemRepository joins them.
 */
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{

    [Dapper.Contrib.Extensions.Table("SpaceProgramFFECatalog")]
    public class FFECatalog : BaseEntity
    {
        public string ExternalId { get; set; }
        [Required(ErrorMessage = "Catalog Name is required")]
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
