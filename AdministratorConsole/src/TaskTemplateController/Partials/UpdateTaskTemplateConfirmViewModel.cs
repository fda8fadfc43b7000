/*
 * Holds the child task schedules listed when confirming a task template update. The list starts
 * empty.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskTemplateController.Partials
{
    public class UpdateTaskTemplateConfirmViewModel
    {
        public UpdateTaskTemplateConfirmViewModel()
        {
            ChildTaskSchedules = new List<TaskSchedule>();
        }

        public IList<TaskSchedule> ChildTaskSchedules { get; set; }
    }
}
