/*
 * Declares per-project PreferredTaskProcessor rows: list, insert and delete-all, with
 * bool-returning writes and Save.
 */
namespace AdministratorConsole.Core.DataAccess
{
    using AdministratorConsole.Core.Models.DB;
    using System.Collections.Generic;

    public interface IPreferredTaskProcessorDataRespository
    {
        IList<PreferredTaskProcessor> GetAll(int projectId);
        bool Insert(PreferredTaskProcessor preferredTaskProcessor);
        bool DeleteAll(int projectId);
        bool Save();
    }
}
