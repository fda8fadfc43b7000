/*
 * Two shapes for FFE catalogs: a catalog entity paired with its item entities, and a flat item row
 * without Id, ExternalId or catalog key.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models.FFECatalog
{
    /// <summary>A catalog with its items.</summary>
    public class FFECatalogModel
    {
        /// <summary>
        /// Qualified as Entities.FFECatalog because, inside the Models.FFECatalog namespace, the
        /// bare name FFECatalog refers to that namespace.
        /// </summary>
        public Entities.FFECatalog Catalog { get; set; }
        public IEnumerable<FFECatalogItem> CatalogItems { get; set; }
    }

    /// <summary>The columns of the FFE items workbook.</summary>
    public class FFECatalogItemModel
    {
        public string FFECode { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string ItemCode { get; set; }
        public string Family { get; set; }
        public bool IsModeled { get; set; }
    }
}
