using System.Collections.Generic;
using System.Linq;
using System.Web;

using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController
{
    /// <summary>
    /// The constructor clears TaskTemplate and starts ReturnTo and UserRoles as empty values, not
    /// null.
    /// </summary>
    public class EditViewModel : TaskControllerViewModel
    {
        public EditViewModel()
            : base()
        {
            ReturnTo = string.Empty;
            TaskTemplate = null;
            UserRoles = new List<UserRole>();
        }

        /// <summary>
        /// The <see cref="Core.Models.DB.TaskSchedule"/> being edited in this view model.
        /// </summary>
        public TaskSchedule CurrentTaskSchedule { get; set; }

        /// <summary>
        /// When editing a child <see cref="TaskSchedule"/> from a Project, this refers to the parent template, if available.
        /// </summary>
        public TaskSchedule TaskTemplate { get; set; }

        ///<summary>
        /// The JSON representation of the unedited PostTask action parameters.  This is used to detect if there have been
        /// changes to the post task action parameters.
        ///</summary>
        public string CurrentTaskSchedulePostTaskActionParameters { get; set; }

        /// <summary>
        /// The page being returned to when the edit page is closed.
        /// </summary>
        public string ReturnTo { get; set; }
        /// <summary>
        /// Roles offered on the edit page; empty unless the controller fills them.
        /// </summary>
        public List<UserRole> UserRoles { get; set; }

    }
}
