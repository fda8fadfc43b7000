/*
 * Reads and deletes FFE catalogs in the console database by their string ExternalId. A catalog's
 * category and subcategory lists are derived from its item rows. Each method opens its own
 * connection through BaseRepository.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    /// <summary>
    /// FFE catalogs, looked up by ExternalId, and the categories and subcategories their items use.
    /// </summary>
    public class FFECatalogRepository : BaseRepository<FFECatalog>
    {
        public FFECatalogRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString)
        {

        }

        /// <summary>
        /// Result row of GetCategories; Name is filled from the Category column through its alias.
        /// </summary>
        public class FFECategory
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Result row of GetSubcategories. It carries the parent Category, so the same subcategory
        /// name under two categories comes back twice.
        /// </summary>
        public class FFESubCategory
        {
            public string Category { get; set; }
            public string Name { get; set; }
        }

        public FFECatalog GetById(string catalogId)
        {
            return Get(c => c.QueryFirstOrDefault<FFECatalog>(@"
                SELECT Id, ExternalId, Name, IsActive
                FROM SpaceProgramFFECatalog
                WHERE ExternalId = @CatalogId
            ", new { CatalogId = catalogId }));
        }

        /// <summary>
        /// Deletes the catalog row only; its items go with FFECatalogItemRepository.DeleteItemsByCatalogId.
        /// </summary>
        public void Delete(string catalogId)
        {
            // Affects no row, and raises no error, when no catalog has the id.
            Execute(c => c.Execute("DELETE FROM SpaceProgramFFECatalog WHERE ExternalId = @CatalogId", new { CatalogId = catalogId }));
        }

        public IEnumerable<FFECategory> GetCategories(string catalogId)
        {
            // The join maps the catalog's ExternalId to its Id. DISTINCT and the NULL filter then
            // give each non-null category once, so items in Seating, Seating and Tables give
            // Seating, Tables.
            return Get(c => c.Query<FFECategory>(@"
                SELECT DISTINCT i.Category AS Name
                FROM SpaceProgramFFECatalogItem i
                INNER JOIN SpaceProgramFFECatalog c ON i.FFECatalogId = c.Id
                WHERE c.ExternalId = @CatalogId AND i.Category IS NOT NULL
                ORDER BY i.Category
            ", new { CatalogId = catalogId }));
        }

        public IEnumerable<FFESubCategory> GetSubcategories(string catalogId)
        {
            return Get(c => c.Query<FFESubCategory>(@"
                SELECT DISTINCT i.Category, i.Subcategory AS Name
                FROM SpaceProgramFFECatalogItem i
                INNER JOIN SpaceProgramFFECatalog c ON i.FFECatalogId = c.Id
                WHERE c.ExternalId = @CatalogId AND i.Subcategory IS NOT NULL
                ORDER BY i.Category, i.Subcategory
            ", new { CatalogId = catalogId }));
        }
    }
}
