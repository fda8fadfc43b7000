/*
 * Declares resolving a LocalServer by machine name, inserting ServerHealthPackage records, and
 * listing those for a local server id with an optional take count.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IServerHealthDataAccess
    {
        IList<ServerHealthPackage> GetAllByLocalServerId(int localServerId, int? take = null);
        LocalServer GetLocalServer(string machineName);
        void Insert(ServerHealthPackage healthPackage);
    }
}
