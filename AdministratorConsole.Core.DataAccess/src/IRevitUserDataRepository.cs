using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Users, roles, companies and the user's project links.
    /// </summary>
    public interface IRevitUserDataRepository
    {
        /// <summary>
        /// Number of users, the counterpart of the project count.
        /// </summary>
        int GetCurrentUserCount();

        /// <summary>
        /// Gets the callers internal user id.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        string GetUserInternalId(string userId);

        /// <summary>
        /// Takes the internal id, as returned by GetUserInternalId, not the external user id.
        /// </summary>
        RevitUser GetUserByInternalId(string userId);
        /// <summary>
        /// Retrieves user by user's id
        /// </summary>
        /// <param name="userId">id of the user</param>
        /// <returns>RevitUser object</returns>
        RevitUser GetUser(string userId);

        /// <summary>
        /// Retrieves user by user's id
        /// </summary>
        /// <param name="userId">id of the user</param>
        /// <returns>RevitUser object</returns>
        RevitUser GetUser(int userId);

        /// <summary>
        /// Matches on last name and email together.
        /// </summary>
        RevitUser GetUser(string lastname, string email);

        RevitUser GetUserByAutodeskId(string autodeskId);
        
        RevitUser GetUserByEmail(string emailAddress);

        RevitUser GetUserByRevitUsername(string revitUsername);

        RevitUser GetSystemAdminUser();

        UserRole GetUserRole(string userRole);

        List<RevitUser> GetUsers();

        /// <summary>
        /// Users not yet assigned to the given project, useful for building add lists.
        /// </summary>
        List<RevitUser> GetUsersUnassignedToProject(string projectId);

        List<RevitUser> GetUsersUnassignedToCompany(string companyId);

        List<RevitUser> GetUsersByRole(int userRoleId);

        List<RevitUser> SearchUsers(string searchTerm);

        List<RevitUser> SearchProjectUsers(string projectId, string searchTerm);

        List<RevitUser> SearchCompanyUsers(string companyId, string searchTerm);

        /// <summary>
        /// includeAdmins adds administrators; notifyType limits the users to one notification kind,
        /// defaulting to All.
        /// </summary>
        List<RevitUser> GetTaskUsersToNotify(int projectId, bool includeAdmins = false, UserNotificationType notifyType = UserNotificationType.All);

        /// <summary>
        /// Returns the input emails minus those of users who opted out of this notification type.
        /// </summary>
        IList<string> RemoveEmailOptOutUsers(IList<string> emails, UserNotificationType notifyType);

        List<Company> GetAllCompanies();

        /// <summary>
        /// Gets the roles by user external identifier.
        /// </summary>
        /// <param name="userExternalId">The user external identifier.</param>
        List<UserRole> GetRolesByUserExternalId(string userExternalId);

        /// <summary>
        /// Get list of user roles from database user role table.
        /// </summary>
        List<UserRole> GetAllUserRoles();

        bool Insert(RevitUser user);

        bool UpdateReceivesEmails(int id, bool receivesEmails);

        bool UpdateUserDisabled(int id, bool disabled);

        bool UpdateDateLastLoggedIn(int id);

        /// <summary>
        /// Links the user to a primary Active Directory account id.
        /// </summary>
        void SetPrimaryActiveDirectoryUser(int userId, string adUserId);

        void Delete(int id);

        void Delete(string id);

        /// <summary>
        /// The Delete methods from here on each remove one kind of link to the user by id, each
        /// applied separately.
        /// </summary>
        void DeleteRoles(string userId);

        void DeleteUserGroups(string userId);

        void DeleteProjects(string userId);

        void DeleteProjectAdministrators(string userId);

        void DeleteProjectTaskCoordinators(string userId);

        void DeleteReadOnlyUsers(string userId);

        void DeleteCompanies(string userId);

        /// <summary>
        /// Commits staged changes; true on success.
        /// </summary>
        bool Save();
    }
}
