/*
 * Holds a file record and its path for a versions page, and builds the versions grid from them.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.RevitFileController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Linq;

namespace AdministratorConsole.Models.RevitFileController
{
    public class VersionsViewModel : RevitFileControllerViewModel
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public RevitFile RevitFile { get; set; }

        /// <summary>
        /// Lists versions with the highest Version first. RevitFile and its FileVersions must be
        /// set, or this call throws.
        /// </summary>
        public VersionsGridViewModel GetVersionsGridViewModel()
        {
            return new VersionsGridViewModel
            {
                Project = Project,
                FilePath = FilePath,
                RevitFileVersions = RevitFile.FileVersions.OrderByDescending(fv => fv.Version).ToList()
            };
        }
    }
}
