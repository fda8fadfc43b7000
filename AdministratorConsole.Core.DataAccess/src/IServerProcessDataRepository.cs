/*
 * Declares querying ServerProcess records by integer id, by project, by ServerProcessActionType,
 * or by project and action type together, including a separate current-only query, plus inserts
 * with a separate Save.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IServerProcessDataRepository
	{
		ServerProcess Get(int serverProcessId);

		IList<ServerProcess> GetAllByProjectId(int projectId);

		IList<ServerProcess> GetAllByActionType(ServerProcessActionType serverProcessActionType);

		IList<ServerProcess> GetAllByActionType(int projectId, ServerProcessActionType serverProcessActionType);

		IList<ServerProcess> GetAllCurrentByProjectId(int projectId, ServerProcessActionType serverProcessActionType);

		ServerProcess Insert(ServerProcess serverProcess);

		void Save();
	}
}
