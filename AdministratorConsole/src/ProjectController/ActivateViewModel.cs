/*
 * Declares only an empty constructor, so it carries nothing beyond what ProjectControllerViewModel
 * provides.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController
{
    public class ActivateViewModel : ProjectControllerViewModel
    {
        public ActivateViewModel()
        {

        }
    }
}
