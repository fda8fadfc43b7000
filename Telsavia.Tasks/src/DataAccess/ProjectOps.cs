/*
 * Returns the ids of active projects of one server type, split by whether they are monitored
 * locally or by a named remote machine. The remote flag is set once in the constructor, so an
 * instance always answers for one mode. Database errors are not caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    class ProjectOps : IProjectOps
    {
        #region logging

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion


        private bool _remoteMonitor;


        private string _connStr = string.Empty;


        internal ProjectOps(string connStr,bool remoteMonitor)
        {
            _connStr = connStr;
            _remoteMonitor = remoteMonitor;
        }

        public List<int> GetFilteredList(string projectType)
        {

            using (TaskDataClassesDataContext DCC = new TaskDataClassesDataContext(_connStr))
            {
                List<int> projectList = null;

                // The stored RevitServerVersion is upper-cased before comparing, so projectType
                // must already be upper case, such as "FILE", or nothing matches.
                if (_remoteMonitor == false)
                {

                    projectList = (from p in DCC.Projects
                                   where p.RevitServerVersion.ToUpper() == projectType && p.RemoteMonitored == false && p.Active == true
                                   orderby p.ProjectExternalDatasource ascending
                                   select p.Id).ToList<int>();
                }
                else
                {

                    // Only projects assigned to this computer are returned, with RemoteMachine and
                    // Environment.MachineName compared regardless of case.
                    projectList = (from p in DCC.Projects
                                   where p.RevitServerVersion.ToUpper() == projectType && p.RemoteMonitored == true && p.RemoteMachine.ToUpper() == Environment.MachineName.ToUpper() && p.Active == true
                                   orderby p.ProjectExternalDatasource ascending
                                   select p.Id).ToList<int>();
                }
                return projectList;
            }
        }
    }
}
