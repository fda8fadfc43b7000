/*
 * Data for the FFE catalog items partial view: the catalog id as a string, its items, and the
 * category and subcategory lists for those items.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using static AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository.FFECatalogRepository;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Setup
{
	public class FFECatalogItemsPartialViewModel
	{
		public string CatalogId { get; set; }
		public IEnumerable<FFECatalogItem> Items { get;set;}
		public IEnumerable<FFECategory> Categories { get; set; }
		public IEnumerable<FFESubCategory> Subcategories { get; set; }
	}
}
