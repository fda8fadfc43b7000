/*
 * Holds the archive target location and the project's backups, both initialised empty rather than
 * null.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ProjectController
{
    public class CreateArchiveViewModel : ProjectControllerViewModel
    {
        public CreateArchiveViewModel()
        {
            ArchiveLocation = string.Empty;
            ProjectBackups = new List<Backup>();
        }

        public string ArchiveLocation { get; set; }
        public IList<Backup> ProjectBackups { get; set; }
    }
}
