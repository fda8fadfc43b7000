using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Data access component for retrieving and saving ServerHealthPackages
    /// </summary>
    public class ServerHealthDataAccess : IServerHealthDataAccess
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IRevitDataContext _dbContext;

        /// <summary>
        /// Instantiates a data context using the specified database connection string.
        /// </summary>
        /// <param name="connectionString">The database connection string.</param>
        public ServerHealthDataAccess(string connectionString)
        {
            this._dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Instantiates a data context using the specified database connection string.
        /// </summary>
        /// <param name="context">The database context to use.</param>
        public ServerHealthDataAccess(IRevitDataContext context)
        {
            this._dbContext = context;
        }

        /// <summary>
        /// Retrieves a list of ServerHealthPackages by the specified localServerId.  You may optionall specify a Take value to retrieve only a certain amount of records. if you do, only the most recent results are returned.
        /// </summary>
        /// <param name="localServerId">The LocalServer Id to retreieve the ServerHealthPackages for.</param>
        /// <param name="take">Number of records to retrieve</param>
        /// <returns>A list of ServerHealthPackages or an empty list if there is an error or no matching results</returns>
        public IList<ServerHealthPackage> GetAllByLocalServerId(int localServerId, int? take = null)
        {
            // Any failure is logged and an empty list returned, so callers cannot tell an error
            // from a server with no packages.
            try
            {
                // With take, rows come newest first by DateCreated; without it, no order is
                // applied. For example take = 5 returns at most the five most recent packages.
                if (take.HasValue)
                    return this._dbContext.ServerHealthPackages.Where(sh => sh.LocalServerId == localServerId).OrderByDescending(sh => sh.DateCreated).Take(take.Value).ToList();

                return this._dbContext.ServerHealthPackages.Where(sh => sh.LocalServerId == localServerId).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllByLocalServerId(" + localServerId.ToString() + "): An exception occured retrieving the ServerHealthPackages.", e);
                return new List<ServerHealthPackage>();
            }
        }

        /// <summary>
        /// Gets the local server by the specified machine name, if an exception occurs null is returned.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <returns>A LocalServer or Null if there is an error</returns>
        public LocalServer GetLocalServer(string machineName)
        {
            try
            {
                // Both the stored name and the argument are trimmed and lowercased before
                // comparison. Several matches throw, which is logged and returns null.
                return this._dbContext.LocalServers.SingleOrDefault(ls => ls.Name.Trim().ToLower() == machineName.Trim().ToLower());
            }
            catch (Exception e)
            {
                _Log.Error("GetLocalServer(" + machineName + "): An exception occured retrieving the local server.", e);
                return null;
            }
        }

        /// <summary>
        /// Inserts the specified healthPackage. If the submit fails, the package is removed from the
        /// pending changes of this context and the error is rethrown.
        /// </summary>
        /// <param name="healthPackage">The health package.</param>
        public void Insert(ServerHealthPackage healthPackage)
        {
            this._dbContext.ServerHealthPackages.InsertOnSubmit(healthPackage);
            try
            {
                this.Save();
            }
            catch (Exception e)
            {
                this._dbContext.ServerHealthPackages.DeleteOnSubmit(healthPackage);
                _Log.Error("Insert(): An exception occured inserting ServerHealthPackage.", e);
                throw;
            }
        }

        /// <summary>
        /// Applies changes to the Database. A failure is logged and rethrown.
        /// </summary>
        public void Save()
        {
            try
            {
                this._dbContext.SubmitChanges();
            }
            catch (Exception e)
            {
                _Log.Error("Save(): An exception occured updating the database.", e);
                throw;
            }
        }
    }
}
