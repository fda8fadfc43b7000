/*
 * Carries a task schedule list and an error message for a partial view. The parameterless
 * constructor starts with an empty list, and the other keeps the passed list as given.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class TaskSchedulesViewModel
    {
        public TaskSchedulesViewModel()
        {
            TaskSchedules = new List<TaskSchedule>();
        }

        public TaskSchedulesViewModel(IList<TaskSchedule> taskSchedules)
        {
            TaskSchedules = taskSchedules;
        }

        public IList<TaskSchedule> TaskSchedules { get; set; }

        public string TaskErrorMessage { get; set; }
    }
}
