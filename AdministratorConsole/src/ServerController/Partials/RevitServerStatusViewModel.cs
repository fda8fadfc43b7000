/*
 * Holds one installed flag per Revit Server release year from 2015 to 2026, a flag for whether to
 * retrieve lock status, and the page's menu navigation model.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class RevitServerStatusViewModel
    {
        #region Public Properties

        public bool RevitServer2015Installed { get; set; }
        public bool RevitServer2016Installed { get; set; }
        public bool RevitServer2017Installed { get; set; }
        public bool RevitServer2018Installed { get; set; }
        public bool RevitServer2019Installed { get; set; }
        public bool RevitServer2020Installed { get; set; }
        public bool RevitServer2021Installed { get; set; }
        public bool RevitServer2022Installed { get; set; }
        public bool RevitServer2023Installed { get; set; }
        public bool RevitServer2024Installed { get; set; }
        public bool RevitServer2025Installed { get; set; }
        public bool RevitServer2026Installed { get; set; }
        /// <summary>
        /// All flags default to false, so a release counts as installed only once a controller sets
        /// its flag.
        /// </summary>
        public bool RetrieveRevitServerLockStatus { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion Public Properties
    }
}
