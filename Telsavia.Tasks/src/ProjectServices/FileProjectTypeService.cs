/*
 * File-based project type service. It is not RSN, and its path prefix is the working folder with
 * trailing '\' and '/' removed, so "C:\Proj\" gives "C:\Proj".
 */
using System;

namespace Telsavia.Tasks.ProjectServices
{
    internal class FileProjectTypeService : IProjectTypeService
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
            return project.WorkingFolder.TrimEnd('\\', '/');
        }
    }
}
