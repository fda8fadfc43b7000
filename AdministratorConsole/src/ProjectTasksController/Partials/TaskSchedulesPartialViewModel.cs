/*
 * Holds every task schedule for the schedules partial, starting with an empty list, plus an error
 * message to show alongside it.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectTasksController.Partials
{
    public class TaskSchedulesPartialViewModel : ProjectTasksController.ProjectTaskControllerViewModel
    {
        public TaskSchedulesPartialViewModel()
        {
            AllTaskSchedules = new List<TaskSchedule>();
        }

        public IList<TaskSchedule> AllTaskSchedules { get; set; }
        public string TaskErrorMessage { get; set; }

    }
}
