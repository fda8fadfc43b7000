/*
 * Revit Server project type service. It is reported as RSN, and its path prefix depends on the
 * project's Revit Server version.
 */
using System;

namespace Telsavia.Tasks.ProjectServices
{
    internal class RevitServerProjectTypeService : IProjectTypeService
    {
        public bool GetIsRSN()
        {
            return true;
        }

        public string GetPathPrefix(Project project)
        {
            var revitServerVersion = project.RevitServerVersion;

            switch (revitServerVersion.ToUpper())
            {
                case "REMOTE":
                    return project.WorkingFolder.TrimEnd('/');
                default:
                    var machine = Environment.MachineName;
                    return string.Format("RSN://{0}/Projects", machine);
            }
        }

        public void Initialize()
        {
            //nothing to do here
        }
    }
}
