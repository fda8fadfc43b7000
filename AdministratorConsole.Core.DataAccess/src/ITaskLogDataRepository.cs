/*
 * Defines access to task log entries: read logs for one task or several task ids, and insert one
 * entry.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskLogDataRepository
    {
        IList<TaskLog> GetAll(int taskId);
        IList<TaskLog> GetAll(IList<int> taskIds);
        bool Insert(TaskLog taskLog);
    }
}
