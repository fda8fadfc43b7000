/*
 * Holds a VPN status string, the VPN log as rows of key and value pairs, the VPN settings as name
 * and value pairs, and the page's menu navigation model.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController
{

    public class VPNStatusViewModel
    {
        #region Public Constructors

        public VPNStatusViewModel()
        {
            // Both collections start empty so a view can render them before any data arrives.
            VpnLogRows = new List<Dictionary<string, string>>();
            VpnSettings = new Dictionary<string, string>();
        }

        #endregion Public Constructors

        #region Public Properties

        public string VpnStatus { get; set; }
        public List<Dictionary<string, string>> VpnLogRows { get; set; }
        public Dictionary<string, string> VpnSettings { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion Public Properties
    }
}
