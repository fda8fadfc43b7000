/*
 * Holds the local servers and the menu navigation model for a page that lists them.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController
{
    public class LocalServersViewModel
    {
        #region Public Constructors

        public LocalServersViewModel()
        {
            // LocalServers starts empty so the page can enumerate it before any servers are added.
            LocalServers = new List<LocalServer>();
        }

        #endregion Public Constructors

        #region Public Properties

        public List<LocalServer> LocalServers { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion Public Properties
    }
}
