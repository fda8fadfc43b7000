/*
 * Declares storage of RemoteProject records looked up and deleted by string id, and listed either
 * in full or only for one central server name.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IRemoteProjectDataRepository
    {
        List<RemoteProject> GetAllRemoteProjects(string centralServerName);

        List<RemoteProject> GetAllRemoteProjects();

        RemoteProject GetRemoteProject(string id);

        void Insert(RemoteProject remoteProject);

        void Delete(string id);
    }
}
