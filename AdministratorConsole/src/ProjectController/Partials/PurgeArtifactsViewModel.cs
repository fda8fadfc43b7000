/*
 * Hands a project to a partial view for purging its artifacts.
 */
using System.Web;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class PurgeArtifactsViewModel
    {
        public Project Project { get; set; }
    }
}
