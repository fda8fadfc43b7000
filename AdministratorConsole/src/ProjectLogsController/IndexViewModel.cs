/*
 * Project log page model that passes its current project, logs and optional date range to the log
 * grid partial through GetLogGridViewModel. CurrentProject comes from the
 * ProjectControllerViewModel base.
 */
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ProjectLogsController
{
    public class IndexViewModel : ProjectControllerViewModel
    {
        public IList<RevitUser> AllUsers { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public IList<Log> Logs { get; set; }
        /// <summary>
        /// StartDate and EndDate are nullable and pass through unchanged, so a missing bound stays
        /// null in the grid model.
        /// </summary>
        public Partials.LogGridViewModel GetLogGridViewModel()
        {
            return new Partials.LogGridViewModel()
            {
                Project = CurrentProject,
                Logs = Logs,
                StartDate = StartDate,
                EndDate = EndDate
            };
        }
    }
}
