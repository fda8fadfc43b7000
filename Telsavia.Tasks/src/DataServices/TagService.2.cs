/*
 * Passes tag updates straight to the projects data access, one call per tag kind: project type,
 * Revit version, office and new-project tags. Each method returns the int that call returns.
 */
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks.DataServices
{
    internal class TagService
    {
        private ProjectsDataAccess _projDataAccess;
        public TagService(string connectionString)
        {
            _projDataAccess = new ProjectsDataAccess(connectionString);
        }

        public int AddProjectTypeTags()
        {
          return _projDataAccess.AddAllProjectTypeTags();
        }

        public int AddRevitVersionTags()
        {
            return _projDataAccess.AddAllRevitVersionTags();
        }

        public int AddOfficeTags()
        {
            return _projDataAccess.AddAllOfficeTags();
        }

        internal int UpdateNewProjectTags()
        {
            return _projDataAccess.UpdateAllNewProjectTags();
        }
    }
}
