/*
 * Reads server diagnostic rows, either filtered by health package or reduced to their distinct
 * metric names. Both queries log any exception and return an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq.SqlClient;
using log4net;
using System.Reflection;
using System.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public class ServerDiagnosticsDataAccess : IServerDiagnosticsDataAccess
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public ServerDiagnosticsDataAccess(string connectionString)
        {
            this._dbContext = new RevitDataContext(connectionString);
        }

        public ServerDiagnosticsDataAccess(IRevitDataContext context)
        {
            this._dbContext = context;
        }

        /// <summary>
        /// The id list is translated into an SQL IN filter on ServerHealthPackageId. An empty list
        /// yields no rows.
        /// </summary>
        public IList<ServerDiagnostic> GetAllByServerDiagnostics(List<int> serverHealthPackageIds)
        {
            try
            {
                return _dbContext.ServerDiagnostics.Where(sd => serverHealthPackageIds.Contains(sd.ServerHealthPackageId)).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllByLocalServerId(): An exception occured retrieving the metrics.", ex);
                return new List<ServerDiagnostic>();
            }
        }

        public IList<string> GetAllMetrics()
        {
            try
            {
                // Returns each metric name once. No ordering is applied, so callers must not rely
                // on the order.
                return this._dbContext.ServerDiagnostics.Select(sd => sd.Name).Distinct().ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllMetric(): An exception occured retrieving the metrics.", ex);
                return new List<string>();
            }
        }
    }
}
