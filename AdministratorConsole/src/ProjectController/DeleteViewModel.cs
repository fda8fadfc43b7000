/*
 * Adds one flag to the base project view model.
 */
namespace AdministratorConsole.Models.ProjectController
{
    public class DeleteViewModel : ProjectControllerViewModel
    {
        public bool AdditionalDatabaseExists { get; set; }
    }
}
