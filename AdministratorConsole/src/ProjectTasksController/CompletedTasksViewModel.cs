/*
 * Holds the data for a project's completed-tasks page: a date range, a list of tasks with their
 * errors, and display text for the last database export and the total saved time.
 * GetCompletedTaskGridViewModel passes these fields to a grid model, which receives the same list
 * references rather than copies.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Models.ProjectTasksController.Partials;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class CompletedTasksViewModel : ProjectControllerViewModel
	{
		private const string NoExportText = "No Exports";

		public CompletedTasksViewModel()
		{
			CompletedTasks = new List<Task>();
		}

		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public List<Task> CompletedTasks { get; set; }
		public IList<TaskError> TaskErrors { get; set; }

		public string LastExportText
		{
			get
			{
				string result = NoExportText;

				// Shows "No Exports" when the project has no last database export. This expects
				// CurrentProject to be set.
				if (CurrentProject.LastDatabaseExport != null)
				{
					result = DateTimeHelper.ToString((DateTime)CurrentProject.LastDatabaseExport);
				}

				return result;
			}
		}

        public string TotalSavedTimeDisplay
        {
            get
            {
                // Rounds up to whole hours, so 90 minutes gives 2. The "000" format pads to at
                // least three digits, giving "002 hrs", and 1234 hours still prints in full.
                double hours = Math.Ceiling(CurrentProject.CompletedTasksTime.TotalHours);

                return hours.ToString("000") + " hrs";
            }
        }

		public CompletedTasksGridViewModel GetCompletedTaskGridViewModel()
		{
			return new CompletedTasksGridViewModel()
			{
				SelectedProject = CurrentProject,
				StartDate = StartDate,
				EndDate = EndDate,
				Tasks = CompletedTasks,
				TaskErrors = TaskErrors
			};
		}
	}
}
