/*
 * Settings for one category, keyed by name, together with the menu navigation model for the page.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ServerSetup
{
    public class SettingsViewModel
    {
        /// <summary>
        /// Settings starts as an empty dictionary so callers can add or look up entries without
        /// checking for null.
        /// </summary>
        public SettingsViewModel()
        {
            Settings = new Dictionary<string, SystemSetting>();
        }

        public string Category { get; set; }
        public Dictionary<string, SystemSetting> Settings { get; set; }
		public MenuNavigationModel MenuNavigationModel { get; set; }
	}
}
