/*
 * Reads and deletes actual-space rows, matching each one by its external ID, through the Dapper
 * query wrappers inherited from BaseRepository. The connection string is passed in by the caller,
 * not taken from the shared constant. The two model queries swap internal foreign keys for the
 * external IDs of the joined requirement and level rows. GetById instead returns the raw entity,
 * keeping the internal foreign keys.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using Dapper;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class ActualSpaceRepository : BaseRepository<ActualSpace>, IActualSpaceRepository
    {
        public ActualSpaceRepository(string projectDatabase) : base(projectDatabase) { }

        public IEnumerable<ActualSpaceModel> GetActualSpaces()
        {
            // The LEFT JOINs keep spaces that have no requirement or level; for those,
            // RequirementId or LevelId comes back null. The level table is addressed by a full
            // database.schema.table name, so it is not resolved against the connection's default
            // database.
            var sqlQuery = @"
                SELECT
		                s.ExternalId
		                , s.ActualArea
		                , s.CADIdentifier
		                , s.CADType
		                , r.ExternalId AS RequirementId
		                , l.ExternalId AS LevelId
                        , s.ModelRefId
                        , s.UniqueId
                FROM SpaceProgramActualSpace s
                LEFT JOIN SpaceProgramRequirement r ON s.RequirementId = r.Id
                LEFT JOIN [SelvaTia].[dbo].[SpaceProgramLevel] l ON s.LevelId = l.Id
            ";

            // No ordering is given, so row order is whatever the database returns.
            return Get(c => c.Query<ActualSpaceModel>(sqlQuery));
        }

        public ActualSpaceModel GetActualSpace(string actualSpaceId)
        {
            var sqlQuery = @"
                SELECT
		                s.ExternalId
		                , s.ActualArea
		                , s.CADIdentifier
		                , s.CADType
		                , r.ExternalId AS RequirementId
		                , l.ExternalId AS LevelId
                        , s.ModelRefId
                        , s.UniqueId
                FROM SpaceProgramActualSpace s
                LEFT JOIN SpaceProgramRequirement r ON s.RequirementId = r.Id
                LEFT JOIN [SelvaTia].[dbo].[SpaceProgramLevel] l ON s.LevelId = l.Id
                WHERE s.ExternalId = @ExternalId
            ";

            // QueryFirstOrDefault gives null when no space has this external ID.
            return Get(c => c.QueryFirstOrDefault<ActualSpaceModel>(sqlQuery, new { ExternalId = actualSpaceId }));
        }

        /// <summary>
        /// Despite its name, this looks up by ExternalId, not by the numeric Id. It returns
        /// RequirementId and LevelId as internal keys rather than external IDs.
        /// </summary>
        public ActualSpace GetById(string actualSpaceId)
        {
            var sqlQuery = @"
                SELECT
                        s.Id
                        , s.ExternalId
                        , s.CADIdentifier
                        , s.CADType
                        , s.ActualArea
                        , s.RequirementId
                        , s.LevelId
                        , s.ModelRefId
                        , s.UniqueId
                FROM SpaceProgramActualSpace s
                WHERE s.ExternalId = @ExternalId
            ";

            return Get(c => c.QueryFirstOrDefault<ActualSpace>(sqlQuery, new {ExternalId = actualSpaceId}));
        }

        public void Delete(string actualSpaceId)
        {
            // A missing ID matches no rows and leaves the table unchanged; the affected-row count
            // is discarded.
            Execute(c => c.Execute("DELETE FROM SpaceProgramActualSpace WHERE ExternalId = @ExternalId", new { ExternalId = actualSpaceId }));
        }
    }
}
