/*
 * ProjectWise project type service. It is not RSN, and its path prefix is the working folder with
 * trailing backslashes removed; unlike the file type, it keeps trailing forward slashes.
 */
using System;

namespace Telsavia.Tasks.ProjectServices
{
    internal class ProjectWiseProjectTypeService : IProjectTypeService
    {
        public void Initialize()
        {
            //nothing to do here
        }

        public bool GetIsRSN()
        {
            return false;
        }

        public string GetPathPrefix(Project project)
        {
            return project.WorkingFolder.TrimEnd('\\');
        }
    }
}
