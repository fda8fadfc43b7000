/*
 * Declares access to LocalServer rows, with lookups by id or machine name, a list, an insert, a
 * delete and Save. It also lists diagnostic charts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ILocalServerDataRepository
    {
        LocalServer GetLocalServer(int serverId);
        /// <summary>
        /// A server can be looked up by its int id or by its machine name string.
        /// </summary>
        LocalServer GetLocalServer(string machineName);
        List<LocalServer> GetAllLocalServers();
        /// <summary>
        /// Returns DiagnosticChart items, not servers.
        /// </summary>
        List<DiagnosticChart> GetAllCharts();
        void Insert(LocalServer localServer);
        void Delete(int serverId);
        void Save();
    }
}
