/*
 * Declares tracking of ProjectSync entries keyed by project id and table name, with bulk
 * operations that flag indexing needs, toggle activity per project, or clear entries by table or
 * by project.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IProjectSyncDataRepository
    {
        IList<ProjectSync> GetAll();

        IList<string> GetAllTables();

        ProjectSync Get(int projectId, string tableName);

        ProjectSync Insert(ProjectSync projectSync);

        bool Insert(IList<ProjectSync> projectSyncs);

        /// <summary>
        /// Takes no project id, unlike the overload below.
        /// </summary>
        bool UpdateRequiresIndexing(bool requiresIndexing);

        bool UpdateRequiresIndexing(string projectId, bool requiresIndexing);

        bool DeleteAllTable(string tableName);

        bool DeleteAllProject(int projectId);

        IList<ProjectSync> GetAllByTableName(string indexName);

        bool UpdateIsActive(int projectId, bool isActive);
    }
}
