/*
 * Holds the list of current tasks and the menu model for the current-tasks page.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    public class CurrentViewModel
    {
        public CurrentViewModel()
        {
            // Starts with an empty list so a view can iterate Tasks without a null check.
            Tasks = new List<Task>();
        }

        public List<Task> Tasks { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
