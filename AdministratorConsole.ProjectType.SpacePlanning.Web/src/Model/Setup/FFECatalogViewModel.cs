/*
 * Catalog choice for setup: external id and display name.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Setup
{
	public class FFECatalogViewModel
	{
        public string ExternalId { get; set; }
        public string Name { get; set; }
    }
}
