/*
 * Log grid partial model filled by the log page's GetLogGridViewModel; it shares that page's Logs
 * list and copies its date bounds.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ProjectLogsController.Partials
{
    public class LogGridViewModel
    {
        public Project Project { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public IList<Log> Logs { get; set; }
    }
}
