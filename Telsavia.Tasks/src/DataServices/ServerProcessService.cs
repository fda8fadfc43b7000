/*
 * Wraps ServerProcessDataAccess and ProjectsDataAccess to select pending rescan requests and move
 * them between states. GetAllRescanActive keeps only the requests whose project exists and is
 * active, and marks the others in error as a side effect. MarkAllCompleted and GetAllByProjectType
 * build on it, filtering further by the project's RevitServerVersion, which is lower-cased and
 * then checked against the given type list. The remaining methods pass straight through to the
 * data-access layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telsavia.Tasks.DataAccess;
using log4net;

namespace Telsavia.Tasks.DataServices
{
    internal class ServerProcessService
    {
        private static readonly ILog _log = LogManager.GetLogger(
                           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ServerProcessDataAccess _serverProcessDataAccess;
        private ProjectsDataAccess _projectDataAccess;

        public ServerProcessService(string connectionString)
        {
            _serverProcessDataAccess = new Telsavia.Tasks.DataAccess.ServerProcessDataAccess(connectionString);
            _projectDataAccess = new ProjectsDataAccess(connectionString);
        }

        internal IList<ServerProcess> GetAllRescan()
        {
            return _serverProcessDataAccess.GetAllRescan();
        }

        /// <summary>
        /// projectsToCheck is passed on unchanged.
        /// </summary>
        internal IList<ServerProcess> GetAllRemoteRescan(List<int> projectsToCheck)
        {
            return _serverProcessDataAccess.GetAllRemoteRescan(projectsToCheck);
        }

        /// <summary>
        /// Requests with no ProjectId are neither returned nor marked. Those pointing at a missing
        /// or inactive project are marked in error and left out of the result.
        /// </summary>
        internal IList<ServerProcess> GetAllRescanActive()
        {
            var allPendingRescans = GetAllRescan();
            IList<ServerProcess> activeSps = new List<ServerProcess>();

            //Check that the project is still active
            foreach (var sp in allPendingRescans)
            {
                if (sp.ProjectId != null)
                {
                    // Each request loads its project with a separate GetProject call.
                    var project = _projectDataAccess.GetProject((int)sp.ProjectId);
                    if (project == null)
                    {
                        _log.Warn($"Unable to rescan project: {((int)sp.ProjectId)} because it was not found in the projects table.");
                        _serverProcessDataAccess.MarkInError(sp);
                    }
                    else if (!project.Active)
                    {
                        _log.Warn($"Unable to rescan project: {project.Name} because it is not active.");
                        _serverProcessDataAccess.MarkInError(sp);
                    }
                    else
                    {
                        activeSps.Add(sp);
                    }
                }

            }

            return activeSps;
        }

        internal List<string> GetAllExternalProjectIds()
        {
            return _serverProcessDataAccess.GetAllExternalProjectIds();
        }
        internal List<Project> GetAllExternalProjects()
        {
            return _serverProcessDataAccess.GetAllExternalProjects();
        }


        /// <summary>
        /// Marks as completed each active request whose project type, lower-cased, is in
        /// projectTypes; a null or empty list marks nothing. For example, types ["file"] match a
        /// project whose RevitServerVersion is "FILE".
        /// </summary>
        internal void MarkAllCompleted(List<string> projectTypes)
        {
            foreach (var sp in GetAllRescanActive())
            {
                Project project;
                if (sp.ProjectId != null)
                {
                    project = _projectDataAccess.GetProject((int)sp.ProjectId);

                    // Do not process if user has listed project types and current project type does not equal one of them
                    if (projectTypes != null && projectTypes.Count > 0 && project != null && projectTypes.Contains(project.RevitServerVersion.ToLower()))
                    {
                        _serverProcessDataAccess.MarkCompleted(sp);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the projects of active requests whose lower-cased type is in projectTypes, so
        /// the list must hold lower-case names; a null or empty list returns nothing.
        /// </summary>
        internal List<Project> GetAllByProjectType(List<string> projectTypes)
        {
            var allPendingRescans = GetAllRescanActive();
            var projects = new List<Project>();

            foreach (var sp in allPendingRescans)
            {
                try
                {
                    //Check that the project is still active
                    if (sp.ProjectId == null)
                    {
                        continue;
                    }
                    var project = _projectDataAccess.GetProject((int)sp.ProjectId);
                    // Do not process if user has listed project types and current project type does not equal one of them
                    if (projectTypes != null && projectTypes.Count > 0)
                    {
                        if ((project != null && project.Active) && projectTypes.Contains(project.RevitServerVersion.ToLower()))
                        {
                            projects.Add(project);
                        }
                        // An inactive project throws here, and the catch below logs it as a
                        // warning, skipping only that request.
                        if (project != null)
                        {
                            if (project.Active == false)
                            {
                                throw new ApplicationException($"Unable to add project {project.Name} because it is not active!");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // An error on one request, such as a failed project lookup, is logged and the
                    // loop goes on to the next request.
                    _log.Warn($"Issue finding pending scan projectid  {sp.Id}" +
                              " in the database.  Skipping rescan.  Details: " + e.Message);
                }
            }

            return projects;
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
