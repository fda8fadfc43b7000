using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.RemoteProjectController.Partials
{
    /// <summary>
    /// One row of the remote project list.
    /// </summary>
    public class RemoteProjectListWrapper
    {
        public RemoteProjectListWrapper(RemoteProject remoteProject)
        {
            RemoteProject = remoteProject;
        }

        public RemoteProject RemoteProject { get; }
    }
}
