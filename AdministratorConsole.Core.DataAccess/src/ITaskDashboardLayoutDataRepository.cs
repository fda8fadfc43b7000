/*
 * Defines data access for task dashboard layouts, with per-user defaults and lookups by layout id
 * that can be narrowed to a project.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskDashboardLayoutDataRepository
    {
        IList<TaskDashboardLayout> GetAll();
        TaskDashboardLayout GetDefault(int userId);
        /// <summary>
        /// Overload of the user default that also takes a project id.
        /// </summary>
        TaskDashboardLayout GetDefault(int userId, int projectId);
        TaskDashboardLayout Get(int layoutId);
        TaskDashboardLayout Get(int layoutId, int projectId);
        TaskDashboardLayout Insert(TaskDashboardLayout taskDashboardLayout);
        /// <summary>
        /// Delete works on a single layout id, while DeleteByProject takes a project id.
        /// </summary>
        void Delete(int layoutId);
        void DeleteByProject(int projectId);
        /// <summary>
        /// Save is a separate member next to Insert and the deletes.
        /// </summary>
        void Save();
    }
}
