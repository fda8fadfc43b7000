/*
 * Defines data access for task sequences, which link a parent sequence to child schedules.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskSequenceDataRepository
    {
        /// <summary>
        /// Looks up by parent id; the GetByChildId overloads look up by one or many schedule ids.
        /// </summary>
        IList<TaskSequence> GetByParentId(int taskSequenceId);
        IList<TaskSequence> GetByChildId(List<int> taskScheduleId);
        IList<TaskSequence> GetByChildId(int taskScheduleId);
        TaskSequence Insert(TaskSequence taskSequence);
        /// <summary>
        /// Deletes by parent sequence id.
        /// </summary>
        bool Delete(int parentTaskSequenceId);
    }
}
