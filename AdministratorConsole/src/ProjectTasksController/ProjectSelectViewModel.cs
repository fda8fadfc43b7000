/*
 * Extends the shared selection view model with the current user, the selected project, a license
 * type and a list of task schedules.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Models.Shared.TaskController;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class ProjectSelectViewModel : SelectViewModel
	{
		public RevitUser CurrentUser { get; set; }
		public Project CurrentProject { get; set; }
		public LicenseType LicenseType { get; set; }
		public List<TaskSchedule> TaskSchedules { get; set; }
	}
}
