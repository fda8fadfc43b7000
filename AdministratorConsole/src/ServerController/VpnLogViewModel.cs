/*
 * Carries a VPN status and the VPN log text as two plain strings for a view.
 */
namespace AdministratorConsole.Models.ServerController
{
    #region Public Classes

    public class VpnLogViewModel
    {
        #region Public Properties

        public string VpnStatus { get; set; }
        public string VpnLog { get; set; }

        #endregion Public Properties
    }

    #endregion Public Classes
} // end of namespace ServerController
