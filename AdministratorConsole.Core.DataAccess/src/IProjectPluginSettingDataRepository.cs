/*
 * Declares query, insert and delete operations for ProjectPluginSetting records, filterable by a
 * type string and keyed by an integer id, alongside a separate Save.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectPluginSettingDataRepository
	{
		IList<ProjectPluginSetting> GetAll();

		IList<ProjectPluginSetting> GetAllByType(string type);

		ProjectPluginSetting Get(int projectPluginSettingId);

		ProjectPluginSetting Insert(ProjectPluginSetting projectPluginSetting);

		bool Delete(int projectPluginSettingId);

		void Save();
	}
}
