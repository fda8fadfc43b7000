/*
 * Project type service for the SKYSCRAPER RSM version: it needs no setup, reports RSN as true and
 * adds no path prefix.
 */
namespace Telsavia.Tasks.ProjectServices
{
    internal class A360ProjectTypeService : IProjectTypeService
    {
        public void Initialize()
        {
            //nothing to do here
        }

        public bool GetIsRSN()
        {
            return true;
        }

        public string GetPathPrefix(Project project)
        {
            return string.Empty;
        }
    }
}
