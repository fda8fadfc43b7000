/*
 * Holds the values a restore page works with: an archive location, a preview flag, a local
 * database flag, the target project's name, database, server version and working folder, external
 * project identifiers, a name availability flag and the menu navigation model. Every property is a
 * plain auto property with no checks. Reference properties other than SkyscraperProjects stay null
 * until a controller assigns them.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController
{
        #region Public Classes

    public class CreateRestoreViewModel
    {
        #region Public Constructors

        public CreateRestoreViewModel()
        {
            // SkyscraperProjects starts empty so a view can enumerate it before a controller fills
            // it.
            SkyscraperProjects = new List<SkyscraperProject>();
        }

        #endregion Public Constructors

        #region Public Properties

        public string ArchiveLocation { get; set; }
        public bool PreviewRestore { get; set; }
        public bool IsLocalDatabase { get; set; }
        public string ProjectName { get; set; }
        public string ProjectDatabase { get; set; }
        public string ProjectRevitServerVersion { get; set; }
        public string ProjectWorkingFolder { get; set; }
        public IList<SkyscraperProject> SkyscraperProjects { get; set; }
        public string ExternalProjectId { get; set; }
        public string ExternalProjectRevitVersion { get; set; }
        public bool ProjectNameAvailable { get; set; }
        public string ProjectArchived { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion Public Properties
    }

    #endregion Public Classes
}
