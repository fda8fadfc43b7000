/*
 * Holds a new task schedule and user roles for a view; the constructor starts the role list empty
 * rather than null.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController
{
    public class NewViewModel : TaskControllerViewModel
    {
        public NewViewModel() : base()
        {
            UserRoles = new List<UserRole>();
        }

        public TaskSchedule NewTaskSchedule { get; set; }

        public List<UserRole> UserRoles { get; set; }
    }
}
