/*
 * Picks the project type service that matches an RSM version string and initializes it, so callers
 * receive a service that is ready to use.
 */
using System;


namespace Telsavia.Tasks.ProjectServices
{
    /// <summary>
    /// Manager to construct the IProjecttypeService class specific to the 
    ///   RSM version of the project.
    /// </summary>
    internal static class ProjectTypeServiceMgr
    {
        public static IProjectTypeService GetProjectTypeService(string rsmVersion)
        {
            var service = (IProjectTypeService)null;

            // The match ignores case through ToUpper. A null rsmVersion throws here, before any
            // case is tried.
            switch (rsmVersion.ToUpper())
            {
                // The default label shares the REMOTE case, so any unrecognised string yields the
                // Revit Server service and service is never left null.
                default:
                case "REMOTE":
                    service = new RevitServerProjectTypeService();
                    break;
                case "FILE":
                    service = new FileProjectTypeService();
                    break;
                case "PROJECTWISE":
                    service = new ProjectWiseProjectTypeService();
                    break;
                case "SKYSCRAPER":
                    service = new A360ProjectTypeService();
                    break;
                case "BIM360DOCS":
                    service = new BIM360ProjectTypeService();
                    break;
            }

            // Initialize is called here for every type, so services from this manager arrive
            // already initialized.
            service.Initialize();

            return service;
        }
    }
}
