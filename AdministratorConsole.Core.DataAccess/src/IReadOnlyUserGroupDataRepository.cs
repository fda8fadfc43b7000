/*
 * Declares lookup, insertion and deletion of ReadOnlyUserGroup records keyed by project and group
 * ids, accepted as integers or strings.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IReadOnlyUserGroupDataRepository
	{
		ReadOnlyUserGroup Get(int projectId, int groupId);

		ReadOnlyUserGroup Get(string projectId, string groupId);

		ReadOnlyUserGroup Insert(ReadOnlyUserGroup readOnlyUserGroup);

		bool Delete(ReadOnlyUserGroup readOnlyUserGroup);
	}
}
