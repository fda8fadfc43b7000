/*
 * Declares lookup of a ProjectTaskCoordinator by project id and user id, plus insertion and
 * deletion of such records.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IProjectTaskCoordinatorDataRepository
    {
        ProjectTaskCoordinator Get(int projectId, int userId);
        void Insert(ProjectTaskCoordinator readOnlyUser);
        void Delete(ProjectTaskCoordinator readOnlyUser);
    }
}
