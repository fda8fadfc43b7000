/*
 * Reads and deletes FFE catalog items and room-type FFE requirements in the main database, always
 * through the shared connection string. Writes go through BaseRepository's Execute and reads
 * through Get, each running a single Dapper statement. Catalogs, items and room types are
 * addressed by their ExternalId strings, while projects are addressed by integer Id. Requirement
 * rows are scoped to a project by joining through SpaceProgramRoomType and Project.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;
using Dapper;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class FFECatalogItemRepository : BaseRepository<FFECatalogItem>, IFFECatalogItemRepository
    {
        /// <summary>
        /// The parameterless constructor fixes the connection to the main database, so this
        /// repository is never pointed at a per-project database.
        /// </summary>
        public FFECatalogItemRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString)
        {

        }

        /// <summary>
        /// Deletes every room-type FFE requirement whose room type belongs to the project. Because
        /// of the inner joins, requirements with no matching room type or project row are left
        /// alone. A project with no requirements deletes nothing and raises no error.
        /// </summary>
        public void CleanRoomTypeFFERequirements(int projectId)
        {
            Execute(c =>
            {
                c.Execute(@"
                DELETE SpaceProgramRoomTypeFFERequirement
                FROM SpaceProgramRoomTypeFFERequirement rt_ffe
                INNER JOIN SpaceProgramRoomType rt ON rt_ffe.RoomTypeId = rt.Id
                INNER JOIN Project p ON rt.ProjectId = p.Id
                WHERE p.Id = @ProjectId
            ", new { ProjectId = projectId });
            });
        }

		/// <summary>
		/// Deletes the single catalog item with this ExternalId. An unknown id deletes zero rows
		/// without error.
		/// </summary>
		public void Delete(string id)
        {
            Execute(c =>
            {
                c.Execute(@"
                DELETE i
                    FROM SpaceProgramFFECatalogItem i
                WHERE i.ExternalId = @CatalogItemId", new { CatalogItemId = id });
            });
        }

        /// <summary>
        /// Removes all items of the catalog whose ExternalId is given and leaves the catalog row
        /// itself in place.
        /// </summary>
        public void DeleteItemsByCatalogId(string catalogId)
        {
            Execute(c =>
            {
                c.Execute(@"
                DELETE i
                    FROM SpaceProgramFFECatalogItem i
                    INNER JOIN SpaceProgramFFECatalog c ON i.FFECatalogId = c.Id
                WHERE c.ExternalId = @CatalogId", new { CatalogId = catalogId });
            });
        }

        /// <summary>
        /// Returns null when no item has that ExternalId.
        /// </summary>
        public FFECatalogItem GetById(string ffeCatalogItemId)
        {
            return Get(c => c.QueryFirstOrDefault<FFECatalogItem>(@"
                SELECT
                        i.Id
                        , i.ExternalId
                        , i.FFECatalogId
                        , i.Name
                        , i.Category
                        , i.Subcategory
                        , i.FFECode
                        , i.ItemCode
                        , i.Family
                        , i.IsModeled
                FROM SpaceProgramFFECatalogItem i
                WHERE i.ExternalId = @CatalogItemId
            ", new { CatalogItemId = ffeCatalogItemId }));
        }

        /// <summary>
        /// Returns the room-type FFE requirements of every room type in the project. The trailing
        /// null and true are Dapper's transaction and buffered arguments, so results are fully
        /// loaded before returning. A project with no requirements gives an empty sequence.
        /// </summary>
        public IEnumerable<RoomTypeFFERequirement> GetByProjectId(int projectId)
        {
            return Get(c => c.Query<RoomTypeFFERequirement>(@"
                SELECT 
		                rt_ffe.Id
		                , rt_ffe.ExternalId
		                , rt_ffe.RoomTypeId
		                , rt_ffe.FFECode
		                , rt_ffe.Quantity
		                , rt_ffe.IsModeled
                FROM SpaceProgramRoomTypeFFERequirement rt_ffe
                INNER JOIN SpaceProgramRoomType rt ON rt_ffe.RoomTypeId = rt.Id
                INNER JOIN Project p ON rt.ProjectId = p.Id
                WHERE p.Id = @ProjectId
            ", new { ProjectId = projectId }, null, true));
        }

        /// <summary>
        /// Matches items by FFECode in the catalog that the project's FFECatalog setting selects; a
        /// requirement whose code has no item there comes back with empty item fields.
        /// </summary>
        public IEnumerable<RoomTypeFFEItemModel> GetByRoomTypeId(string roomTypeId)
        {
            // Because the query starts from the room type with a left join, a room type with no
            // requirements still yields one row whose Id, ExternalId, FFECode and Quantity are
            // null. IsModeled takes the requirement's value and falls back to the matched item's
            // when that is null. If the chosen catalog holds two items with the same FFECode, or
            // the project has two FFECatalog settings, the requirement appears once per match.
            return Get(c => c.Query<RoomTypeFFEItemModel>(@"
                SELECT 
                        rtf.Id
                        , rtf.ExternalId
                        , i.ExternalId AS FFEItemId
                        , ISNULL(i.Category, '') AS Category
                        , ISNULL(i.Subcategory, '') AS Subcategory
                        , ISNULL(i.Name, '') AS Name
                        , ISNULL(i.ItemCode, '') AS ItemCode
                        , ISNULL(i.Family, '') AS Family
                        , rtf.FFECode
                        , rtf.Quantity
                        , ISNULL(rtf.IsModeled, i.IsModeled) AS IsModeled
                FROM SpaceProgramRoomType rt
                LEFT JOIN SpaceProgramRoomTypeFFERequirement rtf ON rt.Id = rtf.RoomTypeId
                LEFT JOIN ProjectSetting p ON p.Name = 'FFECatalog' AND rt.ProjectId = p.ProjectId 
                LEFT JOIN SpaceProgramFFECatalog c ON c.ExternalId = p.Value
                LEFT JOIN SpaceProgramFFECatalogItem i ON rtf.FFECode = i.FFECode AND i.FFECatalogId = c.Id
                WHERE rt.ExternalId = @RoomTypeId
            ", new { RoomTypeId = roomTypeId }, null, true));
        }
        /// <summary>
        /// Lists the items of the catalog with this ExternalId. An unknown id yields an empty
        /// sequence.
        /// </summary>
        public IEnumerable<FFECatalogItem> GetItemsByCatalogId(string catalogId)
        {
            return Get(c => c.Query<FFECatalogItem>(@"
                SELECT
                        i.Id
                        , i.ExternalId
                        , i.FFECatalogId
                        , i.Name
                        , i.Category
                        , i.Subcategory
                        , i.FFECode
                        , i.ItemCode
                        , i.Family
                        , i.IsModeled
                FROM SpaceProgramFFECatalogItem i
                INNER JOIN SpaceProgramFFECatalog c ON i.FFECatalogId = c.Id
                WHERE c.ExternalId = @CatalogId
            ", new { CatalogId = catalogId }, null, true));
        }
    }
}
