/*
 * Defines data access for task processors, which are found by id, by server and name, or by name
 * alone.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskProcessorDataRepository
    {
        TaskProcessor GetTaskProcessor(int id);
        /// <summary>
        /// Takes the server first and the name second.
        /// </summary>
        TaskProcessor GetTaskProcessor(string server, string name);
        TaskProcessor GetTaskProcessor(string processorName);
        IList<TaskProcessor> GetAllTaskProcessors();
        IList<TaskProcessor> GetTaskProcessorsForUser(int userId);
        IList<TaskProcessor> GetAllTaskProcessors(IList<string> servers);
        IList<TaskProcessor> GetAllTaskProcessors(string server, string name);
        /// <summary>
        /// The three count methods take the name first and the server second, the reverse of
        /// GetTaskProcessor and Delete.
        /// </summary>
        int GetAllInProgressTasksCount(string name, string server);
        int GetAllErroredTasksCount(string name, string server);
        int GetAllCompletedTasksCount(string name, string server);
        void Insert(TaskProcessor processor);
        /// <summary>
        /// Takes the processor's int id and the new status as a string.
        /// </summary>
        bool SetUpdateStatus(int processorId, string upgradeStatus);
        void Delete(string server, string name);
        void Delete(int taskProcessorId);
        void Save(string optionalMethodInfo = "");

        // Impliment the cleaning method
        void Dispose();
    }
}
