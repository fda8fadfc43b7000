/*
 * Terminology settings page model that adds nothing to SettingsViewModel and reuses its category,
 * settings dictionary and navigation.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ServerSetup
{
    public class TerminologySettingViewModel : SettingsViewModel
    {
    }
}
