using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for registered OAuth sign-in providers; failures are logged and turned into null
    /// or an empty list.
    /// </summary>
    public class OauthIdentifierDataRepository : IOauthIdentifierDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public OauthIdentifierDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public OauthIdentifierDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<OauthIdentifier> GetOauthIdentifiers()
        {
            try
            {
                return _dbContext.OauthIdentifiers.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetOauthIdentifiers(): Unable to retrieve OauthIdentifiers", ex);
                return new List<OauthIdentifier>();
            }
        }

        /// <summary>
        /// Gets an oauthIdentifier based on the database id.
        /// </summary>
        public OauthIdentifier Get(int oauthIdentifierId)
        {
            try
            {
                // SingleOrDefault throws when two rows share the id; that is caught and reported
                // as null, the same as not found.
                return _dbContext.OauthIdentifiers.SingleOrDefault(oi => oi.Id == oauthIdentifierId);
            }
            catch (Exception ex)
            {
                _Log.Error("Get(" + oauthIdentifierId + "): Error getting OauthIdentifier", ex);
                return null;
            }
        }

        /// <summary>
        /// Gets an oauthIdentifier based on the external id.
        /// </summary>
        public OauthIdentifier Get(string oauthIdentifierId)
        {
            try
            {
                return _dbContext.OauthIdentifiers.SingleOrDefault(oi => oi.ExternalId == oauthIdentifierId);
            }
            catch (Exception ex)
            {
                _Log.Error("Get(" + oauthIdentifierId + "): Error getting OauthIdentifier", ex);
                return null;
            }
        }

        public OauthIdentifier GetByName(string name)
        {
            try
            {
                // Names compare trimmed and case-insensitive, so providers whose names differ only
                // in case or outer spaces make this lookup fail with null.
                return _dbContext.OauthIdentifiers.SingleOrDefault(oi => oi.Name.Trim().ToLower() == name.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error("GetByName(" + name + "): Error getting OauthIdentifier", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the same instance after SubmitChanges, so database-generated values such as Id
        /// are available on it; null means the insert failed.
        /// </summary>
        public OauthIdentifier Insert(OauthIdentifier oauthIdentifier)
        {
            try
            {
                _dbContext.OauthIdentifiers.InsertOnSubmit(oauthIdentifier);
                Save();
                return oauthIdentifier;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert: Error inserting OauthIdentifier", ex);
                return null;
            }
        }

        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
