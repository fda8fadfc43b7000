/*
 * Declares bulk removal of a project's tags and single ProjectTag inserts.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IProjectTagDataRepository
    {
        void DeleteAll(int projectId);

        bool Insert(ProjectTag projectTag);
    }
}
