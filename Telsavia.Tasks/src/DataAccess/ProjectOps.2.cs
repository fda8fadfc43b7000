/*
 * Lists the ids of active projects of one server type for this monitor instance. Which projects
 * qualify depends on whether the instance runs as a local or a remote monitor.
 */
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Telsavia.Tasks;
using log4net;
using System;

namespace Telsavia.Tasks.DataAccess
{
    internal class ProjectOps : IProjectOps
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set at construction; it picks which of the two queries GetFilteredList runs.
        /// </summary>
        private bool _remoteMonitor;
        private string _connStr = string.Empty;

        internal ProjectOps(string connStr, bool remoteMonitor)
        {
            _connStr = connStr;
            _remoteMonitor = remoteMonitor;
        }

        /// <summary>
        /// Get a list of current projects filtered by either remote or local project.
        /// </summary>
        /// <param name="projectType"></param>
        /// <returns></returns>
        public List<int> GetFilteredList(string projectType)
        {
            // projectType is compared with the upper-cased RevitServerVersion, so it must be
            // passed in upper case to match anything.
            using (var linqDc = new TaskDataClassesDataContext(_connStr))
            {
                List<int> projectIds = null;

                // Local instance: only projects not marked as remote-monitored.
                if (!_remoteMonitor)
                {
                    projectIds = linqDc.Projects.Where(p => p.RevitServerVersion.ToUpper() == projectType &&
                                                         p.RemoteMonitored == false &&
                                                         p.Active == true).OrderBy(p => p.ProjectExternalDatasource).Select(u => u.Id).ToList();
                }
                else
                {
                    // Remote instance: only remote-monitored projects whose RemoteMachine equals
                    // this machine's name, ignoring case.
                    projectIds = linqDc.Projects.Where(p => p.RevitServerVersion.ToUpper() == projectType &&
                                                         p.RemoteMonitored == true &&
                                                         p.RemoteMachine.ToUpper() ==
                                                         System.Environment.MachineName.ToUpper() &&
                                                         p.Active == true).OrderBy(p => p.ProjectExternalDatasource).Select(u => u.Id).ToList();
                }

                // Ids come ordered by ProjectExternalDatasource, and an empty list means no
                // project qualified.
                return projectIds;
            }
        }
    }
}
