/*
 * Model for the remote-project list partial. It wraps each project in a RemoteProjectListWrapper
 * for display whenever the wrappers are read.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.RemoteProjectController.Partials 
{
    public class ProjectListPartialViewModel 
    {
        public ProjectListPartialViewModel()
        {
            RemoteProjects = new List<RemoteProject>();
        }
        public RevitUser DalrafenUser { get; set; }
        public IList<RemoteProject> RemoteProjects { get; set; }

        /// <summary>
        /// Builds a new list on every read, one wrapper per project in order, so changes made to
        /// the returned list are not kept; a null RemoteProjects throws.
        /// </summary>
        public IList<RemoteProjectListWrapper> ProjectWrappers
        {
            get
            {
                var list = new List<RemoteProjectListWrapper>();
                foreach (var remoteProject in RemoteProjects)
                {
                    list.Add(new RemoteProjectListWrapper(remoteProject));
                }
                return list;
            }
        }
    }
}
