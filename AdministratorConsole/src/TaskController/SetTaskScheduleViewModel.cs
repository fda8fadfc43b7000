/*
 * Groups the task schedule being edited with the lists of hour and minute choices offered for it.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;

namespace AdministratorConsole.Models.TaskController
{
    public class SetTaskScheduleViewModel
    {
        public TaskSchedule CurrentTaskSchedule { get; set; }
        public List<string> TaskScheduleHours { get; set; }
        public List<string> TaskScheduleMinutes { get; set; }
    }
}
