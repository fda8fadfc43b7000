using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	/// <summary>
	/// What a Revit Server folder store adds: binding to a server by its RSN location, the
	/// server's lock state and locking single items.
	/// </summary>
	public interface IRevitFolderDataRepository
	{
		void Initialize(string remoteLocation, IList<ProjectPluginSettingValue> projectTypeSettings, string projectArtifactPath, string databaseConnectionString);
		RevitLockStatus IsServerLocked();
		string LockItem(string relativePath);
		string UnlockItem(string relativePath);
	}
}
