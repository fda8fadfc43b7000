/*
 * Exposes the project tag updates of ProjectsDataAccess, one method per tag kind: project type,
 * Revit version, office and new projects. Each method returns the int that its data-access call
 * returns.
 */
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks.DataServices
{
    class TagService
    {
        ProjectsDataAccess _projDataAccess;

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
