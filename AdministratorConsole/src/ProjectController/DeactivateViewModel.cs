/*
 * Declares only an empty constructor beyond its base view model.
 */
namespace AdministratorConsole.Models.ProjectController
{
    public class DeactivateViewModel : ProjectControllerViewModel
    {
        public DeactivateViewModel()
        {

        }
    }
}
