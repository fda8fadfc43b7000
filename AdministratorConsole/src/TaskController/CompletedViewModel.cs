/*
 * Carries the date range, completed tasks, their errors and menu state for the completed-tasks
 * page. GetCompletedTasksGridViewModel hands the range and both collections on to the grid
 * partial's model. It passes the same list instances, so anything that changes one list later
 * shows up in both models.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Models.TaskController.Partials;
using AdministratorConsole.Models.ProjectTasksController.Partials;

namespace AdministratorConsole.Models.TaskController
{
    public class CompletedViewModel
    {
        public List<Task> Tasks { get; set; }
        public IList<TaskError> TaskErrors { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// Builds a new grid model on each call from the current property values, so set the
        /// properties before calling. The menu model is not carried over.
        /// </summary>
        public CompletedTasksGridViewModel GetCompletedTasksGridViewModel()
        {
            return new CompletedTasksGridViewModel
            {
                StartDate = StartDate,
                EndDate = EndDate,
                Tasks = Tasks,
                TaskErrors = TaskErrors
            };
        }
    }
}
