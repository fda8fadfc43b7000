/*
 * Base for the datasheet page models, carrying the current user and project, the license type and
 * the schedulable tasks.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class DatasheetControllerViewModel
    {
        #region PROPERTIES
        public RevitUser CurrentUser { get; set; }
        public Project CurrentProject { get; set; }
        public LicenseType LicenseType { get; set; }
        public List<TaskSchedule> AvailableTasks { get; set; }
        #endregion

        #region METHODS
        /// <summary>
        /// User and project start null, so derived helpers that read CurrentProject need it
        /// assigned first, while the task list starts empty.
        /// </summary>
        public DatasheetControllerViewModel()
        {
            CurrentUser = null;
            CurrentProject = null;
            AvailableTasks = new List<TaskSchedule>();
        }
        #endregion
    }
}
