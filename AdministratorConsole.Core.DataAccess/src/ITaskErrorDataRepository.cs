/*
 * Defines read-only access to task errors: the full list, or one entry by error number.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskErrorDataRepository
    {
        List<TaskError> GetAll();
        TaskError GetTaskError(int errorNumber);
    }
}
