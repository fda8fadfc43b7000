/*
 * Carries the license type, a client ID and client secret, and the menu navigation model for one
 * console page.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.AuthenticationController
{
    public class DalrafenAPIKeysViewModel
    {
        public LicenseType LicenseType { get; set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
