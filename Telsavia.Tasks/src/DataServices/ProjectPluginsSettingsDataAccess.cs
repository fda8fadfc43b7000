/*
 * Reads the plugin setting values assigned to one project, opening a data context on the stored
 * connection string for each call. It returns null when the project has no assignment or when the
 * query throws, logging the exception in the second case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks.DataServices
{
    internal class ProjectPluginsSettingsDataAccess
    {
        private readonly string _connStr = string.Empty;
        internal ProjectPluginsSettingsDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        public IList<ProjectPluginSettingValue> GetSettings(int projectId)
        {
            try
            {
                using (var db = new TaskDataClassesDataContext(_connStr))
                {
                    var retval = db.AssignedProjectPluginSettings.FirstOrDefault(x => x.ProjectId == projectId);

                    // Only the first assignment row is used. When there is none, the
                    // null-conditional returns null rather than an empty list. ToList runs inside
                    // the using block, so the values are loaded before the context is disposed.
                    return retval?.ProjectPluginSetting.ProjectPluginSettingValues.ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetSettings(): An exception occured retrieving project settings for " + projectId.ToString(), ex);
                return null;
            }
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
