using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    /// <summary>
    /// Lists task schedules for the schedules page along with the navigation model.
    /// </summary>
    public class TaskSchedulesViewModel : TaskControllerViewModel
    {
        /// <summary>
        /// Has the user toggled to be able to edit schedules in a new window?
        /// </summary>
        public bool IsEditInNewWindowOn { get; set; }

        public List<TaskSchedule> TaskSchedules { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
