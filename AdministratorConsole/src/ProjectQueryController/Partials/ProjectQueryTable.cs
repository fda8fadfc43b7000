using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    /// <summary>
    /// One project query table: its name as shown (without the "pq_" prefix), its database name
    /// and the project syncs that fill it.
    /// </summary>
    public class ProjectQueryTable
    {
        public ProjectQueryTable(string name, string tableName, IList<ProjectSync> projectSyncs)
        {
            Name = name;
            TableName = tableName;
            ProjectSyncs = projectSyncs;
        }

        public string Name { get; }
        public string TableName { get; }
        public IList<ProjectSync> ProjectSyncs { get; }
    }
}
