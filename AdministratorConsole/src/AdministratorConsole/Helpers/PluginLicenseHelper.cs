/*
 * Reports whether a plugin's license is available by resolving the service registered under the
 * plugin name plus "ProjectService", returning false when none resolves.
 */
using System;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;

namespace AdministratorConsole.Helpers
{
    public static class PluginLicenseHelper
    {
        public static Boolean HasLicense(String pluginName)
        {
            var service = Bootstrapper.GetInstance<IProjectPluginService>(pluginName + "ProjectService");
            return service?.LicenseAvailable() ?? false;
        }
    }
}
