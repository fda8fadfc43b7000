/*
 * Holds a start and end date, a status text, a task list and menu navigation data for a view, with
 * nothing here filling or checking them.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    public class PurgeCompleteViewModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Status { get; set; }

        public List<AdministratorConsole.Core.Models.DB.Task> Tasks { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
