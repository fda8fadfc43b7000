/*
 * Records one Revit file's outcome against a file filter, with its project and whether it is
 * always included.
 */
using AdministratorConsole.Core.DataAccess.Factories;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController
{
    public class FileFilterTestResult
    {
        public FileFilterTestResult(Project project, RevitFile revitFile, bool alwaysInclude)
        {
            Project = project;
            RevitFile = revitFile;
            AlwaysInclude = alwaysInclude;
        }

        public Project Project { get; set; }
        public RevitFile RevitFile { get; set; }
        public bool AlwaysInclude { get; set; }

        /// <summary>
        /// This is recomputed through FolderFactory on every read, so it reflects the current
        /// Project and RevitFile values.
        /// </summary>
        public string FileRealRelativePath
        {
            get
            {
                return FolderFactory.GetFileRealRelativePath(Project, RevitFile);
            }
        }
    }
}
