/*
 * Holds the form state for creating a task schedule, with the available user roles and a day limit
 * for weekly schedules.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class NewTaskViewModel : ProjectTaskControllerViewModel
	{
		public NewTaskViewModel()
		{
			// Roles start as an empty list rather than null.
			UserRoles = new List<UserRole>();
		}

        public IList<UserRole> UserRoles { get; set; }
		public TaskSchedule TaskSchedule { get; set; }
        public int MaxDaysForWeeklyScheduledTasks { get; set; }
    }
}
