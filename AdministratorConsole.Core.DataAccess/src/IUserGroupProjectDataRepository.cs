/*
 * Defines data access for links between a user group and a project.
 */
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IUserGroupProjectDataRepository
    {
        /// <summary>
        /// The project id comes first and the group id second; both are strings, so swapped
        /// arguments still compile.
        /// </summary>
        UserGroupProject Get(string projectId, string groupId);
        UserGroupProject Insert(UserGroupProject userGroupProject);
        bool Delete(UserGroupProject userGroupProject);
    }
}
