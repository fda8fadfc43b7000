/*
 * Holds the form state for editing a task schedule: the schedule, an optional template schedule,
 * the allowed user roles, the full schedule list and the page to return to.
 */
using System.Collections.Generic; 
using AdministratorConsole.Core.Models.DB;
 
namespace AdministratorConsole.Models.ProjectTasksController
{ 
	public class EditTaskViewModel : ProjectTaskControllerViewModel
	{ 
		public EditTaskViewModel()
		{
		    // The template starts as null, so views must handle the case where no template is
		    // given.
		    TaskTemplate = null;
		}

	    public string ReturnTo { get; set; }
        public int MaxDaysForWeeklyScheduledTasks { get; set; }
		public TaskSchedule TaskSchedule { get; set; }
        public TaskSchedule TaskTemplate { get; set; }
		public string CurrentTaskSchedulePostTaskActionParameters { get; set; }
        public IList<UserRole> UserRoles { get; set; }
		public IList<TaskSchedule> AllTaskSchedules { get; set; }
	}
}
