/*
 * Holds log entries for a logs page, together with an optional start and end date and the page's
 * menu navigation model.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController
{
    public class LogsViewModel
    {
        #region Public Constructors

        public LogsViewModel()
        {
            // Both dates start null, meaning no bound is set yet. Logs starts empty rather than
            // null.
            StartDate = null;
            EndDate = null;
            Logs = new List<Log>();
        }

        #endregion Public Constructors

        #region Public Properties

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<Log> Logs { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion Public Properties
    }
}
