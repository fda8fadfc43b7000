/*
 * Lists all task schedules for a project along with an edit-in-new-window flag.
 * GetTaskSchedulesPartialViewModel passes the project and the same schedule list to a partial view
 * but not the flag.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ProjectTasksController.Partials;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class TaskSchedulesViewModel : ProjectTaskControllerViewModel
	{
	    public TaskSchedulesViewModel()
	    {
	        // The schedule list starts empty, so the partial view never receives null unless a
	        // caller sets it.
	        AllTaskSchedules = new List<TaskSchedule>();
	    }

        public IList<TaskSchedule> AllTaskSchedules { get; set; }
		public bool IsEditInNewWindowOn { get; set; }

		public TaskSchedulesPartialViewModel GetTaskSchedulesPartialViewModel()
		{
			return new TaskSchedulesPartialViewModel
			{
				CurrentProject = CurrentProject,
				AllTaskSchedules = AllTaskSchedules,
			};
		}
	}
}
