using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    /// <summary>
    /// The data grid of a project query: the query, the projects it runs over and its inputs.
    /// </summary>
    public class ProjectQueryDataGridViewModel
    {
        public IList<Project> SelectedProjects { get; set; }
        public Dictionary<string, string> SelectedInputs { get; set; }
        public ProjectQueryDetails ProjectQueryDetails { get; set; }
    }
}
