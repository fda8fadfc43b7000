/*
 * Maintains which Revit users belong to which user groups through the UserGroupRevitUsers link
 * rows. Reads look up links by group and user external ids or by the user's internal id. They also
 * list a group's members and search for users not yet in a group by name or email. Each read logs
 * and falls back to an empty list or array on error. Insert and Delete stage a link and call Save,
 * which rethrows so they can return null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using System.Data;

namespace AdministratorConsole.Core.DataAccess
{
    public class UserGroupRevitUserDataRepository : IUserGroupRevitUserDataRepository
    {

        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;

        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UserGroupRevitUserDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        public UserGroupRevitUserDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }


        /// <summary>
        /// Every call is logged at Info before querying. A query error leaves the list empty, so an
        /// empty result may mean either no link or a failure.
        /// </summary>
        public IEnumerable<UserGroupRevitUser> Get(string userGroupExternalId, string revitUserExternalId)
        {
            _Log.Info("UserGroupRevitUserDataRepository - Get(" + userGroupExternalId + ", " + revitUserExternalId + ")");

            List<UserGroupRevitUser> list = new List<UserGroupRevitUser>();

            try
            {
                list = _dbContext.UserGroupRevitUsers.Where(ugru => ugru.UserGroup.ExternalId == userGroupExternalId
                                                            && ugru.RevitUser.ExternalId == revitUserExternalId)
                                                            .ToList();

            }
            catch (Exception ex)
            {
                _Log.Error("UserGroupRevitUserDataRepository - Get(" + userGroupExternalId + ", " + revitUserExternalId + "): Error retrieving user group users", ex);
            }

            return list;
        }


        public RevitUser[] GetAssigned(string groupId)
        {

            UserGroup userGroup = null;

            try
            {
                // FirstOrDefault is used, so duplicate ExternalIds do not throw here; the first
                // group found is used.
                userGroup = _dbContext.UserGroups.FirstOrDefault(ug => ug.ExternalId == groupId);
            }
            catch (Exception ex)
            {
                _Log.Error("GetAssigned(" + groupId + "): Error retrieving user group", ex);
                return new RevitUser[0];
            }


            // Three outcomes return an empty array: a failed group lookup, an unknown groupId
            // (Info log) and a failed member query.
            if (userGroup != null)
            {
                try
                {

                    // Distinct collapses duplicate links, so a user linked twice to the group is
                    // returned once.
                    List<int> userIds = _dbContext.UserGroupRevitUsers.Where(ugru => ugru.UserGroupId == userGroup.Id).Select(ugru => ugru.RevitUserId).Distinct().ToList();

                    // ToList loads every RevitUser first, so the Contains filter against the id
                    // list runs in memory.
                    return _dbContext.RevitUsers.ToList().Where(ru => userIds.Contains(ru.Id)).ToArray();

                }
                catch (Exception ex)
                {
                    _Log.Error("GetAssigned(" + groupId + "): Error retrieving user group users", ex);
                    return new RevitUser[0];
                }
            }
            else
            {
                _Log.Info("GetAssigned(" + groupId + "): User group not found");
                return new RevitUser[0];
            }
        }


        public RevitUser[] GetUnassigned(string groupId, string searchTerm)
        {

            try
            {
                int[] assignedRevitUserIds = _dbContext.UserGroupRevitUsers.Where(ugru => ugru.UserGroup.ExternalId == groupId)
                    .Select(ugru => ugru.RevitUserId).ToArray();

                // Users already linked to the group are left out. The rest are kept when their
                // first name, last name or email contains the term, ignoring case but without
                // trimming. For example, "smi" matches Lastname "Smith", and an empty term matches
                // every unassigned user.
                return _dbContext.RevitUsers.Where(ru => !assignedRevitUserIds.Contains(ru.Id) && 
                    (ru.Firstname.ToLower().Contains(searchTerm.ToLower()) 
                    || ru.Lastname.ToLower().Contains(searchTerm.ToLower()) 
                    || ru.Email.ToLower().Contains(searchTerm.ToLower()))).ToArray();

            }
            catch (Exception ex)
            {
                _Log.Error("GetUnassigned(" + groupId + ", " + searchTerm + "): Error retrieving unassigned user group users", ex);
                return new RevitUser[0];
            }
        }


        /// <summary>
        /// Returns the same instance on success and null on failure.
        /// </summary>
        public UserGroupRevitUser Insert(UserGroupRevitUser userGroupRevitUser)
        {
            try
            {
                _dbContext.UserGroupRevitUsers.InsertOnSubmit(userGroupRevitUser);
                Save();
                return userGroupRevitUser;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): Error inserting user group revit user", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns false when staging or submitting the deletion throws.
        /// </summary>
        public bool Delete(UserGroupRevitUser userGroupRevitUser)
        {
            try
            {
                _dbContext.UserGroupRevitUsers.DeleteOnSubmit(userGroupRevitUser);
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): Error deleting user group revit user", ex);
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
                // Rethrows so Insert and Delete can log the error and report null or false.
                throw ex;
            }
        }

        /// <summary>
        /// Matches through the RevitUser navigation property on its ExternalId and returns every
        /// group link of that user; the result is empty on error.
        /// </summary>
        public IEnumerable<UserGroupRevitUser> GetByRevitUserExternaId(string externalId)
        {
            var message = "UserGroupRevitUserDataRepository - GetByRevitUserExternaId(" + externalId + ")";
            
            _Log.Info(message);

            List<UserGroupRevitUser> ret = new List<UserGroupRevitUser>();

            try
            {
                ret = _dbContext.UserGroupRevitUsers.Where(ugru => ugru.RevitUser.ExternalId == externalId).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error(message + ". Error retrieving user group users", ex);
            }

            return ret;
        }

        /// <summary>
        /// Same as GetByRevitUserExternaId but keyed by the user's internal Id.
        /// </summary>
        public IEnumerable<UserGroupRevitUser> GetByRevitUserId(int id)
        {
            var message = $"UserGroupRevitUserDataRepository - GetByRevitUserId({id})";

            _Log.Info(message);

            List<UserGroupRevitUser> ret = new List<UserGroupRevitUser>();

            try
            {
                ret = _dbContext.UserGroupRevitUsers.Where(ugru => ugru.RevitUser.Id == id).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error(message + ". Error retrieving user group users", ex);
            }

            return ret;
        }


    }
}
