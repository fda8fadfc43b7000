/*
 * Bundles projects, table names and database columns for a form that adds a cross-project query
 * table, and each list starts null.
 */
namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    using System.Collections.Generic;

    using AdministratorConsole.Core.Models.DB;

    public class AddNewCrossProjectQueryTableViewModel
    {
        public IList<Project> Projects { get; set; }

        public IList<string> TableNames { get; set; }

        public IList<DatabaseColumn> Columns { get; set; }
    }
}
