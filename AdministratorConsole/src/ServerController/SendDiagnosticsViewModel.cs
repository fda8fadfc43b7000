/*
 * Holds the current user and the system logs for a page that sends diagnostics.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController
{
        #region Public Classes

    public class SendDiagnosticsViewModel
    {
        #region Public Constructors

        public SendDiagnosticsViewModel()
        {
            // SystemLogs starts empty so the page can list it even when no logs are loaded.
            SystemLogs = new List<SystemLog>();
        }

        #endregion Public Constructors

        #region Public Properties

        public RevitUser CurrentUser { get; set; }
        public IList<SystemLog> SystemLogs { get; set; }
        #endregion Public Properties
    }

    #endregion Public Classes
}
