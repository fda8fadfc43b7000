using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;


namespace AdministratorConsole.Core.DataAccess
{
    public class LocalServerDataRepository : ILocalServerDataRepository
    {
        private readonly string _databaseConnectionString;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public LocalServerDataRepository(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        /// <summary>
        /// _databaseConnectionString stays null with this constructor, and Delete passes that value
        /// to DatabaseHelper.
        /// </summary>
        public LocalServerDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public LocalServer GetLocalServer(int serverId)
        {
            try
            {
            	return
					_dbContext.LocalServers.SingleOrDefault(ls => ls.Id == serverId);
            }
            catch (Exception e)
            {
                _Log.Error("GetLocalServer(" + serverId + "): An exception occured retrieving a Dalrafen Company.", e);
                return null;
            }
        }

        public LocalServer GetLocalServer(string machineName)
        {
            try
            {
                // Matches Name exactly; the settings repository trims and lowercases names, but
                // this lookup does not. More than one server with the same name makes this throw,
                // and the method then returns null.
                return
                    _dbContext.LocalServers.SingleOrDefault(ls => ls.Name == machineName);
            }
            catch (Exception e)
            {
                _Log.Error("GetLocalServer(" + machineName + ")", e);
                return null;
            }
        }

        public List<LocalServer> GetAllLocalServers()
        {
            try
            {
                // Servers are returned with the most recent LastConnection first. On error this
                // returns null, not an empty list, so callers must check for null.
                return (_dbContext.LocalServers.OrderByDescending(local => local.LastConnection)).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllLocalServers(): An exception occured retrieving Local Servers.", e);

                return null;
            }
        }
        public List<DiagnosticChart> GetAllCharts()
        {
            return _dbContext.DiagnosticCharts.ToList();
        }

        /// <summary>
        /// Inserts the given local server.
        /// </summary>
        /// <param name="localServer">The local server to insert.</param>
        public void Insert(LocalServer localServer)
        {
            _dbContext.LocalServers.InsertOnSubmit(localServer);
            Save();
        }

        /// <summary>
        /// Removes the server's files and its health packages and diagnostics, then the server row
        /// itself. Child rows are deleted first so the server row is no longer referenced when it
        /// is deleted.
        /// </summary>
        public void Delete(int serverId)
        {
            // The three raw statements run and commit on their own connection before the server
            // row is looked up. If the lookup or the final save fails, the files, packages and
            // diagnostics are already gone while the server row remains.
            DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString, "DELETE FROM LocalServerFile WHERE ServerId = @ServerId", new Dictionary<string, object> { { "@ServerId", serverId } }, false);
            // Health diagnostics are removed through their ServerHealthPackage rows, so this
            // statement has to run before those packages are deleted on the next line; once the
            // packages are gone, nothing links these diagnostics to the server.
            DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString, "DELETE FROM ServerDiagnostic WHERE ServerHealthPackageId IN (SELECT Id FROM ServerHealthPackage WHERE LocalServerId = @LocalServerId)", new Dictionary<string, object> { { "@LocalServerId", serverId } }, false);
            DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString, "DELETE FROM ServerHealthPackage WHERE LocalServerId = @LocalServerId", new Dictionary<string, object> { { "@LocalServerId", serverId } }, false);
            LocalServer localServer;

            try
            {
                // SingleOrDefault throws if more than one server has this id. In that case the
                // method returns here, after the raw deletes above have already run.
                localServer = _dbContext.LocalServers.SingleOrDefault(ls => ls.Id == serverId);
            }
            catch (Exception e)
            {
            	_Log.Error("Delete(" + serverId + "): An exception occured retieving the local server.", e);
                return;
            }

            try
            {
                _dbContext.LocalServers.DeleteOnSubmit(localServer);
            }
            catch (Exception e)
            {
                _Log.Error("Delete(" + serverId + "): An exception occured deleting the local server.", e);
            }

            // Save logs any submit error and rethrows it, so a failed delete of the server row
            // reaches the caller.
            Save();
		}

		/// <summary>
		/// Submit errors are logged and rethrown. Insert and Delete therefore throw when nothing
		/// was written.
		/// </summary>
		public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception e)
            {
                _Log.Error("Save(): An exception occured updating the database", e);
                throw;
            }
        }
    }
}
