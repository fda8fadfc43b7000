using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	/// <summary>
	/// Roles and user role assignments, keyed by the user's external id.
	/// </summary>
	public interface IRevitUserRolesDataRepository
	{
		UserRole GetRoleByName(string roleName);

		List<UserRole> GetAllRoles();
		/// <summary>
		/// Removes all roles for users.
		/// </summary>
		/// <param name="userExternalId">The user external id.</param>
		bool ClearUserRoles(string userExternalId);
		/// <summary>
		/// Adds the user roles.
		/// </summary>
		/// <param name="userExternalId">The user external id.</param>
		/// <param name="rolesToAdd">List of role to add</param>
		bool AddUserRoles(string userExternalId, List<UserRole> rolesToAdd);

		/// <summary>
		/// Commits the role changes.
		/// </summary>
		bool Save();
	}
}
