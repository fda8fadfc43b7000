namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    using Dapper;
    using Entities;
    using Core.Globals;
    using Interfaces;
    using System.Collections.Generic;
    using AdministratorConsole.Core.Models.DB;
    using AdministratorConsole.ProjectType.SpacePlanning.Models;
    using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;

    /// <summary>
    /// Repository for room types and the furniture and equipment (FFE) requirements attached to
    /// each.
    /// </summary>
    public class RoomTypeRepository : BaseRepository<RoomType>, IRoomTypeRepository
    {

        public RoomTypeRepository()
            : base(DatabaseConnectionStrings.DatabaseConnectionString)
        {

        }

        public IEnumerable<RoomType> GetRoomTypes(int projectId)
        {
            return Get(c =>
            {
                var query = $@"
                    SELECT 
                        Id
                        , Name
                        , ProjectId
                        , Area
                        , GrossFactor
                        , Occupancy
                        , Code
                        , ExternalId
                    FROM SpaceProgramRoomType 
                    WHERE ProjectId = @ProjectId
                    ORDER BY Name
                    ";

                return c.Query<RoomType>(query, new { ProjectId = projectId });
            });
        }

        /// <summary>
        /// Inner joins mean room types with no stored parameter values are absent. RoomTypeId here
        /// carries the room type's ExternalId, not its numeric Id.
        /// </summary>
        public IEnumerable<RoomTypeParameterModel> GetParameters(int projectId)
        {
            return Get(c => c.Query<RoomTypeParameterModel>(@"
SELECT 
sprt.ExternalId AS [RoomTypeId]
, spp.[Name]
, spp.[Description]
, spp.[DataType]
, ISNULL(sprtp.Value, '') AS [Value]
, spp.[ExternalId]
, spp.[Ordinal]
FROM SpaceProgramRoomType sprt
JOIN SpaceProgramRoomTypeParameter sprtp ON sprtp.RoomTypeId = sprt.Id
JOIN SpaceProgramParameter spp ON spp.Id = sprtp.ParameterId
WHERE sprt.ProjectId = @ProjectId", new
            {
                ProjectId = projectId
            }));
        }

        /// <summary>
        /// Removes all parameter values for one room type, for example before the room type itself
        /// is deleted.
        /// </summary>
        public void DeleteRoomTypeParameters(int roomTypeId)
        {
            Execute(c =>
            {
                var query = $@"
                DELETE FROM SpaceProgramRoomTypeParameter 
                WHERE RoomTypeId = @RoomTypeId";

                c.Query(query, new { RoomTypeId = roomTypeId });
            });
        }

        public void DeleteRoomTypeFFERequirements(int roomTypeId)
        {
            Execute(c =>
            {
                var query = $@"
                DELETE FROM SpaceProgramRoomTypeFFERequirement 
                WHERE RoomTypeId = @RoomTypeId";

                c.Query(query, new { RoomTypeId = roomTypeId });
            });
        }

        public RoomType GetByExternalId(string externalId)
        {
            return Get<RoomType>(c =>
            {
                var query = $@"
                SELECT
                    r.Id
                    , r.ExternalId
                    , r.Name
                    , r.ProjectId
                    , r.Area
                    , r.GrossFactor
                    , r.Occupancy
                    , r.Code
                FROM SpaceProgramRoomType r
                WHERE ExternalId = @ExternalId
                ORDER BY r.Name
            ";

                return c.QueryFirstOrDefault<RoomType>(query, new { ExternalId = externalId });
            });
        }

        /// <summary>
        /// roomTypeId is the room type's ExternalId. A code with no item in the project's FFECatalog
        /// becomes 'Unmatched', and a requirement's own IsModeled overrides the catalog item's.
        /// </summary>
        public IEnumerable<RoomTypeFFERequirementModel> GetFFERequirements(string roomTypeId)
        {
            string ffeRequirementsQuery = @"
                SELECT 
                        rtf.Id
                        , rtf.ExternalId
                        , ISNULL(i.Category, 'Unmatched') AS Category
                        , ISNULL(i.Subcategory, 'Unmatched') AS Subcategory
                        , ISNULL(i.Name, 'Unmatched') AS Item
                        , ISNULL(i.ItemCode, 'Unmatched') AS ItemCode
                        , ISNULL(i.Family, 'Unmatched') AS Family
                        , rtf.FFECode
                        , rtf.Quantity
                        , ISNULL(rtf.IsModeled, i.IsModeled) AS IsModeled
                FROM SpaceProgramRoomType rt
                LEFT JOIN SpaceProgramRoomTypeFFERequirement rtf ON rt.Id = rtf.RoomTypeId
                LEFT JOIN ProjectSetting p ON p.Name = 'FFECatalog' AND rt.ProjectId = p.ProjectId 
                LEFT JOIN SpaceProgramFFECatalog c ON c.ExternalId = p.Value
                LEFT JOIN SpaceProgramFFECatalogItem i ON rtf.FFECode = i.FFECode AND i.FFECatalogId = c.Id
                WHERE rt.ExternalId = @RoomTypeId
                AND rtf.Id > 0
            ";

            return this.Get<IEnumerable<RoomTypeFFERequirementModel>>(c => c.Query<RoomTypeFFERequirementModel>(ffeRequirementsQuery,
                    new
                    {
                        RoomTypeId = roomTypeId
                    }));
        }

        /// <summary>
        /// Resolves the room type by ExternalId and copies the FFECode from the catalog item; if
        /// the item ExternalId matches nothing, no row is inserted.
        /// </summary>
        public void InsertFFERequirement(string roomTypeId, CreateRoomTypeFFERequirementRequestModel req)
        {
            Execute(c =>
            {
                string query = $@"
                DECLARE @RoomTypeId INT;
		
                SELECT @RoomTypeId = Id FROM SpaceProgramRoomType WHERE ExternalId = @RoomTypeExternalId;

                INSERT INTO SpaceProgramRoomTypeFFERequirement (ExternalId, RoomTypeId, FFECode, Quantity, IsModeled)
                SELECT
		                 NEWID()
		                , @RoomTypeId
		                , ffe_i.FFECode
		                , @Quantity 
                        , @IsModeled
                FROM SpaceProgramFFECatalogItem ffe_i
                WHERE ffe_i.ExternalId = @FFEItemExternalId;
                ";

                c.Query(query, new
                {
                    RoomTypeExternalId = roomTypeId,
                    FFEItemExternalId = req.FFEItemId,
                    Quantity = req.Quantity,
                    IsModeled = req.IsModeled
                });
            });
        }

        /// <summary>
        /// ffeRequirementId is the requirement's ExternalId; an FFE code with no catalog item gets
        /// the 'Unmatched' defaults.
        /// </summary>
        public RoomTypeFFERequirement GetFFERequirement(string ffeRequirementId)
        {
            string ffeRequirementsQuery = @"
                SELECT 
                        rtf.Id
                        , rtf.ExternalId
                        , ISNULL(i.Category, 'Unmatched') AS Category
                        , ISNULL(i.Subcategory, 'Unmatched') AS Subcategory
                        , ISNULL(i.Name, 'Unmatched') AS Item
                        , ISNULL(i.ItemCode, 'Unmatched') AS ItemCode
                        , ISNULL(i.Family, 'Unmatched') AS Family
                        , rtf.FFECode
                        , rtf.Quantity
                        , ISNULL(rtf.IsModeled, i.IsModeled) AS IsModeled
                FROM SpaceProgramRoomTypeFFERequirement rtf 
                LEFT JOIN SpaceProgramFFECatalogItem i ON rtf.FFECode = i.FFECode
                LEFT JOIN SpaceProgramFFECatalog c ON i.FFECatalogId = c.Id
	            WHERE rtf.ExternalId = @FFERequirementId
            ";

            return Get(c => c.QueryFirstOrDefault<RoomTypeFFERequirement>(ffeRequirementsQuery,
                    new
                    {
                        FFERequirementId = ffeRequirementId
                    }));
        }

        /// <summary>
        /// Deletes only when the requirement belongs to the given room type, both identified by
        /// ExternalId.
        /// </summary>
        public void DeleteRoomTypeFFEITem(string roomTypeId, string ffeItemId)
        {
            Execute(c =>
            {
                string query = $@"
                DELETE rtf 
                FROM SpaceProgramRoomTypeFFERequirement rtf
                INNER JOIN SpaceProgramRoomType rt ON rtf.RoomTypeId = rt.Id
                WHERE rt.ExternalId = @RoomTypeId AND rtf.ExternalId = @FFEItemId;  ";

                c.Query(query, new
                {
                    RoomTypeId = roomTypeId,
                    FFEItemId = ffeItemId
                });
            });
        }

        /// <summary>
        /// IsModeled is rendered as 'Yes' or 'No', with null treated as 'No'; rows are ordered by
        /// room type name, then FFE code.
        /// </summary>
        public IEnumerable<RoomTypeFFEItem> GetRoomTypeFFEItems(int projectId)
        {
            string roomTypeFFEItemsQuery = $@"
                SELECT 
		                rt.[Name] AS RoomType
		                , rt_ffe.FFECode AS FFEItem
		                , rt_ffe.Quantity
		                , CASE WHEN ISNULL(rt_ffe.IsModeled, 0) = 1 THEN 'Yes' ELSE 'No' END AS IsModeled
                FROM SpaceProgramRoomType rt
                JOIN SpaceProgramRoomTypeFFERequirement rt_ffe ON rt_ffe.RoomTypeId = rt.Id
                WHERE rt.ProjectId = @ProjectId
                ORDER BY rt.[Name], rt_ffe.FFECode
            ";

            return Get(c => c.Query<RoomTypeFFEItem>(roomTypeFFEItemsQuery, new
            {
                ProjectId = projectId
            }));
        }
    }
}
