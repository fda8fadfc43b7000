using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for users, their roles, companies and project links. Reads log their errors and
    /// return null (or an empty list); Save reports failure through its result.
    /// </summary>
    public class RevitUserDataRepository : IRevitUserDataRepository, IDisposable
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public RevitUserDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        public RevitUserDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Not wrapped like Get and List, so a database error reaches the caller. Disabled users
        /// are counted too.
        /// </summary>
        public int GetCurrentUserCount()
        {
            return _dbContext.RevitUsers.Count();
        }

        /// <summary>
        /// Null means the ExternalId matched no user or the lookup failed.
        /// </summary>
        public string GetUserInternalId(string userId)
        {
            RevitUser user = GetUser(userId);
            return user == null ? null : user.InternalId;
        }

        public RevitUser GetUserByInternalId(string userId)
        {
            return Get(u => u.InternalId == userId, "GetUserByInternalId(" + userId + ")");
        }

        public RevitUser GetUser(string userId)
        {
            return Get(u => u.ExternalId == userId, "GetUser(" + userId + ")");
        }

        public RevitUser GetUser(int userId)
        {
            return Get(u => u.Id == userId, "GetUser(" + userId + ")");
        }

        public RevitUser GetUser(string lastname, string email)
        {
            // Both sides are trimmed and lower-cased. If several users match, the first one the
            // database returns wins.
            return Get(u => u.Lastname.Trim().ToLower() == lastname.Trim().ToLower() && u.Email.Trim().ToLower() == email.Trim().ToLower(), "GetUser(" + lastname + ", " + email + ")");
        }

        public RevitUser GetUserByAutodeskId(string autodeskId)
        {
            return Get(u => u.AutodeskId == autodeskId, "GetUserByAutodeskId(" + autodeskId + ")");
        }

        public RevitUser GetUserByEmail(string emailAddress)
        {
            // A null address returns null before any query, so nothing is logged.
            if (emailAddress == null) { return null; }
            return Get(u => u.Email.Trim().ToLower() == emailAddress.Trim().ToLower(), "GetUserByEmail(" + emailAddress + ")");
        }

        public RevitUser GetUserByRevitUsername(string revitUsername)
        {
            if (revitUsername == null) { return null; }
            return Get(u => u.RevitUsername.Trim().ToLower() == revitUsername.Trim().ToLower(), "GetUserByRevitUsername(" + revitUsername + ")");
        }

        public RevitUser GetSystemAdminUser()
        {
            return Get(u => u.IsSystemAdmin, "GetSystemAdminUser()");
        }

        /// <summary>
        /// Not wrapped in a try, so a database error reaches the caller. Case and surrounding
        /// spaces are ignored.
        /// </summary>
        public UserRole GetUserRole(string userRole)
        {
            return _dbContext.UserRoles.FirstOrDefault(r => r.Type.Trim().ToLower() == userRole.Trim().ToLower());
        }

        public List<RevitUser> GetUsers()
        {
            return List(_dbContext.RevitUsers, "GetUsers()");
        }

        public List<RevitUser> GetUsersUnassignedToProject(string projectId)
        {
            // Users with no link to the project of that external id. An id that matches no project
            // returns every user.
            return List(_dbContext.RevitUsers.Where(u => !u.ProjectRevitUsers.Any(pu => pu.Project.ExternalId == projectId)), "GetUsersUnassignedToProject(" + projectId + ")");
        }

        public List<RevitUser> GetUsersUnassignedToCompany(string companyId)
        {
            return List(_dbContext.RevitUsers.Where(u => !u.CompanyRevitUsers.Any(cu => cu.Company.ExternalId == companyId)), "GetUsersUnassignedToCompany(" + companyId + ")");
        }

        public List<RevitUser> GetUsersByRole(int userRoleId)
        {
            return List(_dbContext.RevitUsers.Where(u => u.RevitUserRoles.Any(r => r.UserRoleId == userRoleId)), "GetUsersByRole(" + userRoleId + ")");
        }

        /// <summary>
        /// Users whose first name, last name, email or Revit user name contains the term.
        /// </summary>
        public List<RevitUser> SearchUsers(string searchTerm)
        {
            return List(Search(_dbContext.RevitUsers, searchTerm), "SearchUsers(" + searchTerm + ")");
        }

        public List<RevitUser> SearchProjectUsers(string projectId, string searchTerm)
        {
            return List(Search(_dbContext.RevitUsers.Where(u => u.ProjectRevitUsers.Any(pu => pu.Project.ExternalId == projectId)), searchTerm), "SearchProjectUsers(" + projectId + ")");
        }

        public List<RevitUser> SearchCompanyUsers(string companyId, string searchTerm)
        {
            return List(Search(_dbContext.RevitUsers.Where(u => u.CompanyRevitUsers.Any(cu => cu.Company.ExternalId == companyId)), searchTerm), "SearchCompanyUsers(" + companyId + ")");
        }

        /// <summary>
        /// The project's task coordinators, directly or through a user group, and with includeAdmins
        /// its administrators too; users who opted out of this kind of email are left out.
        /// </summary>
        public List<RevitUser> GetTaskUsersToNotify(int projectId, bool includeAdmins = false, UserNotificationType notifyType = UserNotificationType.All)
        {
            // Disabled users are always excluded, administrators included when includeAdmins is
            // set.
            var users = _dbContext.RevitUsers.Where(u => !u.Disabled &&
                (u.ProjectTaskCoordinators.Any(c => c.ProjectId == projectId) ||
                 u.UserGroupRevitUsers.Any(g => g.UserGroup.ProjectTaskCoordinatorGroups.Any(c => c.ProjectId == projectId)) ||
                 (includeAdmins && u.ProjectAdministrators.Any(a => a.ProjectId == projectId))));
            // ReceivesEmails is a plain C# method, so it runs in memory after List has loaded the
            // rows, not in the SQL query.
            return List(users, "GetTaskUsersToNotify(" + projectId + ")").Where(u => ReceivesEmails(u, notifyType)).ToList();
        }

        public IList<string> RemoveEmailOptOutUsers(IList<string> emails, UserNotificationType notifyType)
        {
            // An address that matches no user is kept, so unknown recipients still get mail. Each
            // address costs one query.
            return emails.Where(email =>
            {
                RevitUser user = GetUserByEmail(email);
                return user == null || ReceivesEmails(user, notifyType);
            }).ToList();
        }

        public List<Company> GetAllCompanies()
        {
            return _dbContext.Companies.ToList();
        }

        public List<UserRole> GetRolesByUserExternalId(string userExternalId)
        {
            return _dbContext.RevitUserRoles.Where(r => r.RevitUser.ExternalId == userExternalId).Select(r => r.UserRole).ToList();
        }

        public List<UserRole> GetAllUserRoles()
        {
            return _dbContext.UserRoles.ToList();
        }

        /// <summary>
        /// Returns the result of Save. On failure the user stays queued on this context, so a later
        /// Save on this instance tries it again.
        /// </summary>
        public bool Insert(RevitUser user)
        {
            _dbContext.RevitUsers.InsertOnSubmit(user);
            return Save();
        }

        public bool UpdateReceivesEmails(int id, bool receivesEmails)
        {
            return Update(id, u => u.ReceivesEmails = receivesEmails);
        }

        public bool UpdateUserDisabled(int id, bool disabled)
        {
            return Update(id, u => u.Disabled = disabled);
        }

        /// <summary>
        /// The previous login time moves to DatePreviouslyLoggedIn.
        /// </summary>
        public bool UpdateDateLastLoggedIn(int id)
        {
            // The old value is copied before DateLastLoggedIn is overwritten. In the other order,
            // both fields would hold the new time.
            return Update(id, u =>
            {
                u.DatePreviouslyLoggedIn = u.DateLastLoggedIn;
                u.DateLastLoggedIn = DateTime.Now;
            });
        }

        /// <summary>
        /// The result of Update is dropped, so a missing user or a failed save shows only in the
        /// log.
        /// </summary>
        public void SetPrimaryActiveDirectoryUser(int userId, string adUserId)
        {
            Update(userId, u => u.ActiveDirectoryUserId = adUserId);
        }

        /// <summary>
        /// Resolves the numeric id to the ExternalId that the link deletes match on. An unknown id
        /// does nothing.
        /// </summary>
        public void Delete(int id)
        {
            RevitUser user = GetUser(id);
            if (user != null) Delete(user.ExternalId);
        }

        /// <summary>
        /// Removes the user's links first, then the user.
        /// </summary>
        public void Delete(string id)
        {
            try
            {
                // The link rows and the user are only queued here and are sent in the single
                // SubmitChanges below. A failure is logged and not rethrown, so callers cannot
                // tell that it happened.
                DeleteRoles(id);
                DeleteUserGroups(id);
                DeleteProjects(id);
                DeleteProjectAdministrators(id);
                DeleteProjectTaskCoordinators(id);
                DeleteReadOnlyUsers(id);
                DeleteCompanies(id);
                DeleteAll(_dbContext.RevitUsers, _dbContext.RevitUsers.Where(u => u.ExternalId == id));
                _dbContext.SubmitChanges();
            }
            catch (Exception exc)
            {
                _Log.Error("Delete(" + id + "): Error deleting user", exc);
            }
        }

        /// <summary>
        /// These Delete helpers only queue deletes. Nothing is written until Save or SubmitChanges
        /// runs.
        /// </summary>
        public void DeleteRoles(string userId)
        {
            DeleteAll(_dbContext.RevitUserRoles, _dbContext.RevitUserRoles.Where(x => x.RevitUser.ExternalId == userId));
        }

        public void DeleteUserGroups(string userId)
        {
            DeleteAll(_dbContext.UserGroupRevitUsers, _dbContext.UserGroupRevitUsers.Where(x => x.RevitUser.ExternalId == userId));
        }

        public void DeleteProjects(string userId)
        {
            DeleteAll(_dbContext.ProjectRevitUsers, _dbContext.ProjectRevitUsers.Where(x => x.RevitUser.ExternalId == userId));
        }

        public void DeleteProjectAdministrators(string userId)
        {
            DeleteAll(_dbContext.ProjectAdministrators, _dbContext.ProjectAdministrators.Where(x => x.RevitUser.ExternalId == userId));
        }

        public void DeleteProjectTaskCoordinators(string userId)
        {
            DeleteAll(_dbContext.ProjectTaskCoordinators, _dbContext.ProjectTaskCoordinators.Where(x => x.RevitUser.ExternalId == userId));
        }

        public void DeleteReadOnlyUsers(string userId)
        {
            DeleteAll(_dbContext.ReadOnlyUsers, _dbContext.ReadOnlyUsers.Where(x => x.RevitUser.ExternalId == userId));
        }

        public void DeleteCompanies(string userId)
        {
            DeleteAll(_dbContext.CompanyRevitUsers, _dbContext.CompanyRevitUsers.Where(x => x.RevitUser.ExternalId == userId));
        }

        public bool Save()
        {
            try
            {
                _dbContext.SubmitChanges();
                return true;
            }
            catch (Exception exc)
            {
                _Log.Error("Save(): Error saving users", exc);
                return false;
            }
        }

        public void Dispose()
        {
            _dbContext.Dispose();
        }

        #region Helpers

        /// <summary>
        /// IT notices go to users receiving IT emails; every other kind to users receiving emails.
        /// </summary>
        private static bool ReceivesEmails(RevitUser user, UserNotificationType notifyType)
        {
            return notifyType == UserNotificationType.IT ? user.ReceivesITEmails : user.ReceivesEmails;
        }

        private static IQueryable<RevitUser> Search(IQueryable<RevitUser> users, string searchTerm)
        {
            // A null or blank term becomes the empty string, which every non-null field contains,
            // so all users are returned.
            string term = (searchTerm ?? string.Empty).Trim().ToLower();
            return users.Where(u => u.Firstname.ToLower().Contains(term) || u.Lastname.ToLower().Contains(term) ||
                                    u.Email.ToLower().Contains(term) || u.RevitUsername.ToLower().Contains(term));
        }

        /// <summary>
        /// Taking an Expression rather than a Func keeps the predicate translatable, so the filter
        /// runs in SQL instead of loading every user.
        /// </summary>
        private RevitUser Get(System.Linq.Expressions.Expression<Func<RevitUser, bool>> predicate, string call)
        {
            try
            {
                return _dbContext.RevitUsers.FirstOrDefault(predicate);
            }
            catch (Exception exc)
            {
                _Log.Error(call + ": Error retrieving user", exc);
                return null;
            }
        }

        /// <summary>
        /// The query is passed in unexecuted so that it runs inside this try and its errors are
        /// caught here.
        /// </summary>
        private static List<RevitUser> List(IQueryable<RevitUser> users, string call)
        {
            try
            {
                return users.ToList();
            }
            catch (Exception exc)
            {
                _Log.Error(call + ": Error retrieving users", exc);
                return new List<RevitUser>();
            }
        }

        private static void DeleteAll<T>(System.Data.Linq.ITable<T> table, IQueryable<T> rows) where T : class
        {
            // The matching rows are loaded first, then each one is queued for deletion. An empty
            // match queues nothing.
            foreach (T row in rows.ToList())
            {
                table.DeleteOnSubmit(row);
            }
        }

        /// <summary>
        /// A missing user, or a lookup that failed, is logged and returns false without saving.
        /// </summary>
        private bool Update(int id, Action<RevitUser> change)
        {
            RevitUser user = GetUser(id);
            if (user == null)
            {
                _Log.Info("Update(): Unable to find user " + id);
                return false;
            }
            change(user);
            return Save();
        }

        #endregion
    }
}
