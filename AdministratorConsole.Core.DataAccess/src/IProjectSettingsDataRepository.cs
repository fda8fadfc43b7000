/*
 * Declares per-project settings storage where each ProjectSetting is addressed by project id and
 * setting name, optionally narrowed by a category name, with categories managed as separate
 * ProjectSettingCategory records.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectSettingsDataRepository
	{
		IList<ProjectSetting> GetSettings(int projectId, string categoryName);

		IList<ProjectSetting> GetSettings(int projectId, string categoryName, string[] settingNames);

		ProjectSetting GetSetting(int projectId, string categoryName, string settingName);

		/// <summary>
		/// Looks up a setting by name without a category, unlike the three-argument overload above.
		/// </summary>
		ProjectSetting GetSetting(int projectId, string settingName);

		ProjectSettingCategory GetCategory(string categoryName);

		bool InsertSetting(ProjectSetting glueSetting);

		bool InsertCategory(ProjectSettingCategory projectSettingCategory);

		bool DeleteSetting(int projectId, string settingName);

		bool DeleteSettings(int projectId, string categoryName);

		bool DeleteCategory(string categoryName);

		bool UpdateSetting(ProjectSetting projectSetting);

		/// <summary>
		/// Insert or Update project settings. 
		/// </summary>
		bool UpsertProjectSettings(List<ProjectSetting> projectSettings); 
	}
}
