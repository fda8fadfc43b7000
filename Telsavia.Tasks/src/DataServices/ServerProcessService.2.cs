/*
 * Manages rescan requests held as ServerProcess rows, checking each against the projects table
 * before it is acted on. GetAllRescanActive is the filter the other methods go through. It marks
 * requests whose project is missing or inactive as in error, so calling it changes stored state.
 * MarkAllCompleted and GetAllByProjectType then narrow the remaining requests by project type,
 * while the Mark and Reset methods pass single status changes straight to the data access.
 */
using System.Collections.Generic;
using System.Reflection;
using Telsavia.Tasks.DataAccess;
using log4net;

namespace Telsavia.Tasks.DataServices
{
    internal class ServerProcessService
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ServerProcessDataAccess _serverProcessDataAccess;
        private ProjectsDataAccess _projectDataAccess;
        public ServerProcessService(string connectionString)
        {
            _serverProcessDataAccess = new ServerProcessDataAccess(connectionString);
            _projectDataAccess = new ProjectsDataAccess(connectionString);
        }

        internal IList<ServerProcess> GetAllRescan()
        {
            return _serverProcessDataAccess.GetAllRescan();
        }

        /// <summary>
        /// Only return ACTIVE projects
        /// </summary>
        /// <returns></returns>
        internal IList<ServerProcess> GetAllRescanActive()
        {
            var pendingProjects = GetAllRescan();

            var alreadyCompleted = new List<ServerProcess>();

            foreach (var pendingProject in pendingProjects)
            {
                // Requests without a project Id are skipped without being marked, so their stored
                // status is left as it is.
                if (pendingProject.ProjectId == null)//Not really possible because GetAllRescan has a join with project table.
                    continue;

                var project = _projectDataAccess.GetProject((int)pendingProject.ProjectId);
                if (project == null)
                {
                    _log.Warn($"Unable to rescan project: {pendingProject.ProjectId.Value} because it was not found in the projects table.");
                    // A missing project and an inactive one both get their request marked in error
                    // and left out of the result.
                    _serverProcessDataAccess.MarkInError(pendingProject);
                    continue;
                }

                if (!project.Active)
                {
                    _log.Warn("Unable to rescan project: " + project.Name + " because it is not active.");
                    _serverProcessDataAccess.MarkInError(pendingProject);
                    continue;
                }

                // Only requests whose project exists and is active are returned, in the order the
                // data access gave them.
                alreadyCompleted.Add(pendingProject);
            }

            return alreadyCompleted;
        }

        internal List<string> GetAllExternalProjectIds()
        {
            return _serverProcessDataAccess.GetAllExternalProjectIds();
        }

        internal List<Project> GetAllExternalProjects()
        {
            return _serverProcessDataAccess.GetAllExternalProjects();
        }

        internal void MarkAllCompleted(List<string> projectTypes)
        {
            // Going through GetAllRescanActive marks invalid requests in error before the rest are
            // considered.
            var projectsToHaveScanned = GetAllRescanActive();

            foreach (var projToHaveScanned in projectsToHaveScanned)
            {
                if(projToHaveScanned.ProjectId != null)
                {
                    var project = _projectDataAccess.GetProject((int)projToHaveScanned.ProjectId);

                    // RevitServerVersion is lowercased before the lookup, so projectTypes must
                    // hold lowercase names. A null or empty list marks nothing, and requests of
                    // other types keep their status.
                    if (projectTypes != null && projectTypes.Count > 0 && project != null && projectTypes.Contains(project.RevitServerVersion.ToLower()))
                        _serverProcessDataAccess.MarkCompleted(projToHaveScanned);
                }
            }
        }

        internal List<Project> GetAllByProjectType(List<string> projectTypes)
        {
           var projectsToHaveScanned = GetAllRescanActive();

            var projectList = new List<Project>();

            foreach (var projToHaveScanned in projectsToHaveScanned)
            {
                try
                {
                    if(projToHaveScanned.ProjectId == null)//Not really possible because GetAllRescanActive has join with project table and only active. Type says could be null
                        continue;

                    var project = _projectDataAccess.GetProject((int)projToHaveScanned.ProjectId);
                    //2/17/18 Added if project==null  to prevent every other project not having a rescan complete when a new project is not found or active.
                    if (projectTypes != null && projectTypes.Count > 0)
                    {
                        if (project != null && project.Active && projectTypes.Contains(project.RevitServerVersion.ToLower()))
                            projectList.Add(project);
                        if (project != null && !project.Active)
                        {
                            throw new System.ApplicationException("Unable to add project " + project.Name + " because it is not active!");
                        }
                    }
                }
                catch( System.Exception ex )
                {
                    // Any failure for one request, such as the inactive project above, is logged
                    // with the request Id, and the loop goes on with the next request.
                    _log.Warn("Issue finding pending scan projectid  " + projToHaveScanned.Id + " in the database.  Skipping rescan.  Details: " + ex.Message);
                    continue;
                }
            }

            return projectList;
        }
        internal void MarkInProgress(ServerProcess sp)
        {
            _serverProcessDataAccess.MarkInProgress(sp);
        }
        internal void MarkInError(ServerProcess sp)
        {
            _serverProcessDataAccess.MarkInError(sp);
        }
        internal void MarkCompleted(ServerProcess sp)
        {
            _serverProcessDataAccess.MarkCompleted(sp);
        }
        internal void ResetAllPending()
        {
           _serverProcessDataAccess.ResetAllPending();
        }
    }
}
