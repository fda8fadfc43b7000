/*
 * Defines read access to task parameters for a list of task ids.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskParameterDataRepository
    {
        // Methods
        IList<TaskParameter> GetAll(List<int> taskIds);
    }
}
