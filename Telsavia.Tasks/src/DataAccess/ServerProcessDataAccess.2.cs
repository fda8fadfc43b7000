/*
 * Tracks ServerProcess rows, which are requests carrying an ActionType and a Status, for
 * monitoring rescans. New MONITORINGRESCAN requests are read by GetAllRescan or
 * GetAllRemoteRescan, resolved to projects, and moved through "In Progress" to "Completed" or
 * "Errored" by the Mark methods; ResetAllPending sets any left "In Progress" back to "New". Each
 * call uses its own data context, and status reads compare upper-cased values so stored casing
 * does not matter.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class ServerProcessDataAccess
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string _connStr = string.Empty;

        internal ServerProcessDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// Returns false if loading the whole ServerProcesses table throws, otherwise true; the
        /// loaded rows are discarded.
        /// </summary>
        public bool TestAccess()
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    var projs = context.ServerProcesses.ToList();
                }
                catch (Exception ex)
                {
                    _log.Error("Error accessing skyscraper projects database table", ex);
                    return false;
                }
            }
            return true;
        }

        public IList<ServerProcess> GetAll()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.ServerProcesses.ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
                return new List<ServerProcess>();
            }
        }

        /// <summary>
        /// Reloads the row by Id in a new context, so the passed object itself is not modified. If
        /// no row matches, SubmitChanges has nothing to write. Errors, including the one save
        /// rethrows, are logged and swallowed.
        /// </summary>
        internal void MarkInProgress(ServerProcess sp)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    ServerProcess p = context.ServerProcesses.Where(x => x.Id == sp.Id).FirstOrDefault();
                    if (p != null)
                    {
                        p.Status = "In Progress";
                    }
                    save(context);
                }
            }
            catch (Exception ex)
            {
                _log.Error("MarkInProgress(): Unable to retrieve server processes", ex);
            }
        }

        internal void MarkCompleted(ServerProcess sp)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    ServerProcess p = context.ServerProcesses.Where(x => x.Id == sp.Id).FirstOrDefault();
                    if (p != null)
                    {
                        p.Status = "Completed";
                        // Completed is stamped with local time from DateTime.Now, not UTC.
                        p.Completed = DateTime.Now;
                    }
                    save(context);
                }
            }
            catch (Exception ex)
            {
                _log.Error("MarkCompleted(): Unable to retrieve server processes", ex);
            }
        }

        internal void MarkInError(ServerProcess sp)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    ServerProcess p = context.ServerProcesses.Where(x => x.Id == sp.Id).FirstOrDefault();
                    if (p != null)
                    {
                        p.Status = "Errored";
                    }
                    save(context);
                }
            }
            catch (Exception ex)
            {
                _log.Error("MarkInError(): Unable to retrieve server processes", ex);
            }
        }

        internal IList<ServerProcess> GetAllRescan()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // Picks MONITORINGRESCAN requests still in status NEW, matched regardless of
                    // case.
                    return context.ServerProcesses.Where(sp => sp.ActionType.ToUpper() == "MONITORINGRESCAN" && sp.Status.ToUpper() == "NEW").ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
                return new List<ServerProcess>();
            }
        }

        /// <summary>
        /// For each pending rescan, returns the external id of its project when that project is a
        /// skyscraper one, active or not, or an active bim360docs one. Any other request, including
        /// one whose project is missing, is marked Errored. Requests kept here are not marked In
        /// Progress by this method.
        /// </summary>
        internal List<string> GetAllExternalProjectIds()
        {
            var data = GetAllRescan();
            List<string> retVal = new List<string>();
            foreach (var sp in data)
            {
                // One context per request; MarkInError opens its own separate context to record
                // the error.
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    var proj = context.Projects.Where(x => x.Id == sp.ProjectId).FirstOrDefault();
                    if (proj != null && (proj.RevitServerVersion.ToLower() == "skyscraper" || (proj.RevitServerVersion.ToLower() == "bim360docs" && proj.Active)))
                    {
                        retVal.Add(proj.ExternalProjectId);
                    }
                    else
                        MarkInError(sp);
                }
            }
            return retVal;
        }


        /// <summary>
        /// Same selection and error marking as GetAllExternalProjectIds, but returns the project
        /// entities themselves instead of their external ids.
        /// </summary>
        internal List<Project> GetAllExternalProjects()
        {
            var data = GetAllRescan();
            List<Project> retVal = new List<Project>();
            foreach (var sp in data)
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    var proj = context.Projects.Where(x => x.Id == sp.ProjectId).FirstOrDefault();
                    if (proj != null && (proj.RevitServerVersion.ToLower() == "skyscraper" || (proj.RevitServerVersion.ToLower() == "bim360docs" && proj.Active)))
                    {
                        retVal.Add(proj);
                    }
                    else
                        MarkInError(sp);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns every MONITORINGRESCAN request stuck in In Progress to New, in one
        /// SubmitChanges, so GetAllRescan picks it up again.
        /// </summary>
        internal void ResetAllPending()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    foreach (var sp in context.ServerProcesses.Where(sp => sp.ActionType.ToUpper() == "MONITORINGRESCAN" && sp.Status.ToUpper() == "IN PROGRESS").ToList())
                    {
                        sp.Status = "New";
                    }
                    save(context);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
            }
        }

        /// <summary>
        /// Logs a failed SubmitChanges and rethrows it, so the calling method's catch block logs it
        /// as well.
        /// </summary>
        private void save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception ex)
            {
                _log.Error("Error updating Server Process data.", ex);
                throw;
            }
        }

        /// <summary>
        /// Like GetAllRescan, but limited to requests whose ProjectId is set and appears in
        /// projectsToCheck; an empty list therefore yields no requests.
        /// </summary>
        internal IList<ServerProcess> GetAllRemoteRescan(List<int> projectsToCheck)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.ServerProcesses.Where(sp => sp.ActionType.ToUpper() == "MONITORINGRESCAN" && sp.Status.ToUpper() == "NEW" && (sp.ProjectId != null && projectsToCheck.Contains(sp.ProjectId.Value))).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
                return new List<ServerProcess>();
            }
        }
    }
}
