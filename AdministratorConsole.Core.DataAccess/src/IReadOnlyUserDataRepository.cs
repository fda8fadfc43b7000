/*
 * Declares lookup of a ReadOnlyUser by project id and user id, plus its insertion and deletion.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IReadOnlyUserDataRepository
    {
        ReadOnlyUser Get(int projectId, int userId);
        void Insert(ReadOnlyUser readOnlyUser);
        void Delete(ReadOnlyUser readOnlyUser);
    }
}
