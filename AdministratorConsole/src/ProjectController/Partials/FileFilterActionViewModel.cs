/*
 * Pairs a project with one file filter for a partial view that acts on that filter.
 */
using System.Web;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class FileFilterActionViewModel
    {
        public Project Project { get; set; }
        public FileFilter FileFilter { get; set; }
    }
}
