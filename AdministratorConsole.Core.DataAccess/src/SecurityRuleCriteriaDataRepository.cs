using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using System.Transactions;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// The ISecurityRuleCriteriaDataRepository interface implemented to provide data access services for the SecurityRuleCriteria class
    /// </summary>
    public class SecurityRuleCriteriaDataRepository : ISecurityRuleCriteriaDataRepository
    {
        /// <summary>
        /// One context serves every call on this instance. Update and Delete change the entities it
        /// tracks, and Save submits them.
        /// </summary>
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private String _databaseConnectionString;

        /// <summary>
        /// The constructor for the security rule criteria data repository. Creates a new DataBaseContext object using the supplied connection string
        /// </summary>
        /// <param name="databaseConnectionString">The connection string for a Sql Server Database</param>
        public SecurityRuleCriteriaDataRepository(String databaseConnectionString)
        {
            // This repository creates and owns the context, and Dispose releases it.
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public SecurityRuleCriteriaDataRepository(IRevitDataContext context)
        {
            // An injected context is still disposed by Dispose here, so the caller should not use
            // it after disposing this repository.
            _dbContext = context;
        }

        /// <summary>
        /// Gets the list of security rule criterias from the database
        /// </summary>
        public IList<SecurityRuleCriteria> GetAll()
        {
            try
            {
                return _dbContext.SecurityRuleCriterias.ToList();
            }
            catch (Exception ex)
            {
                // A failed read is logged and returns an empty list, so callers cannot tell it
                // apart from an empty table.
                _Log.Error(@"GetAll(): An exception occured retrieving SecurityRuleCriterias", ex);
                return new List<SecurityRuleCriteria>();
            }
        }

        /// <summary>
        /// Inserts a security rule criteria into the database
        /// </summary>
        /// <param name="ruleCriteria"></param>
        /// <returns>The inserted security rule criteria</returns>
        public SecurityRuleCriteria Insert(SecurityRuleCriteria ruleCriteria)
        {
            try
            {
                _dbContext.SecurityRuleCriterias.InsertOnSubmit(ruleCriteria);
                // Save logs and rethrows its exceptions, so a failed write reaches this catch and
                // null is returned.
                Save();
                return ruleCriteria;
            }
            catch (Exception ex)
            {
                _Log.Error(@"Insert(" + ruleCriteria.Id.ToString() + @"): An exception occured inserting SecurityRuleCriteria", ex);
                return null;
            }
        }

        /// <summary>
        /// Update an existing security rule criteria
        /// </summary>
        /// <param name="ruleCriteria"></param>
        /// <returns>The updated security rule criteria</returns>
        public SecurityRuleCriteria Update(SecurityRuleCriteria ruleCriteria)
        {
            // This lookup is outside the try block, so a query failure is thrown to the caller
            // rather than returning null.
            var storedRuleCriteria = _dbContext.SecurityRuleCriterias.FirstOrDefault(r => r.Id == ruleCriteria.Id);
            if (storedRuleCriteria != null)
            {
                try
                {
                    storedRuleCriteria.Name = ruleCriteria.Name;
                    storedRuleCriteria.Value = ruleCriteria.Value;
                    // Only these three columns are copied from the argument, and any other values
                    // on it are ignored.
                    storedRuleCriteria.SecurityRuleId = ruleCriteria.SecurityRuleId;

                    Save();
                    return storedRuleCriteria;
                }
                catch (Exception ex)
                {
                    _Log.Error(@"Update(" + ruleCriteria.Id.ToString() + @"): An exception occured updating SecurityRuleCriteria", ex);
                    return null;
                }
            }
            else
            {
                // A missing id returns null, the same result as a failed update, so the log entry
                // is what tells the two apart.
                _Log.Error(@"Update(" + ruleCriteria.Id.ToString() + @"): An exception occured finding SecurityRuleCriteria");
                return null;
            }
        }

        /// <summary>
        /// Delete an existing security rule criteria
        /// </summary>
        /// <param name="id"></param>
        /// <returns>true if the SecurityRuleCriteria was deleted, false otherwise</returns>
        public Boolean Delete(int id)
        {
            try
            {
                // Unlike Update, the lookup sits inside the try block, so a query failure here
                // returns false.
                var storedRuleCriteria = _dbContext.SecurityRuleCriterias.FirstOrDefault(r => r.Id == id);
                if (storedRuleCriteria != null)
                {
                    _dbContext.SecurityRuleCriterias.DeleteOnSubmit(storedRuleCriteria);
                    // True means the delete was queued and Save succeeded. Save rethrows errors,
                    // so a failed delete returns false.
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
                // Only the exception message is logged here, not the stack trace.
                _Log.Error(@"Delete(" + id.ToString() + @"): An exception occured deleting SecurityRuleCriteria: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves changes to the SecurityRuleCriteria collection
        /// </summary>
        public void Save()
        {
            // Exceptions are logged and rethrown to the caller. On failure an owned context is
            // replaced, so the pending changes do not go out with the next Save.
            try
            {
                // submit changes
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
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
