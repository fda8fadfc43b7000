/*
 * Holds the browse locations a grid shows; the list starts empty, so a default-built instance
 * needs no null check.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.SecurityController.Partials
{
    public class BrowseLocationsGridViewModel
    {
        public BrowseLocationsGridViewModel()
        {
            BrowseLocations = new List<BrowseLocation>();
        }

        public IList<BrowseLocation> BrowseLocations { get; set; }
    }
}
