/*
 * Reads departments from SpaceProgramDepartment in the console database, running Dapper queries
 * through BaseRepository.Get. GetDepartments returns one project's departments sorted by name.
 * GetByExternalId returns a single match or null.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    /// <summary>
    /// A project's departments; sub-departments point to their parent through ParentId.
    /// </summary>
    public class DepartmentRepository : BaseRepository<Department>
    {
        /// <summary>
        /// Uses the console-wide connection string, unlike RequirementsRepository, which is given a
        /// project database.
        /// </summary>
        public DepartmentRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString) { }

        public IEnumerable<Department> GetDepartments(int projectId)
        {
            return Get(c => c.Query<Department>(@"
                SELECT Id, ExternalId, ProjectId, Name, Color, DepartmentCode, TargetArea, IsTargetArea, IsActive,
                       ParentId, DepartmentNumber, FullDepartmentNumber, ParentExternalId
                FROM SpaceProgramDepartment
                WHERE ProjectId = @ProjectId
                ORDER BY Name
            ", new { ProjectId = projectId }));
        }

        public Department GetByExternalId(string externalId)
        {
            // QueryFirstOrDefault yields null when no row has the id, and the first row returned
            // when several share it.
            return Get(c => c.QueryFirstOrDefault<Department>(@"
                SELECT Id, ExternalId, ProjectId, Name, Color, DepartmentCode, TargetArea, IsTargetArea, IsActive,
                       ParentId, DepartmentNumber, FullDepartmentNumber, ParentExternalId
                FROM SpaceProgramDepartment
                WHERE ExternalId = @ExternalId
            ", new { ExternalId = externalId }));
        }
    }
}
