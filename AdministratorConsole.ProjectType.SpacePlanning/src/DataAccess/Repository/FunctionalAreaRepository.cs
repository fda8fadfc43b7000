/*
 * Lists a project's active functional areas, sorted by name, from the shared database connection.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class FunctionalAreaRepository : BaseRepository<FunctionalArea>, IFunctionalAreaRepository
    {
        /// <summary>
        /// Unlike the project-database repositories, this one always connects with the global
        /// connection string.
        /// </summary>
        public FunctionalAreaRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString)  { }

        public IEnumerable<FunctionalArea> GetFunctionalAreas(int projectId)
        {
            // Inactive areas (IsActive not 1) are filtered out. If a project has no active areas,
            // the result is an empty sequence, not null.
            var sqlQuery = @"
                SELECT 
                    g.Id
                    , g.ExternalId
                    , g.Name
                    , g.ProjectId
                    , g.IsActive
                FROM SpaceProgramFunctionalArea g
                WHERE g.IsActive = 1 AND g.ProjectId = @ProjectId
                ORDER BY g.Name
            ";

            return Get(c => c.Query<FunctionalArea>(sqlQuery, new { ProjectId = projectId }));
        }
    }
}
