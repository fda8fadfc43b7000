/*
 * Reads, adds and removes the rows granting a user group read-only access to a project, by numeric
 * keys or by the ExternalId strings of the linked Project and UserGroup. Insert and Delete submit
 * at once and report failure as null or false after logging it, never as an exception. Save is
 * public and rethrows submit errors, so a caller that submits its own batched changes must handle
 * them.
 */
using System;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public class ReadOnlyUserGroupDataRepository : IReadOnlyUserGroupDataRepository
    {

        #region Variables & Constructor
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        /// <summary>
        /// Set only by the string constructor; it stays empty when a context is supplied.
        /// </summary>
        private string _databaseConnectionString = "";

        public ReadOnlyUserGroupDataRepository(string _databaseConnectionString)
        {
            this._dbContext = new RevitDataContext(_databaseConnectionString);
            this._databaseConnectionString = _databaseConnectionString;
        }
        public ReadOnlyUserGroupDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }
        #endregion

        public ReadOnlyUserGroup Get(int projectId, int groupId)
        {
            try
            {
                // Two rows with the same project and group make SingleOrDefault throw, and the
                // catch then returns null as if none existed.
                return (_dbContext.ReadOnlyUserGroups.SingleOrDefault(roug => roug.ProjectId == projectId && roug.UserGroupId == groupId));
            }
            catch (Exception e)
            {
                _Log.Error("Get(" + projectId.ToString() + ", " + groupId.ToString() + "): An error occured attempting to get readonly user group", e);
                return null;
            }
        }

        public ReadOnlyUserGroup Get(string projectId, string groupId)
        {
            try
            {
                // Example: projectId "P1" and groupId "G7" match only a row whose
                // Project.ExternalId is "P1" and whose UserGroup.ExternalId is "G7".
                return (_dbContext.ReadOnlyUserGroups.SingleOrDefault(roug => roug.Project.ExternalId == projectId && roug.UserGroup.ExternalId == groupId));
            }
            catch (Exception e)
            {
                _Log.Error("Get(" + projectId + ", " + groupId + "): An error occured attempting to get readonly user group", e);
                return null;
            }
        }

        public ReadOnlyUserGroup Insert(ReadOnlyUserGroup readOnlyUserGroup)
        {
            try
            {
                _dbContext.ReadOnlyUserGroups.InsertOnSubmit(readOnlyUserGroup);
                Save();
                return readOnlyUserGroup;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An error occured attempting to insert readonly user group", ex);
                return null;
            }
        }
        public bool Delete(ReadOnlyUserGroup readOnlyUserGroup)
        {
            try
            {
                _dbContext.ReadOnlyUserGroups.DeleteOnSubmit(readOnlyUserGroup);
                Save();
                // True means the delete was submitted; any failure in queuing or in Save gives
                // false.
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): An error occured attempting to delete readonly user group", ex);
                return false;
            }
        }

        public void Save()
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
