using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using System.ComponentModel.Composition;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    /// <summary>
    /// The SpacePlanning project type's service, which the hosts find as "{type}ProjectService":
    /// the plug-in is licensed when the licence manager grants the SpacePlanning product.
    /// </summary>
    [Export("SpacePlanningProjectService", typeof(IProjectPluginService))]
    public class SpacePlanningProjectService : IProjectPluginService
    {
        public bool LicenseAvailable()
        {
            return LicensingHelper.UserLicenseAvailable("DalrafenSpaceProgramming");
        }
    }
}
