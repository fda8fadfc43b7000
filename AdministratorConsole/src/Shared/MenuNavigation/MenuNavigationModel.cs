using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.Shared.MenuNavigation
{
    /// <summary>
    /// What the page menu shows: the selected top menu and entry, the signed-in user, the licence
    /// and the optional menus.
    /// </summary>
    public class MenuNavigationModel
    {
        public string TopMenu { get; set; }
        public string ActiveMenu { get; set; }
        public RevitUser User { get; set; }
        public LicenseType LicenseType { get; set; }
        public bool ShowSpacePlanning { get; set; }
        public bool ShowModelingActivity { get; set; }
    }
}
