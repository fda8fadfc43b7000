/*
 * Offers project lookups and updates by delegating each call to one ProjectsDataAccess built from
 * the connection string. Methods that return project lists sort them by Name before returning. Two
 * methods add their own logic on top of the data-access results. The active check by external id
 * reduces the matches to a single flag, and the root lookup collects distinct working folders from
 * the matching projects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telsavia.Tasks;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks.DataServices
{
    public class ProjectService
    {
        private ProjectsDataAccess _projectDataAccess;

        public ProjectService(string connectionString)
        {
            _projectDataAccess = new ProjectsDataAccess(connectionString);
        }

        public bool TestAccess()
        {
            return _projectDataAccess.TestAccess();
        }

        public IList<Project> GetAllProjects()
        {
            // The query result is sorted by Name in memory, so callers get a name-ordered list
            // whatever order the data access returns.
            return _projectDataAccess.GetAll().OrderBy(p =>  p.Name).ToList();
        }

        public Telsavia.Tasks.Project GetProjectByName(string projectName)
        {
            return _projectDataAccess.GetProjectByName(projectName);
        }

        public IList<Project> GetAllByExternalId(string extId)
        {
            //only used for skyscraper
            return _projectDataAccess.GetProjectsByExternalId(extId).OrderBy(p => p.Name).ToList();
        }

        public IList<Project> GetAllActiveByExternalId(string extId)
        {
            return _projectDataAccess.GetActiveProjectsByExternalId(extId).OrderBy(p => p.Name).ToList();
        }

        public Telsavia.Tasks.Project GetByExternalId(string extId)
        {
            return _projectDataAccess.GetProjectByExternalId(extId);
        }

        public Telsavia.Tasks.Project Get(int projectId)
        {
            return _projectDataAccess.GetProject(projectId);
        }

        /// <summary>
        /// Returns ids only, passed through without sorting, unlike the project-list methods above.
        /// </summary>
        public IList<int> GetAllInactiveProjects()
        {
            return _projectDataAccess.GetAllInActive();
        }

        public IList<Project> GetAllNotScannedInDiffHours(double hoursDiff)
        {
            return _projectDataAccess.GetAllNotScannedInDiffHours(hoursDiff).OrderBy(p =>  p.Name).ToList();
        }

        public void UpdateProjectRemote(int Id, bool remote, string remoteMachine)
        {
            _projectDataAccess.UpdateProjectRemote(Id, remote, remoteMachine);
        }

        public void UpdateProjectWorkingFolder(int Id, string workingFolder)
        {
            _projectDataAccess.UpdateProjectWorkingFolder(Id, workingFolder);
        }

        /// <summary>
        /// Passes the id list straight through without the name sorting the other list methods
        /// apply.
        /// </summary>
        internal List<int> GetAllActiveProjects()
        {
            //this gets all the alive project ids - should only be used for estimation processes
            //don't want to create overhead on tons of extra things!
            return _projectDataAccess.GetAllActive();
        }

        internal bool IsActiveByExternalId(string extId)
        {
            var matchingProjects = _projectDataAccess.GetProjectsByExternalId(extId);

            // A null result from the data access is treated the same as no matches. The method
            // returns true as soon as any one matching project is active.
            if (matchingProjects != null)
            {
                return matchingProjects.Any(project => project.Active);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns each distinct non-empty ExternalWorkingFolder among projects sharing the
        /// external id, in project-name order. For example, three projects with folders A, A and
        /// empty give one root, A.
        /// </summary>
        internal List<string> GetRootsByExternalId(string externalId)
        {
            //needed for change composite units
            IList<Project> matchingProjects = GetAllByExternalId(externalId);

            List<string> roots = new List<string>();

            foreach (var project in matchingProjects)
            {
                if (project.ExternalWorkingFolder != null)
                {
                    // Empty folders are skipped, and List.Contains compares strings
                    // case-sensitively. So "C:\X" and "c:\x" would both be kept.
                    if (!string.IsNullOrEmpty(project.ExternalWorkingFolder) && !roots.Contains(project.ExternalWorkingFolder))
                    {
                        roots.Add(project.ExternalWorkingFolder);
                    }
                }
            }
            return roots;
        }
    }
}
