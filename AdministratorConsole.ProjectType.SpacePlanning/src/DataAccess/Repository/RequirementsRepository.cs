/*
 * Reads and deletes program requirements in the project database this repository is built on,
 * using Dapper through BaseRepository. Both reads join a room type table whose database is named
 * in the query, not taken from the connection. The LEFT JOIN means a requirement whose room type
 * row is missing still comes back, with a null Name.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    /// <summary>
    /// Room requirements of the program, in the project's own database; Name is the room type's name.
    /// </summary>
    public class RequirementsRepository : BaseRepository<Requirement>
    {
        /// <summary>
        /// projectDatabase is a full connection string, as ProjectProgramServiceHelper builds it.
        /// </summary>
        public RequirementsRepository(string projectDatabase) : base(projectDatabase) { }

        public IEnumerable<Requirement> GetRequirements()
        {
            return Get(c => c.Query<Requirement>(@"
                SELECT r.Id, r.ExternalId, r.ReqId, r.RoomTypeId, r.ScenarioId, r.NoRooms, r.LevelId, r.Area,
                       r.FunctionalAreaId, r.DepartmentId, r.CreatedBy, r.CreatedDate, r.ModifiedBy, r.ModifiedDate,
                       rt.Name
                FROM SpaceProgramRequirement r
                LEFT JOIN [SelvaTia].[dbo].[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id
                ORDER BY r.Id
            "));
        }

        public Requirement GetById(string externalId)
        {
            // Returns null when no requirement has the external id.
            return Get(c => c.QueryFirstOrDefault<Requirement>(@"
                SELECT r.Id, r.ExternalId, r.ReqId, r.RoomTypeId, r.ScenarioId, r.NoRooms, r.LevelId, r.Area,
                       r.FunctionalAreaId, r.DepartmentId, r.CreatedBy, r.CreatedDate, r.ModifiedBy, r.ModifiedDate,
                       rt.Name
                FROM SpaceProgramRequirement r
                LEFT JOIN [SelvaTia].[dbo].[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id
                WHERE r.ExternalId = @ExternalId
            ", new { ExternalId = externalId }));
        }

        /// <summary>
        /// Deletes the requirement and its parameter values.
        /// </summary>
        public void Delete(string externalId)
        {
            Execute(c =>
            {
                // Parameter values are deleted first, matched through the requirement's Id. Once
                // the requirement row is gone, this subquery would find nothing to delete.
                c.Execute(@"
                    DELETE FROM SpaceProgramRoomRequirementParameter
                    WHERE RoomRequirementId IN (SELECT Id FROM SpaceProgramRequirement WHERE ExternalId = @ExternalId)
                ", new { ExternalId = externalId });
                // The two statements run on one connection with no transaction, so if this one
                // fails the parameter deletions above stay.
                c.Execute("DELETE FROM SpaceProgramRequirement WHERE ExternalId = @ExternalId", new { ExternalId = externalId });
            });
        }
    }
}
