/*
 * Holds a project and its server processes for a restore list.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class RestoreListViewModel
    {
        #region Public Properties

        public Project Project { get; set; }
        public IList<ServerProcess> ServerProcesses { get; set; }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Wraps each server process in a ServerProcessWrapper, keeping the input order. An empty
        /// list gives an empty result, while a null ServerProcesses throws.
        /// </summary>
        public IList<ServerProcessWrapper> GetServerProcesses()
        {
            var rval = new List<ServerProcessWrapper>();
            foreach (var process in ServerProcesses)
            {
                rval.Add(new ServerProcessWrapper(process));
            }

            return rval;
        }
        #endregion Public Methods
    }
}
