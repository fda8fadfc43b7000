/*
 * Declares one method that yields plugin settings as a plain string array.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectPluginSettings
	{
		string[] GetSettings();
	}
}
