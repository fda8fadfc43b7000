/*
 * Declares storage of ProjectPluginSettingValue records grouped under a parent setting id, so
 * values are listed and deleted together by that id while inserts go one at a time.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectPluginSettingValueDataRepository
	{
		IList<ProjectPluginSettingValue> GetAll();
		IList<ProjectPluginSettingValue> GetAllByProjectPluginSettingId(int projectPluginSettingId);

		ProjectPluginSettingValue Insert(ProjectPluginSettingValue projectPluginSettingValue);

		bool DeleteByProjectPluginSettingId(int projectPluginSettingId);

		void Save();
	}
}
