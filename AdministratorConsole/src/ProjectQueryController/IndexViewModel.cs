/*
 * Page model for the project-query list: the queries, the index table names and the menu state.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ProjectQueryController
{
    public class IndexViewModel
    {
        /// <summary>
        /// Both lists start empty, so an index page can render with no queries or tables.
        /// </summary>
        public IndexViewModel()
        {
            ProjectQueries = new List<ProjectQuery>();
            IndexTableNames = new List<string>();
        }
        
        public MenuNavigationModel MenuNavigationModel { get; set; }
        public IList<ProjectQuery> ProjectQueries { get; set; }
        public IList<string> IndexTableNames { get; set; }
    }
}
