/*
 * Defines data access for task plugins: lookups by plugin name or id, insert, delete,
 * configuration update, and an explicit save.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskPluginDataRepository
    {
        /// <summary>
        /// Overload that takes a list of plugin names and returns IList; the parameterless overload
        /// returns List.
        /// </summary>
        IList<TaskPlugin> GetAllTaskTypes(List<string> taskPluginNames);
        List<TaskPlugin> GetAllTaskTypes();
        TaskPlugin GetTaskPlugin(string taskPluginName);
        TaskPlugin GetTaskPlugin(int taskPluginId);
        /// <summary>
        /// Identifies the plugin by type and version; every other argument is a positional string
        /// or bool, so argument order matters.
        /// </summary>
        void UpdateConfiguration(string type, string version, string configuration, string scopes, string configHeader, string helpURL, bool supportsPostAction, string hasUserSpecificResources, string platforms);
        void Insert(TaskPlugin plugin);
        void Delete(int taskProcessorId, string type);
        /// <summary>
        /// Save takes the name of the calling method.
        /// </summary>
        void Save(string callingMethod);
    }
}
