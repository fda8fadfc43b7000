/*
 * Defines data access for task action parameters, all keyed by task schedule id.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskActionParameterDataRepository
    {
        // Methods
        IList<TaskActionParameter> Get(int taskScheduleId);
        bool Insert(TaskActionParameter taskActionParameter);
        /// <summary>
        /// Takes a schedule id, not a parameter id, like Get.
        /// </summary>
        bool Delete(int taskScheduleId);
    }
}
