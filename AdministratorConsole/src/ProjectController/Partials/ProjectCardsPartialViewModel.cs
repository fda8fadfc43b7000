/*
 * Holds a tag, a user and a list of projects for a project cards partial view.
 */
using System.Collections.Generic;
using System.Web;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class ProjectCardsPartialViewModel
    {
        public ProjectCardsPartialViewModel() {
            Projects = new List<Core.Models.DB.Project>();
        }
        public string Tag { get; set; }
        public RevitUser DalrafenUser { get; set; }
        public IList<Core.Models.DB.Project> Projects {get;set;}
               
        /// <summary>
        /// Rebuilds the wrapper list on every read, one wrapper per project in order; because the
        /// constructor starts Projects empty, a fresh model yields an empty list.
        /// </summary>
        public IList<ProjectListWrapper> ProjectWrappers {
            get {
                List<ProjectListWrapper> projects = new List<ProjectListWrapper>();
                foreach (var project in Projects) {
                    projects.Add(new ProjectListWrapper(project));
                }


                return projects;
            }
        }
    }
}
