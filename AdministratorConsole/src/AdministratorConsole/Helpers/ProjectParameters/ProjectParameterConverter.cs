/*
 * Extension that turns system settings into project parameter rows, returning an empty list for a
 * null input. Every row is flagged standard, and a row is required only when its Range equals
 * "mandatory" ignoring case. So "Mandatory" gives true, while null, "" or "optional" give false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ServerController;

namespace AdministratorConsole.Helpers.ProjectParameters
{
    public static class ProjectParameterConverter
    {
        public static IList<ProjectParameterSettingsViewModel> ToProjectParameters(this IList<SystemSetting> settings)
        {
            if (settings == null) return new List<ProjectParameterSettingsViewModel>();
            return settings.Select(setting => new ProjectParameterSettingsViewModel
            {
                Id = setting.Id,
                ParameterName = setting.Name,
                DefaultValue = setting.Value,
                IsStandard = true,
                IsRequired = !string.IsNullOrEmpty(setting.Range) && setting.Range.Equals("mandatory", StringComparison.CurrentCultureIgnoreCase)
            }).ToList();
        }
    }
}
