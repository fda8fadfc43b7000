/*
 * Lists the upgrades available for a project as integers; the constructor starts the list empty,
 * so a view can iterate it even when there are none.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class RevitServerUpgradeViewModel
    {
        public Project Project { get; set; }
        public IList<int> AvailableUpgrades { get; set; }

        public RevitServerUpgradeViewModel() {
            AvailableUpgrades = new List<int>();
        }
    }
}
