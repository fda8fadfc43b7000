/*
 * Declares lookup, insertion and deletion of ProjectTaskCoordinatorGroup records keyed by a
 * project id and a group id, given either as integers or as strings.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectTaskCoordinatorGroupDataRepository
	{
		ProjectTaskCoordinatorGroup Get(int projectId, int groupId);

		ProjectTaskCoordinatorGroup Get(string projectId, string groupId);

		ProjectTaskCoordinatorGroup Insert(ProjectTaskCoordinatorGroup projectTaskCoordinatorGroup);

		bool Delete(ProjectTaskCoordinatorGroup  projectTaskCoordinatorGroup);
	}
}
