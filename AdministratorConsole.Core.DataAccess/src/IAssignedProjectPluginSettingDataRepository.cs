/*
 * Declares access to AssignedProjectPluginSetting rows, keyed by a project id and a type string.
 * It offers lists for one project or all, a single lookup, inserts, deletes and a separate Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IAssignedProjectPluginSettingDataRepository
    {
        /// <summary>
        /// The project id can be passed as a string or an int. The parameterless overload below
        /// takes no project.
        /// </summary>
        IList<AssignedProjectPluginSetting> GetAll(string projectId);
        IList<AssignedProjectPluginSetting> GetAll(int projectId);
        IList<AssignedProjectPluginSetting> GetAll();
        AssignedProjectPluginSetting Get(string type, int projectId);
        AssignedProjectPluginSetting Insert(AssignedProjectPluginSetting assignedProjectPluginSetting);
        /// <summary>
        /// Deletes by project and type together. The next overload takes only the project id.
        /// </summary>
        void Delete(int projectId, string projectType);
        void Delete(int projectId);
        void Save();
    }
}
