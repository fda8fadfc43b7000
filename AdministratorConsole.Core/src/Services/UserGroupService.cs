/*
 * Manages user groups addressed by ExternalId, their membership links to users and their links to
 * projects. Each method builds the repositories it needs from the database connection string and
 * looks entities up by external id. It saves after changing them. In the add, delete and remove
 * methods, a lookup that finds nothing changes no data rather than throwing.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>User groups (by ExternalId), their members and the projects they are given.</summary>
    public class UserGroupService
    {
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public UserGroupService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        public List<UserGroup> GetUserGroups()
        {
            return new UserGroupDataRepository(_databaseConnectionString).GetAll().ToList();
        }

        public List<RevitUser> GetAssignedRevitUsers(string groupId)
        {
            return new UserGroupRevitUserDataRepository(_databaseConnectionString).GetAssigned(groupId).ToList();
        }

        /// <summary>Adds a group of that ExternalId, or renames the one there is.</summary>
        public UserGroup CreateUserGroup(string groupId, string groupName)
        {
            var repository = new UserGroupDataRepository(_databaseConnectionString);
            var group = repository.Get(groupId);
            // An existing group is renamed through Update. The group returned is the instance read
            // before Update was called.
            if (group != null)
            {
                repository.Update(groupId, groupName);
                repository.Save();
                return group;
            }
            // With no group of that ExternalId, a new one is inserted and whatever Insert returns
            // is handed back.
            return repository.Insert(new UserGroup { ExternalId = groupId, Name = groupName });
        }

        public void DeleteUserGroup(string groupId)
        {
            var repository = new UserGroupDataRepository(_databaseConnectionString);
            var group = repository.Get(groupId);
            if (group != null)
            {
                repository.Delete(group);
                repository.Save();
            }
        }

        /// <summary>Makes the user a member of the group, unless the user already is one.</summary>
        public void AddUserByExternalIdToUserGroup(string groupId, string userExternalId)
        {
            var members = new UserGroupRevitUserDataRepository(_databaseConnectionString);
            // Any existing link for this group and user ends the call, so repeated calls add no
            // duplicate links.
            if (members.Get(groupId, userExternalId).Any())
            {
                return;
            }
            var group = new UserGroupDataRepository(_databaseConnectionString).Get(groupId);
            var user = new RevitUserDataRepository(_databaseConnectionString).GetUser(userExternalId);
            // An unknown group or user adds nothing and does not throw.
            if (group != null && user != null)
            {
                members.Insert(new UserGroupRevitUser { UserGroupId = group.Id, RevitUserId = user.Id });
                members.Save();
            }
        }

        public void RemoveUserFromUserGroup(string groupId, string userExternalId)
        {
            var members = new UserGroupRevitUserDataRepository(_databaseConnectionString);
            // Every matching link is removed; ToList takes them all before deleting, and Save runs
            // even when there were none.
            foreach (var member in members.Get(groupId, userExternalId).ToList())
            {
                members.Delete(member);
            }
            members.Save();
        }

        public UserGroupProject GetUserGroupProject(string projectExternalId, string groupId)
        {
            return new UserGroupProjectDataRepository(_databaseConnectionString).Get(projectExternalId, groupId);
        }

        /// <summary>Takes the project from the group; false when the group did not have it or it could not be removed.</summary>
        public bool RemoveUserGroupFromProject(string groupId, string projectExternalId)
        {
            // The repository's Get takes the project id first, the reverse of this method's
            // parameter order.
            var repository = new UserGroupProjectDataRepository(_databaseConnectionString);
            var link = repository.Get(projectExternalId, groupId);
            // Delete runs only when a link was found, and its result is returned.
            return link != null && repository.Delete(link);
        }
    }
}
