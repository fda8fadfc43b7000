/*
 * Collects what a project's task dashboard shows for a date range: tasks and their errors, task
 * processors, offices, and the layout that arranges them.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class TaskDashboardViewModel : ProjectControllerViewModel
	{
		public List<Task> Tasks { get; set; }
		public IList<TaskError> TaskErrors { get; set; }
		public IList<TaskProcessor> TaskProcessors { get; set; }
		public IList<Office> Offices { get; set; }

		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
	    public TaskDashboardLayout TaskDashboardLayout { get; set; }
	}
}
