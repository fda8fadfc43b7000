/*
 * Checks whether a ProjectPlugins row exists whose name matches either of two given names,
 * ignoring surrounding spaces and case.
 */
using System;
using log4net;
using System.Reflection;
using System.Linq;

namespace Telsavia.Tasks.DataAccess
{
    class ProjectPluginsDataAccess
    {

        #region logging

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion




        private readonly string _connStr = string.Empty;

        internal ProjectPluginsDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        internal bool Exists(string plugin, string altPlugin)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // Example: a stored "MyPlugin" matches both " MyPlugin " and "myplugin".
                    var match = context.ProjectPlugins.Where(p => p.Name.Trim().ToLower() == plugin.Trim().ToLower() || p.Name.Trim().ToLower() == altPlugin.Trim().ToLower() ).FirstOrDefault();
                    return (match == null) ? false : true;
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetByName(" + plugin + "): Unable to retrieve plugin",ex);
                // Any failure, such as a lost connection, also yields false, so callers cannot
                // tell an error from a missing plugin.
                return false;
            }
        }



    }
}
