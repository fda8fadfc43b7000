/*
 * Defines data access for user groups: lookups, unassigned-group search, insert, rename, and
 * delete.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IUserGroupDataRepository
    {
        /// <summary>
        /// The group id is a string here, as in Update.
        /// </summary>
        UserGroup Get(string groupId);
        UserGroup GetByName(string groupName);
        /// <summary>
        /// The project id is also a string and comes before the search term.
        /// </summary>
        IList<UserGroup> SearchUnassignedGroupsByName(string projectId, string searchTerm);
        UserGroup[] GetAll();
        UserGroup Insert(UserGroup userGroup);
        void Update(string groupId, string name);
        /// <summary>
        /// Takes the whole entity, not an id.
        /// </summary>
        void Delete(UserGroup userGroup);
    }
}
