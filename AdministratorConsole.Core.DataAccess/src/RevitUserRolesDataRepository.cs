using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Data repository for UserRoles.
    /// </summary>
    public class RevitUserRolesDataRepository : IRevitUserRolesDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IRevitDataContext _dbContext;

        /// <summary>
        /// Instantiates a RevitUserRolesDataRepository using the specified connectionstring.
        /// </summary>
        /// <param name="connectionString"></param>
        public RevitUserRolesDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Instantiates a RevitUserRolesDataRepository using the specified DataContext.
        /// </summary>
        /// <param name="context">The DataContext</param>
        public RevitUserRolesDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Gets the UserRole by the specified role name.
        /// </summary>
        /// <param name="roleName">The name of the role.</param>
        /// <returns>A UserRole (if found) or null.</returns>
        public UserRole GetRoleByName(string roleName)
        {
            UserRole role;
            try
            {
                // The match ignores case and surrounding spaces on both sides. More than one role
                // matching the name makes SingleOrDefault throw, which is logged and returns null,
                // the same as not found.
                role = this._dbContext.UserRoles.SingleOrDefault(ur => ur.Type.Trim().ToLower() == roleName.Trim().ToLower());
            }
            catch (Exception e)
            {
                _Log.Error("GetRoleByName(" + roleName + "): Error retriving role", e);
                return null;
            }

            return role;
        }

        /// <summary>
        /// Gets a List of all UserRoles.
        /// </summary>
        /// <returns></returns>
        public List<UserRole> GetAllRoles()
        {
            // No error handling here, unlike the other reads in this class: a database failure
            // propagates to the caller.
            return _dbContext.UserRoles.ToList();
        }

        /// <summary>
        /// Clears all user roles.
        /// </summary>
        /// <param name="userExternalId">The external user Id.</param>
        /// <returns>True if roles were cleared, otherwise false.</returns>
        public bool ClearUserRoles(string userExternalId)
        {
            try
            {
                List<RevitUserRole> roles = this._dbContext.RevitUserRoles.Where(r => r.RevitUser.ExternalId == userExternalId).ToList();
                // A user with no roles, or an unknown external id, counts as already cleared and
                // returns true without a database call.
                if (roles == null || roles.Count == 0)
                    return true;

                foreach (RevitUserRole role in roles)
                {
                    // Deletes are only queued; nothing is removed until Save submits, so the
                    // result of Save is the result of this method.
                    this._dbContext.RevitUserRoles.DeleteOnSubmit(role);
                }

                return this.Save();
            }
            catch (Exception e)
            {
                _Log.Error("Error Removing Roles from user: " + userExternalId, e);
                return false;
            }
        }

        /// <summary>
        /// Adds the roles to the specified user.
        /// </summary>
        /// <param name="userExternalId">The user external id.</param>
        /// <param name="rolesToAdd">The roles to add.</param>
        /// <returns>True if roles were cleared, otherwise false.</returns>
        public bool AddUserRoles(string userExternalId, List<UserRole> rolesToAdd)
        {
            try
            {
                RevitUser revitUser = null;
                try
                {
                    // A lookup failure is logged and leaves revitUser null, so it falls into the
                    // same "did not match a user" exception below.
                    revitUser = this._dbContext.RevitUsers.SingleOrDefault(user => user.ExternalId == userExternalId);
                }
                catch (Exception e)
                {
                    _Log.Error("AddUserRoles(" + userExternalId + "): An exception occured retrieving a Revit User.", e);
                }

                if (revitUser == null)
                    throw new ApplicationException("The specified Revit UserId: " + userExternalId + " did not match a user!");

                // A null rolesToAdd throws here and is logged, returning false. Duplicate roles in
                // the list are queued as duplicate rows.
                foreach (UserRole roleToAdd in rolesToAdd)
                {
                    RevitUserRole revitUserRole = new RevitUserRole() { UserRoleId = roleToAdd.Id, RevitUserId = revitUser.Id };
                    _dbContext.RevitUserRoles.InsertOnSubmit(revitUserRole);
                }

                // The result of Save is the result of this method: if submitting fails, Save logs
                // it and this method returns false.
                return this.Save();
            }
            catch (Exception e)
            {
                _Log.Error("An error occurred try to add roles to user: " + userExternalId, e);
                return false;
            }
        }

        /// <summary>
        /// Commits changes to the database.
        /// </summary>
        /// <returns>True if changes were committed, otherwise False.</returns>
        public bool Save()
        {
            try
            {
                // Submits every pending change on the shared context, including changes queued by
                // other methods of this instance.
                this._dbContext.SubmitChanges();
                return true;
            }
            catch (Exception e)
            {
                _Log.Error("Save(): An exception occured updating the databaser.", e);
                return false;
            }
        }
    }
}
