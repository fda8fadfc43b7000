using System;
using System.IO;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Helpers;
using Xunit;

namespace AdministratorConsole.Tests
{
    [Collection("SelvaTia")]
    public class PluginTests
    {
        // As the console's start composes them: its bin and each folder under Plugins/, which the
        // builds of the SpacePlanning (008) and Revit Server (007) plug-ins fill. The SpacePlanning
        // project service is found, and its licence is refused.
        [Fact]
        public void TheConsoleFindsThePluginsInItsPluginsFolder()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "AdministratorConsole")))
            {
                root = root.Parent;
            }
            var plugins = Directory.GetDirectories(Path.Combine(root.FullName, "AdministratorConsole", "Plugins"));
            Bootstrapper.Compose(new[] { AppDomain.CurrentDomain.BaseDirectory }.Concat(plugins));

            Assert.Equal("SpacePlanningProjectService", Bootstrapper.GetInstance<IProjectPluginService>("SpacePlanningProjectService")?.GetType().Name);
            Assert.False(PluginLicenseHelper.HasLicense("SpacePlanning"));
            Assert.NotNull(Bootstrapper.GetInstance<IFolderDataRepository>("2026dataaccess"));
        }
    }
}
