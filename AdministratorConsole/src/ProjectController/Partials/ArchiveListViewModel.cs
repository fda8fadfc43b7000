/*
 * Holds a project and its server processes for an archive list partial view, and wraps each
 * process on request.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class ArchiveListViewModel
    {
        public Project Project { get; set; }
        public IList<ServerProcess> ServerProcesses { get; set; }

        /// <summary>
        /// Builds a fresh list on each call, one wrapper per process in the same order; a null
        /// ServerProcesses makes the loop throw.
        /// </summary>
        public IList<ServerProcessWrapper> GetServerProcesses() {
            List<ServerProcessWrapper> serverProcesses = new List<ServerProcessWrapper>();
            foreach (var process in ServerProcesses) {
                serverProcesses.Add(new ServerProcessWrapper(process));
            }
            return serverProcesses;
        }
    }
}
