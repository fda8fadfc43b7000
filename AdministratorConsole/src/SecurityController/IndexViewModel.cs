/*
 * Holds the names of the accounts the security page reports, plus its menu model.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.SecurityController
{
    public class IndexViewModel
    {
        public string CurrentAppPoolUser { get; set; }

        public string CurrentWebServiceAppPoolUser { get; set; }

        public string MonitoringServiceUser { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        public IndexViewModel()
        {
            // Each account name defaults to "Unknown", so the page has text to show when no value
            // is assigned.
            CurrentAppPoolUser = "Unknown";
            CurrentWebServiceAppPoolUser = "Unknown";
            MonitoringServiceUser = "Unknown";
        }
    }
}
