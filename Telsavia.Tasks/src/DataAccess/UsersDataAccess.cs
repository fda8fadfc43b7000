/*
 * Looks up users and builds lists of users who should receive email. Single-user lookups return
 * null on failure instead of throwing. Recipient lists are filtered on the ReceivesEmails or
 * ReceivesITEmails opt-in flags, and most also exclude one fixed service address and users whose
 * Expires time has passed. Each method except GetProjectAdmins opens its own data context.
 * GetProjectAdmins reads only the navigation properties of the Project passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
    internal class UsersDataAccess
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Connection string for every data context opened here.
        /// </summary>
        private readonly string _connStr = string.Empty;

        internal UsersDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// SingleOrDefault returns null when no user has the id. If more than one row matches, it
        /// throws, and the catch logs and returns null.
        /// </summary>
        public RevitUser GetRevitUserById(int id)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.RevitUsers.SingleOrDefault(u => u.Id == id);
                }
            }
            catch (Exception e)
            {
                _log.Error("GetRevitUserById(): Unable to retrieve user with id " + id, e);
                return null;
            }
        }

        /// <summary>
        /// Tries four matches in order and stops at the first one found. If the input contains '@',
        /// the part before the first '@' is also tried as a username or name. A null input makes
        /// Split throw, which the catch turns into null.
        /// </summary>
        public RevitUser GetRevitUserByName(string revitUser)
        {
            try
            {
                string emailUserName = "";
                var emailParts = revitUser.Split('@');
                if (emailParts.Length > 1)
                {
                    emailUserName = emailParts[0];
                }
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // Looking for specified value first
                    RevitUser user = null;
                    // An exact email match is attempted only for input that contains '@'.
                    if (emailParts.Length > 1)
                    {
                        user = context.RevitUsers.FirstOrDefault(u => u.Email == revitUser);
                    }
                    if (user == null)
                    {
                        // Check RevitUsername for matches
                        user = context.RevitUsers.FirstOrDefault(u => u.RevitUsername.ToLower() == revitUser.ToLower() ||
                                                             (emailUserName != "" &&
                                                              u.RevitUsername.ToLower() == emailUserName.ToLower()));
                    }
                    // First and last names are joined with no separator. For example, Firstname
                    // "Ann" with Lastname "Lee" matches the input "annlee", case-insensitively.
                    if (user == null)
                    {
                        // Check Name
                        user = context.RevitUsers.FirstOrDefault(u => u.Firstname.ToLower() + u.Lastname.ToLower() == revitUser.ToLower() ||
                                                             (emailUserName != "" &&
                                                              u.Firstname.ToLower() + u.Lastname.ToLower() == emailUserName.ToLower()));
                    }
                    // This is a prefix match, so the input "ann" matches the first user whose
                    // email starts with "ann".
                    if (user == null)
                    {
                        // Maybe just email was configured with different case
                        user = context.RevitUsers.FirstOrDefault(u => u.Email.ToLower().StartsWith(revitUser.ToLower()));
                    }
                    return user;
                }
            }
            catch (Exception e)
            {
                _log.Error("GetRevitUserByName(): Unable to retrieve user with name " + revitUser, e);
                return null;
            }
        }

        /// <summary>
        /// Role ids are collected into a local list first, and the second query sends them as an IN
        /// list. Only users who accept email, are not the fixed service address, and have no expiry
        /// or a future expiry are returned.
        /// </summary>
        internal IList<RevitUser> GetAdministratorUsers()
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                var users = new List<int>();
                users.AddRange(context.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "administrator").Select(rur => rur.RevitUserId));
                return context.RevitUsers.Where(ru => users.Contains(ru.Id) && ru.ReceivesEmails &&
                    ru.Email.Trim().ToLower() != "service@vendor.example" && (ru.Expires == null || ru.Expires.Value > DateTime.Now)).ToList();
            }
        }

        internal IList<RevitUser> GetAdminsAndGlobalCoords()
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                var users = new List<int>();
                // A user holding both roles adds their id twice. Contains still returns that user
                // once.
                users.AddRange(context.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "administrator" ||
                    rur.UserRole.Type.Trim().ToLower() == "project coordinator").Select(rur => rur.RevitUserId));
                return context.RevitUsers.Where(ru => users.Contains(ru.Id) && ru.ReceivesEmails &&
                    ru.Email.Trim().ToLower() != "service@vendor.example" && (ru.Expires == null || ru.Expires.Value > DateTime.Now)).ToList();
            }
        }

        /// <summary>
        /// The HashSet drops a user who is reached both directly and through a group, as long as it
        /// is the same object. Unlike the other list methods, this one does not check Expires.
        /// </summary>
        internal IList<RevitUser> GetProjectAdmins(Project p)
        {
            var users = new HashSet<RevitUser>();
            foreach (var admin in p.ProjectAdministrators)
            {
                if (admin.RevitUser.ReceivesEmails && admin.RevitUser.Email.Trim().ToLower() != "service@vendor.example")
                {
                    users.Add(admin.RevitUser);
                }
            }
            var adminGroups = p.ProjectAdministratorGroups.Select(g => g.UserGroup);
            foreach (var group in adminGroups)
            {
                var ruUsers = group.UserGroupRevitUsers.Select(u => u.RevitUser);
                foreach (var adminUser in ruUsers)
                {
                    if (adminUser.ReceivesEmails && adminUser.Email.Trim().ToLower() != "service@vendor.example")
                    {
                        users.Add(adminUser);
                    }
                }
            }
            return users.ToList();
        }

        /// <summary>
        /// Selects which opt-in flag filters recipients in GetProjectUsersToNotify.
        /// </summary>
        private enum TaskNotificationEnum
        {
            All,
            Revit,
            IT
        }

        internal IList<RevitUser> GetProjectUsersToNotify(Task t, int projectId)
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                // A projectId of 0 returns null, while an unknown project returns an empty list.
                // Callers must handle both.
                if (projectId == 0) return null;
                var project = context.Projects.SingleOrDefault(p => p.Id == projectId);
                if (project == null) return new List<RevitUser>(); // don't notify
                var users = new List<int>();

                var adminsAndCoords = context.SystemSettings.FirstOrDefault(s => s.Name == "Notify Admins/Coordinators of Error Tasks");
                // If the setting is missing, or its value is YES or TRUE in any case, every global
                // administrator and project coordinator is added as well.
                bool admins = (adminsAndCoords == null || adminsAndCoords.Value.ToUpper() == "YES" || adminsAndCoords.Value.ToUpper() == "TRUE");

                users.AddRange(project.ProjectAdministrators.Where(pa => pa.RevitUser != null).Select(pa => pa.RevitUser.Id));
                users.AddRange(project.ProjectTaskCoordinators.Where(pt => pt.RevitUser != null).Select(pt => pt.RevitUser.Id));

                // notify coordinators and administrators
                if (admins)
                {
                    users.AddRange(
                        context.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "administrator")
                            .Select(rur => rur.RevitUserId));
                    users.AddRange(
                        context.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "project coordinator")
                            .Select(rur => rur.RevitUserId));
                }
                foreach (var adminGroup in project.ProjectAdministratorGroups)
                {
                    users.AddRange(adminGroup.UserGroup.UserGroupRevitUsers.Select(ugru => ugru.RevitUserId));
                }
                foreach (var coordGroup in project.ProjectTaskCoordinatorGroups)
                {
                    users.AddRange(coordGroup.UserGroup.UserGroupRevitUsers.Select(ugru => ugru.RevitUserId));
                }

                // determine who to notify by task types (Revit, IT, etc.)
                var notify = TaskNotificationEnum.All;

                // An ErrorType of "server" picks IT and "revit" picks Revit, in any case. A null
                // or any other value keeps All.
                if (t.ErrorType != null)
                {
                    if (t.ErrorType.ToUpper() == "SERVER")
                    {
                        notify = TaskNotificationEnum.IT;
                    }
                    if (t.ErrorType.ToUpper() == "REVIT")
                    {
                        notify = TaskNotificationEnum.Revit;
                    }
                }

                // Revit and IT errors filter on one flag each. All accepts a user with either
                // flag, and every branch drops expired users.
                if (notify == TaskNotificationEnum.Revit)
                    return context.RevitUsers.Where(ru => users.Contains(ru.Id) && ru.ReceivesEmails && (ru.Expires == null || ru.Expires.Value > DateTime.Now)).ToList();

                if (notify == TaskNotificationEnum.IT)
                    return context.RevitUsers.Where(ru => users.Contains(ru.Id) && ru.ReceivesITEmails && (ru.Expires == null || ru.Expires.Value > DateTime.Now)).ToList();

                return context.RevitUsers.Where(ru => users.Contains(ru.Id) && (ru.ReceivesEmails || ru.ReceivesITEmails) && (ru.Expires == null || ru.Expires.Value > DateTime.Now)).ToList();
            }
        }

        /// <summary>
        /// Returns true if the user is linked to the project directly as administrator, task
        /// coordinator or project user. It also returns true if any of the user's groups is linked
        /// to the project as a project group, an administrator group or a coordinator group. An
        /// unknown ruId leaves user null, and the resulting exception is caught and returns false.
        /// </summary>
        internal bool CanAccessProject(int ruId, int pId)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    RevitUser user = context.RevitUsers.FirstOrDefault(x => x.Id == ruId);
                    // direct
                    if (user.ProjectAdministrators.FirstOrDefault(a => a.ProjectId == pId) != null) return true;
                    if (user.ProjectTaskCoordinators.FirstOrDefault(a => a.ProjectId == pId) != null) return true;
                    if (user.ProjectRevitUsers.FirstOrDefault(a => a.ProjectId == pId) != null) return true;
                    // groups
                    foreach (var revitUserGroup in user.UserGroupRevitUsers.Select(ugru => ugru.UserGroup))
                    {
                        if (revitUserGroup.UserGroupProjects.Where(ugp => ugp.ProjectId == pId).Count() > 0)
                            return true;
                        if (revitUserGroup.ProjectAdministratorGroups.Where(ugp => ugp.ProjectId == pId).Count() > 0)
                            return true;
                        if (revitUserGroup.ProjectTaskCoordinatorGroups.Where(ugp => ugp.ProjectId == pId).Count() > 0)
                            return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                _log.Error("CanAccessProject(): Unable to retrieve user with id " + ruId, e);
                return false;
            }
        }
    }
}
