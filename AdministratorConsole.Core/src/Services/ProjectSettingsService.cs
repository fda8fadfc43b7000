/*
 * Reads and adds per-project settings grouped in named categories, through a
 * ProjectSettingsDataRepository built on each call. Adding a setting may first create its
 * category. The category is found by name alone, with no project id, so one category row serves
 * every project that uses that name.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>A project's settings by category name and setting name.</summary>
    public class ProjectSettingsService
    {
        private readonly string _databaseConnectionString;

        public ProjectSettingsService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<ProjectSetting> GetProjectSettings(int projectId, string categoryName)
        {
            return new ProjectSettingsDataRepository(_databaseConnectionString).GetSettings(projectId, categoryName);
        }

        public IList<ProjectSetting> GetProjectSettings(int projectId, string categoryName, string[] settingNames)
        {
            return new ProjectSettingsDataRepository(_databaseConnectionString).GetSettings(projectId, categoryName, settingNames);
        }

        public ProjectSetting GetProjectSetting(int projectId, string categoryName, string settingName)
        {
            return new ProjectSettingsDataRepository(_databaseConnectionString).GetSetting(projectId, categoryName, settingName);
        }

        /// <summary>Adds the setting, and its category when there is none of that name; false when the setting exists.</summary>
        public bool InsertSetting(int projectId, string categoryName, string settingName, string value)
        {
            var repository = new ProjectSettingsDataRepository(_databaseConnectionString);
            // The category is looked up before the setting is built because the setting needs its
            // CategoryId. A name that is not found leads to a new category.
            var category = repository.GetCategory(categoryName);
            if (category == null)
            {
                category = new ProjectSettingCategory { Name = categoryName };
                if (!repository.InsertCategory(category))
                {
                    // When the category cannot be added, the setting is not attempted and the
                    // caller gets false, the same result as for a setting that already exists.
                    return false;
                }
            }
            // The new category's Id is read only after InsertCategory returned true. The setting
            // insert's own result is the result of the method.
            return repository.InsertSetting(new ProjectSetting { ProjectId = projectId, CategoryId = category.Id, Name = settingName, Value = value });
        }
    }
}
