/*
 * Reads and updates ServerProcess rows that act as a queue of rescan requests. Rows with
 * ActionType MONITORINGRESCAN and Status NEW are fetched, then moved to "In Progress" and on to
 * "Completed" or "Errored". Each query opens its own TaskDataClassesDataContext from the stored
 * connection string and disposes it before returning, so returned entities are detached and status
 * changes re-read the row by Id. Read methods log failures and return an empty list, while the
 * status-changing methods log and swallow them. ResetAllPending returns rows left "In Progress" to
 * "New" so that GetAllRescan picks them up again.
 */
using Telsavia.Tasks.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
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
        /// Returns false only when loading the whole ServerProcesses table throws; the rows are
        /// read and thrown away, so the cost grows with the table.
        /// </summary>
        public bool TestAccess()
        {
            using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    List<ServerProcess> serverprocesses = da.ServerProcesses.ToList();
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
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // ToList runs the query inside the using block, before the context is
                    // disposed; a failure gives an empty list, so callers cannot tell an error
                    // from an empty table.
                    return da.ServerProcesses.ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
                return new List<ServerProcess>();
            }
        }

        internal void MarkInProgress(ServerProcess sp)
        {
            try
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // Only sp.Id is used, because sp may belong to a disposed context; if no row
                    // matches, nothing changes and SubmitChanges finds nothing to write.
                    ServerProcess spUpdate = da.ServerProcesses.Where(p => p.Id == sp.Id).FirstOrDefault();
                    if (spUpdate != null)
                    {
                        spUpdate.Status = "In Progress";
                    }

                    save(da);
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
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    ServerProcess spUpdate = da.ServerProcesses.Where(p => p.Id == sp.Id).FirstOrDefault();
                    if (spUpdate != null)
                    {
                        spUpdate.Status = "Completed";
                        // Stamps local server time from DateTime.Now, not UTC.
                        spUpdate.Completed = DateTime.Now;
                    }

                    save(da);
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
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    ServerProcess spUpdate = da.ServerProcesses.Where(p => p.Id == sp.Id).FirstOrDefault();
                    if (spUpdate != null)
                    {
                        // Leaves Completed untouched; GetAllExternalProjectIds and
                        // GetAllExternalProjects also call this for rows whose project is not
                        // accepted.
                        spUpdate.Status = "Errored";
                    }

                    save(da);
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
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // ToUpper on both columns makes the matches case-insensitive, and LINQ to SQL
                    // turns the whole filter into SQL so the database does the filtering.
                    return da.ServerProcesses.Where(sp => sp.ActionType.ToUpper() == "MONITORINGRESCAN" && sp.Status.ToUpper() == "NEW" ).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
                return new List<ServerProcess>();
            }
        }

        internal IList<ServerProcess> GetAllRemoteRescan( List<int> projectsToCheck )
        {
            try
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // HasValue removes rows with no ProjectId before .Value is used, and
                    // projectsToCheck.Contains is sent to the database as an IN list of its
                    // values.
                    return da.ServerProcesses.Where(sp => sp.ActionType.ToUpper() == "MONITORINGRESCAN" && sp.Status.ToUpper() == "NEW" && sp.ProjectId.HasValue && projectsToCheck.Contains( sp.ProjectId.Value ) ).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
                return new List<ServerProcess>();
            }
        }

        /// <summary>
        /// For each NEW rescan row, loads its Project in a new context and collects
        /// ExternalProjectId when the project is accepted; otherwise it marks the row Errored so it
        /// is not returned again. Rows are not marked In Progress here.
        /// </summary>
        internal List<string> GetAllExternalProjectIds()
        {
            IList<ServerProcess> sps = GetAllRescan();   
            List<string> externalIds = new List<string>();

            foreach ( ServerProcess sp in sps)
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // A row with a null ProjectId matches no project, so proj is null and the row
                    // goes to MarkInError.
                    Project proj = da.Projects.Where(x => x.Id == sp.ProjectId).FirstOrDefault();
                    // && binds tighter than ||, so the first RevitServerVersion value is accepted
                    // whatever Active is, and the second only when Active is true. For example, a
                    // project with the second value and Active false is rejected. ToLower runs in
                    // memory, and an exception on a null RevitServerVersion is not caught here.
                    if (proj != null && (proj.RevitServerVersion.ToLower() == "skyscraper" || proj.RevitServerVersion.ToLower() == "bim360docs" && proj.Active))
                    {
                        externalIds.Add( proj.ExternalProjectId );
                    }
                    else
                    {
                        MarkInError(sp);
                    }
                }
            }

            return externalIds;
        }

        /// <summary>
        /// Applies the same selection and Errored marking as GetAllExternalProjectIds but returns
        /// the Project entities, each loaded in a context that is disposed before the list is
        /// returned.
        /// </summary>
        internal List<Project> GetAllExternalProjects()
        {
            IList<ServerProcess> sps = GetAllRescan();
            List<Project> projs = new List<Project>();

            foreach ( ServerProcess sp in sps)
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    Project proj = da.Projects.Where(x => x.Id == sp.ProjectId).FirstOrDefault();
                    if (proj != null && (proj.RevitServerVersion.ToLower() == "skyscraper" || proj.RevitServerVersion.ToLower() == "bim360docs" && proj.Active))
                    {
                        projs.Add( proj );
                    }
                    else
                    {
                        MarkInError(sp);
                    }
                }
            }

            return projs;
        }

        /// <summary>
        /// Find any progress processes, and set them back to NEW
        /// Call this on initial startup.
        /// </summary>
        internal void ResetAllPending()
        {
            try
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // ToList materialises the matching rows before the loop so that da tracks the
                    // status edits and the single save writes them all.
                    foreach (ServerProcess sp in da.ServerProcesses.Where(sp => sp.ActionType.ToUpper() == "MONITORINGRESCAN" && sp.Status.ToUpper() == "IN PROGRESS" ).ToList())
                    {
                        sp.Status = "New";
                    }

                    save(da);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve server processes", ex);
            }
        }

        /// <summary>
        /// Logs and then rethrows, so the caller's own catch also sees the failure and logs it
        /// again.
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
    }
}
