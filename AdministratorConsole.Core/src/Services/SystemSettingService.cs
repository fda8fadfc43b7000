/*
 * Reads the settings a post-task action runs with, opening a short-lived data context on each call
 * and caching nothing between calls. System settings come first in the returned list. When asked
 * for, the project's settings follow them, so the caller gets one flat list of category, name and
 * value.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using TaskActionAPI;

namespace AdministratorConsole.Core.Services
{
    public class SystemSettingService
    {
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public SystemSettingService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// The settings a post-task action is configured with: every system setting under its
        /// category's name and, with includeProjectSettings, the settings of the project (by
        /// ExternalId) under theirs.
        /// </summary>
        public IList<Setting> LoadPostTaskActionSettings(string projectExternalId, bool includeProjectSettings)
        {
            // Both queries are enumerated (ToList, AddRange) before the context is disposed at the
            // end of this block.
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                // A system setting without a category gets a null Category rather than failing on
                // the missing name.
                var settings = context.SystemSettings
                    .Select(s => new Setting { Category = s.SettingCategory == null ? null : s.SettingCategory.Name, Name = s.Name, Value = s.Value })
                    .ToList();
                // A null or empty projectExternalId skips project settings even when
                // includeProjectSettings is true.
                if (includeProjectSettings && !string.IsNullOrEmpty(projectExternalId))
                {
                    settings.AddRange(context.ProjectSettings
                        .Where(s => s.Project.ExternalId == projectExternalId)
                        .Select(s => new Setting { Category = s.ProjectSettingCategory.Name, Name = s.Name, Value = s.Value }));
                }
                return settings;
            }
        }
    }
}
