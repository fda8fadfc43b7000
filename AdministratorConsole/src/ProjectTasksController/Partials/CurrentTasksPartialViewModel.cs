/*
 * Groups a project, the current user and that project's current tasks for the tasks partial.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ProjectTasksController.Partials
{
    public class CurrentTasksPartialViewModel
    {
        public Project Project { get; set; }
        public RevitUser CurrentUser { get; set; }
        public IList<Core.Models.DB.Task> Tasks { get; set; }
    }
}
