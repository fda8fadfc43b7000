/*
 * Looks up, adds and removes the row marking one user as read-only on one project. Insert and
 * Delete queue the change and submit it at once through the private Save, logging and swallowing
 * any failure, so the caller cannot tell whether the row was written. Get returns null for no
 * match, for duplicate matches and for a failed query.
 */
using System;
using System.Linq;
using System.Data.Linq;
using System.Reflection;

using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public class ReadOnlyUserDataRepository : IReadOnlyUserDataRepository
    {
        #region Variables & Constructor
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        /// <summary>
        /// Creates a context owned by this instance alone.
        /// </summary>
        public ReadOnlyUserDataRepository(string connectionString)
        {
            this._dbContext = new RevitDataContext(connectionString);
        }
        public ReadOnlyUserDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }
        #endregion

        public ReadOnlyUser Get(int projectId, int userId)
        {
            try
            {
                // SingleOrDefault expects at most one row per project and user pair; a second one
                // throws into the catch.
                return _dbContext.ReadOnlyUsers.SingleOrDefault(rou => rou.ProjectId == projectId && rou.RevitUserId == userId);
            }
            catch (Exception e)
            {
                _Log.Error("Get(" + projectId.ToString() + ", " + userId.ToString() + "): Error retrieving read only permission", e);
                return null;
            }
        }

        public void Insert(ReadOnlyUser readOnlyUser)
        {
            try
            {
                _dbContext.ReadOnlyUsers.InsertOnSubmit(readOnlyUser);
                // The change is written right away; changes are not batched across calls.
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): Error removing read only permission", ex);
            }
        }

        public void Delete(ReadOnlyUser readOnlyUser)
        {
            try
            {
                _dbContext.ReadOnlyUsers.DeleteOnSubmit(readOnlyUser);
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): Error removing read only permission", ex);
            }
        }

        private void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
