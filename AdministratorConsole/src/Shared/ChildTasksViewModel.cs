/*
 * Pairs a parent task id with a list of Task records.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.Shared
{
    public class ChildTasksViewModel
    {
        public int ParentTaskId { get; set; }

        public IList<Task> Tasks { get; set; }
    }
}
