/*
 * Defines read access that returns every task schedule script.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskScheduleScriptDataRepository
    {
        IList<TaskScheduleScript> GetAll();
    }
}
