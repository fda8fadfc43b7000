/*
 * Reads actual-space FFE item rows from the project database given to the constructor, running one
 * Dapper query per method through BaseRepository's Get helper.
 */
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.FFEActuals;
using Dapper;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class ActualSpaceFFEItemRepository : BaseRepository<ActualSpaceFFEItem>, IActualSpaceFFEItemRepository
    {
        public ActualSpaceFFEItemRepository(string projectDatabase) : base(projectDatabase)
        {

        }

        /// <summary>
        /// Looks up by ExternalId, not by the numeric Id. QueryFirstOrDefault yields null when no
        /// row matches.
        /// </summary>
        public ActualSpaceFFEItem GetById(string id)
        {
            return Get(c => c.QueryFirstOrDefault<ActualSpaceFFEItem>(@"
                SELECT
                    Id
                    , ExternalId
                    , ActualSpaceId
                    , FFERequirementId
                    , FFECode
                    , Quantity
                    , ModelRefId
                FROM SpaceProgramActualSpaceFFEItem
                WHERE ExternalId = @ExternalId
            ", new { ExternalId = id }));
        }

        /// <summary>
        /// Returns every item and replaces the internal foreign keys with the ExternalIds of the
        /// joined actual space and requirement. The inner join drops items whose actual space row
        /// is missing. The left join leaves FFERequirementId null when no requirement matches. The
        /// requirement table is read from a fixed, separately named database, not from this
        /// repository's own connection. With buffered: true, all rows are loaded before the method
        /// returns.
        /// </summary>
        public IEnumerable<ActualSpaceFFEItemRequestModel> GetFFEItems()
        {
            return Get(c => c.Query<ActualSpaceFFEItemRequestModel>(@"
                SELECT
                    as_ffe.Id
                    , as_ffe.ExternalId
                    , [as].ExternalId AS ActualSpaceId
                    , rt_ffe.ExternalId AS FFERequirementId
                    , as_ffe.FFECode
                    , as_ffe.Quantity
                    , as_ffe.UserId
                    , as_ffe.ModelRefId
                FROM SpaceProgramActualSpaceFFEItem as_ffe
				INNER JOIN SpaceProgramActualSpace [as] ON as_ffe.ActualSpaceId = [as].Id
				LEFT JOIN SelvaTia.dbo.SpaceProgramRoomTypeFFERequirement rt_ffe ON as_ffe.FFERequirementId = rt_ffe.Id

            ", buffered: true));

        }
    }
}
