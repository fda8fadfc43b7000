/*
 * Defines data access for links between user groups and Revit users.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IUserGroupRevitUserDataRepository
    {
        /// <summary>
        /// Returns a sequence rather than one link for the given group and user external ids.
        /// </summary>
        IEnumerable<UserGroupRevitUser> Get(string userGroupExternalId, string revitUserExternalId);
        RevitUser[] GetAssigned(string groupId);
        /// <summary>
        /// Returns users outside the group that match the search term.
        /// </summary>
        RevitUser[] GetUnassigned(string groupId, string searchTerm);
        UserGroupRevitUser Insert(UserGroupRevitUser userGroupRevitUser);
        bool Delete(UserGroupRevitUser userGroupRevitUser);
        /// <summary>
        /// Looks up links by a Revit user's string external id; the next overload uses the int id.
        /// </summary>
        IEnumerable<UserGroupRevitUser> GetByRevitUserExternaId(string externalId);
        IEnumerable<UserGroupRevitUser> GetByRevitUserId(int id);
    }
}
