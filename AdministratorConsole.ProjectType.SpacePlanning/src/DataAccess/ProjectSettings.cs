/*
 * Exports a settings provider to MEF under the contract name "spaceplanningsettings". Its
 * GetSettings returns an empty array, so this project type contributes no settings.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;
using log4net;
using System.ComponentModel.Composition;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess
{
    [Export("spaceplanningsettings", typeof(IProjectPluginSettings))]
    public class ProjectSettings : IProjectPluginSettings
    {

        public string[] GetSettings()
        {
            return new string[]{

            };
        }
    }
}
