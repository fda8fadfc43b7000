/*
 * Activity list page model; it adds no members of its own to what ProjectControllerViewModel
 * supplies.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;

namespace AdministratorConsole.Models.ActivityListController
{
    public class IndexViewModel : ProjectControllerViewModel
    {
        public IndexViewModel()
        {

        }
    }
}
