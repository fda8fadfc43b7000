/*
 * Reads and updates project settings, which are grouped by category name, and finds a project's
 * FFE catalog through one of those settings. Both read overloads share one query shape. The inner
 * join on ProjectSettingCategory drops any setting whose CategoryId has no matching category row.
 * Calls to Get that take a lambda go to the inherited Get, not to these overloads.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class ProjectSettingRepository : BaseRepository<ProjectSetting>, IProjectSettingRepository
    {
        public ProjectSettingRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString)  { }

        /// <summary>
        /// Matches on project, setting name and category name together. If nothing matches, the
        /// result is null.
        /// </summary>
        public ProjectSetting Get(string name, int projectId, string category)
        {
            var sqlQuery = @"
                SELECT
                        ps.Id
                        , ps.CategoryId
                        , ps.ProjectId
                        , psc.Name AS Category
                        , ps.Name
                        , ps.Value
                FROM ProjectSetting ps
                JOIN ProjectSettingCategory psc ON ps.CategoryId = psc.Id
                WHERE 
                        ps.ProjectId = @ProjectId
                        AND ps.Name = @Name
                        AND psc.Name = @Category
            ";

            return Get(c => c.QueryFirstOrDefault<ProjectSetting>(sqlQuery, new { ProjectId = projectId, Name = name, Category = category }));
        }

        /// <summary>
        /// The inherited Get yields a sequence, and ToList turns it into a list. An unmatched
        /// category gives an empty list.
        /// </summary>
        public List<ProjectSetting> Get(int projectId, string category)
        {
            var sqlQuery = @"
                SELECT
                        ps.Id
                        , ps.CategoryId
                        , ps.ProjectId
                        , psc.Name AS Category
                        , ps.Name
                        , ps.Value
                FROM ProjectSetting ps
                JOIN ProjectSettingCategory psc ON ps.CategoryId = psc.Id
                WHERE 
                        ps.ProjectId = @ProjectId
                        AND psc.Name = @Category
            ";

            return Get(c => c.Query<ProjectSetting>(sqlQuery, new { ProjectId = projectId, Category = category })).ToList();
        }

        /// <summary>
        /// Only Name and Value are written. CategoryId and ProjectId stay as stored. An Id that
        /// matches no row changes nothing.
        /// </summary>
        public void Update(ProjectSetting setting)
        {
            Execute(c => c.Execute(@"
                UPDATE ProjectSetting
                    SET
                        Name = @Name
                        , Value = @Value
                WHERE
                        Id = @Id
            ", new
            {
                Id = setting.Id,
                Name = setting.Name,
                Value = setting.Value
            }));
        }

        public FFECatalog GetActiveFFECatalog(int projectId)
        {
            // The setting's Value holds the catalog's ExternalId. This query does not filter on
            // category or on the catalog's IsActive column, which is only read back. With no ORDER
            // BY, the first of several matching rows is unspecified.
            var sqlQuery = @"
                SELECT 
		            ffe.Id
	                , ffe.ExternalId
	                , ffe.Name
	                , ffe.IsActive
                FROM ProjectSetting ps
                JOIN SpaceProgramFFECatalog ffe ON ps.Value = ffe.ExternalId
                JOIN Project p ON ps.ProjectId = p.Id
                WHERE ps.Name = 'FFECatalog' AND p.Id = @ProjectId";

            return Get(c => c.QueryFirstOrDefault<FFECatalog>(sqlQuery, new { ProjectId = projectId }));
        }
    }
}
