/*
 * Stores and removes SAML authentication records, looked up by request id, through one data
 * context that lives as long as the repository. Get, Insert, Delete and Clean catch and log their
 * own exceptions and return null or do nothing, so callers see failures only as missing results.
 * Each of them submits through Save, which is the one member that lets submit errors reach its
 * caller. Because all calls share the context, changes left pending by one call are sent with the
 * next Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AdministratorConsole.Core.DataAccess
{
    public class SAMLAuthenticatedDataRepository : ISAMLAuthenticatedDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        /// <summary>
        /// Set only by the string constructor; it stays null when a context is injected.
        /// </summary>
        private string _databaseConnectionString;
        
        public SAMLAuthenticatedDataRepository(string _databaseConnectionString)
        {
            this._dbContext = new RevitDataContext(_databaseConnectionString);
            this._databaseConnectionString = _databaseConnectionString;
        }

        /// <summary>
        /// Lets the caller supply the context, for example a test double.
        /// </summary>
        public SAMLAuthenticatedDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }

        public SAMLAuthenticated Get(string requestId)
        {
            SAMLAuthenticated _SAMLAuthenticated;
            try
            {
                // SingleOrDefault throws when two rows share the RequestId. The catch turns that
                // into null, so a duplicate looks the same as a missing record.
                _SAMLAuthenticated = this._dbContext.SAMLAuthenticateds.SingleOrDefault(saml => saml.RequestId == requestId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({requestId}): Error retrieving SAML Authenticated", ex);
                return null;
            }
            return _SAMLAuthenticated;
        }

        /// <summary>
        /// Returns the same instance on success and null on failure, so callers check for null to
        /// detect a failed insert.
        /// </summary>
        public SAMLAuthenticated Insert(SAMLAuthenticated samlAuthenticated)
        {
            try
            {
                this._dbContext.SAMLAuthenticateds.InsertOnSubmit(samlAuthenticated);
                Save();
                return samlAuthenticated;
            }
            catch (Exception ex)
            {
                _Log.Error($"Insert(): An error occured attempting to Insert", ex);
                return null;
            }
        }

        public void Delete(string requestId)
        {
            // Starts as null so that a failed lookup falls through to the null check and no delete
            // is queued. An unknown requestId is a silent no-op.
            SAMLAuthenticated _SAMLAuthenticated = null;
            try
            {
                _SAMLAuthenticated = this._dbContext.SAMLAuthenticateds.SingleOrDefault(saml => saml.RequestId == requestId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Delete({requestId}): Error retrieving SAML Authenticated", ex);
            }

            if (_SAMLAuthenticated != null)
            {
                try
                {
                    this._dbContext.SAMLAuthenticateds.DeleteOnSubmit(_SAMLAuthenticated);
                    Save();
                }
                catch (Exception ex)
                {
                    _Log.Error($"Delete({requestId}): Error deleting SAML Authenticated", ex);
                }
            }
        }

        /// <summary>
        /// Deletes every record whose Created is more than 15 minutes older than DateTime.UtcNow.
        /// For example, at 12:00 UTC, rows created before 11:45 are removed. If the query fails,
        /// the list stays empty, but Save still runs and submits any other changes pending on the
        /// shared context.
        /// </summary>
        public void Clean()
        {
            List<SAMLAuthenticated> _SAMLAuthenticateds = new List<SAMLAuthenticated>();
            try
            {
                _SAMLAuthenticateds = this._dbContext.SAMLAuthenticateds
                    .Where(saml => saml.Created < DateTime.UtcNow.AddMinutes(-15)).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"Clean(): Error retrieving SAML Authenticated", ex);
            }
    
            foreach (SAMLAuthenticated sa in _SAMLAuthenticateds)
            {
                this._dbContext.SAMLAuthenticateds.DeleteOnSubmit(sa);
            }
            
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error($"Clean(): Error deleting SAML Authenticated", ex);
            }
        }

        /// <summary>
        /// Has no catch, so submit exceptions reach the caller. The other members here wrap their
        /// calls to it.
        /// </summary>
        public void Save()
        {
            this._dbContext.SubmitChanges();
        }
    }
}
