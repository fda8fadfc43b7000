/*
 * Declares read-only listing of ProjectPluginSettingTemplate records, either all of them or only
 * those for one setting type string.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectPluginSettingTemplateDataRepository
	{
		IList<ProjectPluginSettingTemplate> GetAll();

		IList<ProjectPluginSettingTemplate> GetAll(string settingType);
	}
}
