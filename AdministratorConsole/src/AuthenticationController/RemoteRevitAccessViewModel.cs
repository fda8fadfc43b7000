/*
 * Carries the license type, the chosen remote Revit access type as free text, and menu navigation
 * for a settings page.
 */
using AdministratorConsole.Core.Models.DB;
          
namespace AdministratorConsole.Models.AuthenticationController
{
    public class RemoteRevitAccessViewModel
    {
        public LicenseType LicenseType { get; set; }
        public string AccessType { get; set; }
        public Shared.MenuNavigation.MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
