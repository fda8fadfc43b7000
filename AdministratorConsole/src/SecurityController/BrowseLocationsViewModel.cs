/*
 * Carries the browse locations and their named settings for the security page, answers whether a
 * setting exists or is switched on, and wraps the locations in a grid model.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.SecurityController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.SecurityController
{
    public class BrowseLocationsViewModel
    {
        public BrowseLocationsViewModel()
        {
            BrowseLocationSettings = new List<BrowseLocationSetting>();
            BrowseLocations = new List<BrowseLocation>();
        }

        public IList<BrowseLocationSetting> BrowseLocationSettings { get; set; }

        public IList<BrowseLocation> BrowseLocations { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        public bool HasSettingDefined(string setting)
        {
            // Names are compared ignoring case, so two entries that differ only in case count as
            // the same setting.
            return BrowseLocationSettings.Any(bls => bls.Name.Equals(setting, System.StringComparison.OrdinalIgnoreCase));
        }

        public bool IsSettingChecked(string setting)
        {
            var blSetting = BrowseLocationSettings.FirstOrDefault(bls => bls.Name.Equals(setting, System.StringComparison.OrdinalIgnoreCase));
            // A setting with no entry counts as checked. An entry counts only if its Value is
            // "true" in any case, so "TRUE" is checked and "yes" is not. When names repeat, the
            // first match decides.
            return blSetting == null || blSetting.Value.Equals("true", System.StringComparison.OrdinalIgnoreCase);
        }

        public BrowseLocationsGridViewModel GetBrowseLocationsGridViewModel()
        {
            return new BrowseLocationsGridViewModel
            {
                BrowseLocations = BrowseLocations
            };
        }
    }
}
