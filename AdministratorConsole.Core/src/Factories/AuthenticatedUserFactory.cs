/*
 * Signs a user in. It finds the RevitUser by e-mail address when the name contains '@' and by
 * Revit user name otherwise, then rejects unknown, disabled and expired accounts. Directory users
 * have their password checked by LDAP, and all other users against the stored password. Each
 * failure throws its own exception type, and a login (isLogin) also records the date of the last
 * login.
 */
using System;
using System.DirectoryServices;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;

namespace AdministratorConsole.Core.Factories
{
    /// <summary>
    /// Signs a user in by name (e-mail address or Revit user name) and password: a directory user
    /// against the LDAP server of the system settings, any other against the stored password hash.
    /// </summary>
    public static class AuthenticatedUserFactory
    {
        public static RevitUser GetAuthenticatedUser(string userName, string password, bool isLogin)
        {
            var connectionString = DatabaseConnectionStrings.DatabaseConnectionString;
            var repository = new RevitUserDataRepository(connectionString);
            // An empty name is handled like an unknown user, so it gets the same generic message
            // as a wrong password.
            RevitUser user = string.IsNullOrEmpty(userName) ? null
                : userName.Contains("@") ? repository.GetUserByEmail(userName) : repository.GetUserByRevitUsername(userName);

            if (user == null)
            {
                throw new DalrafenUserException("The user name or password is not valid");
            }
            if (user.Disabled)
            {
                throw new AccountDisabledException("The account of " + userName + " is disabled");
            }
            // Expires is compared with local time: an Expires one minute before now throws, and a
            // null Expires never expires.
            if (user.Expires.HasValue && user.Expires.Value < DateTime.Now)
            {
                throw new AccountExpiredException("The account of " + userName + " expired on " + user.Expires.Value.ToShortDateString());
            }

            if (user.ActiveDirectoryEnabled)
            {
                if (!DirectoryPasswordValid(connectionString, user, password))
                {
                    throw new ActiveDirectoryUserException("The directory did not accept the password of " + userName);
                }
            }
            else if (string.IsNullOrEmpty(password) || user.Password != SecurityHelper.GeneratePassword(password))
            {
                throw new DalrafenUserException("The user name or password is not valid");
            }

            // With isLogin false, a caller can check credentials again without changing the
            // last-login date.
            if (isLogin)
            {
                repository.UpdateDateLastLoggedIn(user.Id);
            }
            return user;
        }

        private static bool DirectoryPasswordValid(string connectionString, RevitUser user, string password)
        {
            var server = SystemSettingsHelper.GetSystemSetting(connectionString, "LDAP Server");
            // A missing LDAP Server setting or an empty password fails without contacting any
            // server.
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(password))
            {
                return false;
            }
            try
            {
                // Binds with the stored directory id, or with the Revit user name when no id is
                // stored. Reading NativeObject forces the bind, and any failure, a wrong password
                // included, yields false.
                using (var entry = new DirectoryEntry("LDAP://" + server, user.ActiveDirectoryUserId ?? user.RevitUsername, password))
                {
                    return entry.NativeObject != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
