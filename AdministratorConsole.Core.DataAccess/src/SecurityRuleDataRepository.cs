using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// The ISecurityRuleDataRepository interface implemented to provide data access services for the SecurityRule class
    /// </summary>
    public class SecurityRuleDataRepository : ISecurityRuleDataRepository
    {
        /// <summary>
        /// One context serves every call on this instance until a submit fails. Update and Delete change
        /// the entities it tracks, and Save submits them.
        /// </summary>
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private String _databaseConnectionString;

        /// <summary>
        /// The constructor for the security rule data repository. Creates a new DataBaseContext object using the supplied connection string
        /// </summary>
        /// <param name="databaseConnectionString">The connection string for a Sql Server Database</param>
        public SecurityRuleDataRepository(String databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public SecurityRuleDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Gets the list of security rule from the database
        /// </summary>
        public IList<SecurityRule> GetAll()
        {
            try
            {
                return _dbContext.SecurityRules.ToList();
            }
            catch (Exception ex)
            {
                // A failed read is logged and returns an empty list, so callers cannot tell it
                // apart from an empty table.
                _Log.Error(@"GetAll(): An exception occured retrieving SecurityRules", ex);
                return new List<SecurityRule>();
            }
        }

        /// <summary>
        /// Inserts a security rule into the database
        /// </summary>
        /// <param name="securityRule"></param>
        /// <returns>The inserted security rule</returns>
        public SecurityRule Insert(SecurityRule securityRule)
        {
            // There is no try block here, so a submit failure from Save is thrown to the caller.
            _dbContext.SecurityRules.InsertOnSubmit(securityRule);
            Save();
            return securityRule;
        }

        /// <summary>
        /// Update an existing security rule
        /// </summary>
        /// <param name="securityRule"></param>
        /// <returns>The updated security rule</returns>
        public SecurityRule Update(SecurityRule securityRule)
        {
            // This lookup is outside the try block, so a query failure is thrown to the caller
            // rather than returning null.
            var storedSecurityRule = _dbContext.SecurityRules.FirstOrDefault(r => r.Id == securityRule.Id);
            if (storedSecurityRule != null)
            {
                try
                {
                    storedSecurityRule.Name = securityRule.Name;
                    storedSecurityRule.Priority = securityRule.Priority;
                    storedSecurityRule.RequiresTrustedPaths = securityRule.RequiresTrustedPaths;
                    storedSecurityRule.RequiresSecurityContext = securityRule.RequiresSecurityContext;
                    // Username is always overwritten, even with null or empty.
                    storedSecurityRule.Username = securityRule.Username;

                    // A null or empty password keeps the stored one, so an edit form can leave the
                    // field blank without clearing the password.
                    if(!String.IsNullOrEmpty(securityRule.Password))
                    {
                        storedSecurityRule.Password = securityRule.Password;
                    }

                    Save();
                    return storedSecurityRule;
                }
                catch (Exception ex)
                {
                    _Log.Error(@"Update(" + securityRule.Id.ToString() + @"): An exception occured updating SecurityRule", ex);
                    return null;
                }
            }
            else
            {
                // A missing id returns null, the same result as a failed update.
                _Log.Error(@"Update(" + securityRule.Id.ToString() + @"): An exception occured finding SecurityRule");
                return null;
            }
        }

        /// <summary>
        /// Delete an existing security rule
        /// </summary>
        /// <param name="id"></param>
        /// <returns>true if the SecurityRule was deleted, false otherwise</returns>
        public Boolean Delete(int id)
        {
            // There is no try block here, so a query failure is thrown to the caller.
            var storedSecurityRule = _dbContext.SecurityRules.FirstOrDefault(r => r.Id == id);
            if (storedSecurityRule != null)
            {
                _dbContext.SecurityRules.DeleteOnSubmit(storedSecurityRule);
                // Save throws on a submit failure, so true means the row was deleted.
                Save();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves changes to the security rules collection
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
                // Exceptions are logged and thrown to the caller. A context built here is replaced
                // so the failed pending changes are not submitted again.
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
