/*
 * Adds a destination string to the base project view model.
 */
namespace AdministratorConsole.Models.ProjectController
{
    public class ProjectMetadataMappingModel : ProjectControllerViewModel
    {
        public string Destination { get; set; }
    }
}
