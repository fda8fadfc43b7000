using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// The ISecurityRuleTrustedPathDataRepository interface implemented to provide data access services for the SecurityRuleTrustedPath class
    /// </summary>
    public class SecurityRuleTrustedPathDataRepository : ISecurityRuleTrustedPathDataRepository
    {
        /// <summary>
        /// One context serves every call on this instance until a submit fails. Update and Delete
        /// change the entities it tracks, and Save submits them.
        /// </summary>
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private String _databaseConnectionString;

        /// <summary>
        /// The constructor for the security rule trusted path data repository. Creates a new DataBaseContext object using the supplied connection string.
        /// </summary>
        /// <param name="connectionString">The connection string for a Sql Server Database</param>
        public SecurityRuleTrustedPathDataRepository(String connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
            _databaseConnectionString = connectionString;
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public SecurityRuleTrustedPathDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Gets the list of security rule trusted paths from the database based on the security rule id's
        /// </summary>
        public IList<SecurityRuleTrustedPath> GetAllBySecurityRuleId(IList<int> securityRuleIds)
        {
            try
            {
                // Contains becomes a SQL IN list and Distinct runs in the query. An empty id list
                // returns no rows. A null list throws, and the catch turns that into an empty
                // list.
                return _dbContext.SecurityRuleTrustedPaths.Where(srtp => securityRuleIds.ToList().Contains(srtp.SecurityRuleId)).Distinct().ToList();
            }
            catch (Exception ex)
            {
                // A failed read returns an empty list, the same result as rule ids with no trusted
                // paths.
                _Log.Error(@"GetAllBySecurityRuleId(): An exception occured retrieving SecurityRuleTrustedPaths", ex);
                return new List<SecurityRuleTrustedPath>();
            }
        }

        /// <summary>
        /// Inserts a security rule trusted path into the database
        /// </summary>
        /// <param name="trustedPath"></param>
        /// <returns>The inserted security rule trusted path</returns>
        public SecurityRuleTrustedPath Insert(SecurityRuleTrustedPath trustedPath)
        {
            try
            {
                _dbContext.SecurityRuleTrustedPaths.InsertOnSubmit(trustedPath);
                // Save logs and rethrows its exceptions, so a failed write reaches this catch and
                // null is returned.
                Save();
                return trustedPath;
            }
            catch (Exception ex)
            {
                _Log.Error(@"Insert(" + trustedPath.Id.ToString() + @"): An exception occured inserting SecurityRuleTrustedPath", ex);
                return null;
            }
        }

        /// <summary>
        /// Update an existing security rule trusted path
        /// </summary>
        /// <param name="trustedPath"></param>
        /// <returns>The updated security rule trusted path</returns>
        public SecurityRuleTrustedPath Update(SecurityRuleTrustedPath trustedPath)
        {
            // This lookup is outside the try block, so a query failure is thrown to the caller
            // rather than returning null.
            var storedSecurityRuleTrustedPath = _dbContext.SecurityRuleTrustedPaths.FirstOrDefault(r => r.Id == trustedPath.Id);
            if (storedSecurityRuleTrustedPath != null)
            {
                try
                {
                    storedSecurityRuleTrustedPath.Path = trustedPath.Path;
                    // Changing SecurityRuleId moves the path to another rule, and only Path and
                    // SecurityRuleId are copied.
                    storedSecurityRuleTrustedPath.SecurityRuleId = trustedPath.SecurityRuleId;

                    Save();
                    return storedSecurityRuleTrustedPath;
                }
                catch (Exception ex)
                {
                    _Log.Error(@"Update(" + trustedPath.Id.ToString() + @"): An exception occured updating SecurityRuleTrustedPath", ex);
                    return null;
                }
            }
            else
            {
                // A missing id returns null, the same result as a failed update.
                _Log.Error(@"Update(" + trustedPath.Id.ToString() + @"): An exception occured finding SecurityRuleTrustedPath");
                return null;
            }
        }

        /// <summary>
        /// Delete an existing security rule trusted path
        /// </summary>
        /// <param name="id"></param>
        /// <returns>true if the SecurityRuleTrustedPath was deleted, false otherwise</returns>
        public Boolean Delete(int id)
        {
            try
            {
                // The lookup sits inside the try block, so a query failure here returns false.
                var storedSecurityRuleTrustedPath = _dbContext.SecurityRuleTrustedPaths.FirstOrDefault(r => r.Id == id);
                if (storedSecurityRuleTrustedPath != null)
                {
                    _dbContext.SecurityRuleTrustedPaths.DeleteOnSubmit(storedSecurityRuleTrustedPath);
                    // Save rethrows submit errors, so a failed delete returns false.
                    Save();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _Log.Error(@"Delete(" + id.ToString() + @"): An exception occured deleting SecurityRuleTrustedPath: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves changes to the SecurityRuleTrustedPath collection
        /// </summary>
        public void Save()
        {
            try
            {
                // submit changes
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and rethrown, so callers see a failed submit. A context
                // built here is replaced so the failed pending changes are not submitted again.
                _Log.Error(@"Save(): An exception occured updating the database", ex);
                if (_databaseConnectionString != null)
                {
                    _dbContext.Dispose();
                    _dbContext = new RevitDataContext(_databaseConnectionString);
                }
                throw;
            }
        }

        /// <summary>
        /// Disposes the current database context
        /// </summary>
        public void Dispose()
        {
            _dbContext.Dispose();
        }
    }
}
