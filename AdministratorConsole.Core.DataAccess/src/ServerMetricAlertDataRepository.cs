/*
 * Reads, inserts and deletes server metric alert rows through one data context held for the
 * repository's lifetime. Reads return null or an empty list on error. Insert and Delete report
 * failure through a null or false result rather than an exception. Only Save lets submit errors
 * escape.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class ServerMetricAlertDataRepository : IServerMetricAlertDataRepository
    {
        private IRevitDataContext _dbContext;

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ServerMetricAlertDataRepository(string connectionString)
        {
            this._dbContext = new RevitDataContext(connectionString);
        }

        public ServerMetricAlertDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }

        public IList<ServerMetricAlert> GetAll()
        {
            try
            {
                return _dbContext.ServerMetricAlerts.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving ServerMetricAlerts", ex);
                return new List<ServerMetricAlert>();
            }
        }

        /// <summary>
        /// SingleOrDefault throws if two rows share the id. That is caught and returned as null,
        /// the same as not found.
        /// </summary>
        public ServerMetricAlert Get(int serverMetricAlertId)
        {
            try
            {
                return _dbContext.ServerMetricAlerts.SingleOrDefault(sma => sma.Id == serverMetricAlertId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({serverMetricAlertId}): An exception occured retrieving ServerMetricAlert", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the inserted instance on success, with any database-generated values the context
        /// fills in, and null on failure.
        /// </summary>
        public ServerMetricAlert Insert(ServerMetricAlert serverMetricAlert)
        {
            try
            {
                this._dbContext.ServerMetricAlerts.InsertOnSubmit(serverMetricAlert);
                Save();
                return serverMetricAlert;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting ModelMetricAlert", ex);
                try
                {
                    // Withdraw the pending insert so later saves on this context are not affected.
                    this._dbContext.ServerMetricAlerts.DeleteOnSubmit(serverMetricAlert);
                }
                catch (Exception removeEx)
                {
                    _Log.Error("Insert(): An exception occured removing the pending ServerMetricAlert", removeEx);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns true only when the row was found and the submit succeeded. Because Get also
        /// returns null after a lookup error, a database failure during lookup is logged below as
        /// "not found".
        /// </summary>
        public bool Delete(int serverMetricAlertId)
        {
            var message = Get(serverMetricAlertId);
            if (message != null)
            {
                try
                {
                    this._dbContext.ServerMetricAlerts.DeleteOnSubmit(message);
                    Save();
                    return true;
                }
                catch (Exception ex)
                {
                    _Log.Error($"Delete({serverMetricAlertId}): An exception occured deleting ServerMetricAlert", ex);
                    return false;
                }
            }
            else
            {
                _Log.Error($"Delete({serverMetricAlertId}): An exception occured finding ServerMetricAlert");
                return false;
            }
        }

        /// <summary>
        /// Submits every pending change on the shared context and does not catch, so callers handle
        /// the exceptions.
        /// </summary>
        public void Save()
        {
            this._dbContext.SubmitChanges();
        }
    }
}
