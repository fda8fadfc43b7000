/*
 * Carries a project's current task list for a page. GetCurrentTasksPartialViewModel hands the
 * project, the user and this same task list to the partial view model.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ProjectTasksController.Partials;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class CurrentTasksViewModel : ProjectControllerViewModel
	{
		public List<Task> CurrentTasks { get; set; }

		public CurrentTasksPartialViewModel GetCurrentTasksPartialViewModel()
		{
			return new CurrentTasksPartialViewModel
			{
				Project = CurrentProject,
				CurrentUser = CurrentUser,
				Tasks = CurrentTasks
			};
		}
	}
}
