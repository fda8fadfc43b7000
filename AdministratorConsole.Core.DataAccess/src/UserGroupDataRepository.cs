/*
 * Reads and writes user groups through a Revit data context held for the repository's lifetime.
 * Lookups match on ExternalId or on a trimmed, case-insensitive name. The search leaves out groups
 * already linked to the project through UserGroupProjects. Query methods log failures and return
 * null or an empty collection. Insert, Update and Delete stage a change and call Save, which
 * submits it and rethrows so those callers can log the failure.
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
    public class UserGroupDataRepository : IUserGroupDataRepository
    {

        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;

        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UserGroupDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        /// <summary>
        /// This constructor sets only the context and leaves _databaseConnectionString null.
        /// </summary>
        public UserGroupDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }



        /// <summary>
        /// SingleOrDefault returns null when no group has this ExternalId and throws when more than
        /// one does; that exception is caught below, so duplicates also come back as null.
        /// </summary>
        public UserGroup Get(string groupId)
        {
            try
            {
                return _dbContext.UserGroups.SingleOrDefault(ug => ug.ExternalId == groupId);
            }
            catch (Exception ex)
            {
                _Log.Error("Get(" + groupId + "): An exception occured retrieving user groups.", ex);
                return null;
            }
        }


        /// <summary>
        /// Because both sides are trimmed and lowercased, " Admins" finds a group named "admins ";
        /// two groups matching that way make SingleOrDefault throw, and the result is null.
        /// </summary>
        public UserGroup GetByName(string groupName)
        {
            try
            {
                return _dbContext.UserGroups.SingleOrDefault(ug => ug.Name.Trim().ToLower() == groupName.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error("GetByName(" + groupName + "): Error retrieving user group", ex);
                return null;
            }
        }

        public IList<UserGroup> SearchUnassignedGroupsByName(string projectId, string searchTerm)
        {

            // The assigned group ids are fetched before the try block, so an error in this query
            // reaches the caller instead of being logged.
            List<int> allAssignedGroups = _dbContext.UserGroupProjects.Where(ugp => ugp.Project.ExternalId == projectId)
                .Select(ugp => ugp.UserGroupId).ToList();

            try
            {
                // A group is kept when its trimmed, lowercased name contains the trimmed,
                // lowercased term and its Id is not in the project's list; with groups 3 and 7
                // assigned, searching "des" returns every other group whose name contains "des".
                return _dbContext.UserGroups.Where(ug => 
                    ug.Name.Trim().ToLower().Contains(searchTerm.Trim().ToLower()) &&
                    !allAssignedGroups.Contains(ug.Id)).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("SearchUnassignedGroupsByName(" + searchTerm + "): Error retrieving user groups", ex);
                return new List<UserGroup>();
            }

        }


        /// <summary>
        /// Loads every group; an error gives an empty array.
        /// </summary>
        public UserGroup[] GetAll()
        {
            try
            {
                return _dbContext.UserGroups.ToArray();
            }
            catch (Exception ex)
            {
                _Log.Error("GetUserGroups(): An exception occured retrieving user groups.", ex);
                return new UserGroup[0];
            }
        }


        /// <summary>
        /// Returns the same instance on success and null when staging or Save throws.
        /// </summary>
        public UserGroup Insert(UserGroup userGroup)
        {
            try
            {
                _dbContext.UserGroups.InsertOnSubmit(userGroup);
                Save();
                return userGroup;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): Error inserting user group", ex);
                return null;
            }
        }


        public void Update(string groupId, string name)
        {

            // Update writes nothing when no group has groupId and only logs at Info. A lookup
            // error ends the call after logging, and a failed Save is logged rather than rethrown.
            UserGroup usergroup = null;

            try
            {
                usergroup = _dbContext.UserGroups.SingleOrDefault(ug => ug.ExternalId == groupId);
            }
            catch (Exception ex)
            {
                _Log.Error("Update(): An exception occured retrieving user group.", ex);
                return;
            }


            if (usergroup != null)
            {
                try
                {
                    usergroup.Name = name;
                    Save();
                }
                catch (Exception ex)
                {
                    _Log.Error("Update(): Error updating user group", ex);
                }
            }
            else 
            { 
                _Log.Info("Update(): Unable to find user group " + groupId); 
            }

        }

        public void Delete(UserGroup userGroup)
        {
            try
            {
                _dbContext.UserGroups.DeleteOnSubmit(userGroup);
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): Error deleting user group", ex);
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
                // Rethrows so each calling method reports the failure itself: Insert returns null,
                // while Update and Delete log it.
                throw ex;
            }
        }

    }
}
