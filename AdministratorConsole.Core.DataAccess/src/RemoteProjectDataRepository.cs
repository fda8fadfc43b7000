/*
 * Lists, finds, adds and removes remote project records through a context built from a connection
 * string or handed in. Queries never throw: on failure they log and return an empty list or null,
 * which callers cannot tell apart from no data. Write methods queue changes and finish with Save,
 * which logs and rethrows, so submit failures reach the caller. Delete and DeleteMultiple skip
 * Save when nothing was queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public class RemoteProjectDataRepository : IRemoteProjectDataRepository
    {
        #region Variables & Constructors
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        public RemoteProjectDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public RemoteProjectDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        public List<RemoteProject> GetAllRemoteProjects(string centralServerName)
        {
            try
            {
                // The comparison ignores case and surrounding spaces, so " HQ01 " matches a row
                // stored as "hq01"; results come back in no set order.
                return _dbContext.RemoteProjects.Where(rp => rp.CentralServerName.Trim().ToLower() == centralServerName.Trim().ToLower()).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllRemoteProjects(" + centralServerName + "): An exception occured retrieving Remote Projects.", ex);
                return new List<RemoteProject>();
            }
        }

        public List<RemoteProject> GetAllRemoteProjects(System.Linq.Expressions.Expression<Func<RemoteProject, bool>> ReqFunc)
        {
            try
            {
                // The predicate is an expression that the query provider has to translate; if it
                // cannot, the error is caught and an empty list is returned.
                return _dbContext.RemoteProjects.Where(ReqFunc).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllRemoteProjects/Predicate: an exception occurred", ex);
                return new List<RemoteProject>();
            }
        }

        public List<RemoteProject> GetAllRemoteProjects()
        {
            try
            {
                // Only this overload sorts, by Name.
                return _dbContext.RemoteProjects.OrderBy(rp => rp.Name).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllRemoteProjects(): An exception occured retrieving Remote Projects.", ex);
                return new List<RemoteProject>();
            }
        }

        public RemoteProject GetRemoteProject(string id)
        {
            try
            {
                // ExternalId is expected to be unique; two matches throw, and the catch returns
                // null.
                return _dbContext.RemoteProjects.SingleOrDefault(p => p.ExternalId == id);
            }
            catch (Exception ex)
            {
                _Log.Error("GetProject(" + id + "): An exception occured retrieving a Project.", ex);
                return null;
            }
        }

        /// <summary>
        /// Exceptions from queuing propagate, and a failed submit is logged and rethrown by Save.
        /// </summary>
        public void Insert(RemoteProject remoteProject)
        {
            _dbContext.RemoteProjects.InsertOnSubmit(remoteProject);
            Save();
        }

        public void Delete(string id)
        {
            RemoteProject rp = null;
            try
            {
                rp = _dbContext.RemoteProjects.SingleOrDefault(p => p.ExternalId == id);
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(" + id + "): An exception occured retrieving a Project.", ex);
                return;
            }
            // A failed lookup has already returned, and an id with no row is not an error; in both
            // cases Save is not called.
            if (rp != null)
            {
                _dbContext.RemoteProjects.DeleteOnSubmit(rp);
                Save();
            }
        }

        public void DeleteMultiple(IList<string> ids)
        {
            // Counts queued deletions so Save runs once, and only when at least one row was found.
            Int32 saveCount = 0;
            foreach (string id in ids)
            {
                RemoteProject rp = null;
                try
                {
                    // FirstOrDefault, unlike Delete, tolerates duplicate external ids but removes
                    // only the first match for each id.
                    rp = _dbContext.RemoteProjects.FirstOrDefault(p => p.ExternalId == id);
                    if (rp != null)
                    {
                        _dbContext.RemoteProjects.DeleteOnSubmit(rp);
                        saveCount++;
                    }

                }
                catch (Exception ex)
                {
                    _Log.Error("Delete(" + id + "): An exception occured retrieving a Project.", ex);
                    // Returning here skips the final Save, so deletions already queued in this
                    // loop are not submitted by this call.
                    return;
                }
            }
            // Example: ids a, b and c with no row for b queue two deletes, saveCount reaches 2,
            // and one Save writes both; an empty list writes nothing.
            if (saveCount > 0)
                Save();
        }

        /// <summary>
        /// Failures are logged and rethrown, so Insert, Delete and DeleteMultiple report a
        /// failed submit.
        /// </summary>
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _Log.Error("Save(): An exception occured updating the database", ex);
                throw;
            }
        }
    }
}
