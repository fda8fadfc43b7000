/*
 * Pairs a project id with a root path for an artifact-editing partial view.
 */
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class EditArtifactsControlViewModel
    {
        public string ProjectId { get; set; }
        public string RootPath { get; set; }
    }
}
