/*
 * Gives callers project queries and updates over one ProjectsDataAccess built from the connection
 * string. Lookups and updates pass straight through, while the list methods that return projects
 * sort them by Name first. The two internal external-id helpers build on those lookups to give an
 * active flag and a list of working-folder roots.
 */
using Telsavia.Tasks.DataAccess;
using System.Collections.Generic;
using System.Linq;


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
            // OrderBy is stable, so projects with equal names keep the order the data access
            // returned them in.
            return _projectDataAccess.GetAll().OrderBy(p => p.Name).ToList();
        }

        public Project GetProjectByName(string projectName)
        {
            return _projectDataAccess.GetProjectByName(projectName);
        }


        public IList<Project> GetAllByExternalId(string extId)
        {
            // GetRootsByExternalId relies on this name order for the order of its roots.
            return _projectDataAccess.GetProjectsByExternalId(extId).OrderBy(p => p.Name).ToList();
        }

        public Project GetByExternalId(string extId)
        {
          return _projectDataAccess.GetProjectByExternalId(extId);
        }

        public Project Get(int projectId)
        {
            return _projectDataAccess.GetProject(projectId);
        }


        public IList<int> GetAllInactiveProjects()
        {
            // Unlike the project lists, these ids come back in the data access's own order,
            // without sorting.
            return _projectDataAccess.GetAllInActive();
        }

        public IList<Project> GetAllNotScannedInDiffHours(double hoursDiff)
        {
            return _projectDataAccess.GetAllNotScannedInDiffHours(hoursDiff).OrderBy(p => p.Name).ToList();
        }

        public void UpdateProjectRemote(int Id, bool remote, string remoteMachine)
        {
            _projectDataAccess.UpdateProjectRemote(Id, remote, remoteMachine);
        }

        internal List<int> GetAllActiveProjects()
        {
           return _projectDataAccess.GetAllActive();
        }

        /// <summary>
        /// A shared external id can map to several projects; true if any one of them is active. A
        /// null result counts as inactive.
        /// </summary>
        internal bool IsActiveByExternalId(string extId)
        {
            var projs = _projectDataAccess.GetProjectsByExternalId(extId);

            if (projs != null)
              return projs.Any(project => project.Active);

            return false;
        }



        /// <summary>
        /// Returns the distinct non-empty working folders of all projects sharing the external id,
        /// in project-name order.
        /// </summary>
        internal List<string> GetRootsByExternalId(string externalId)
        {
            var projs = GetAllByExternalId(externalId);

            var roots = new List<string>();

            foreach(var proj in projs)
            {

              // Contains compares strings ordinally, so folders that differ only in case, such as
              // "C:\Models" and "c:\models", both stay in the list.
              if(!string.IsNullOrEmpty(proj.ExternalWorkingFolder) && roots.Contains(proj.ExternalWorkingFolder) == false)
                  roots.Add(proj.ExternalWorkingFolder);

            }


            return roots;
        }
    }
}
