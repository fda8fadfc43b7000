/*
 * Holds the selected settings type, the system settings, the available projects and the menu
 * navigation model for a settings page. With no constructor, both lists are null until a caller
 * assigns them.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController
{
        #region Public Classes

    public class SettingsViewModel
    {
        #region Public Properties

        public string SelectedType { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        public List<SystemSetting> SystemSettings { get; set; }
        public List<Project> AvailableProjects { get; set; }
        #endregion Public Properties
    }

    #endregion Public Classes
}
