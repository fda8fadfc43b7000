using System;
using System.DirectoryServices;
using System.Reflection;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Users by the name a service caller signs with: an e-mail address, or else the Revit user
    /// name; and what their roles allow.
    /// </summary>
    public class UserService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _databaseConnectionString;

        public UserService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public RevitUser GetUserByUserName(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return null;
            }
            var repository = new RevitUserDataRepository(_databaseConnectionString);
            return userName.Contains("@") ? repository.GetUserByEmail(userName) : repository.GetUserByRevitUsername(userName);
        }

        public RevitUser GetUserByEmail(string email)
        {
            return new RevitUserDataRepository(_databaseConnectionString).GetUserByEmail(email);
        }

        /// <summary>
        /// The directory account of a Windows user name ("DOMAIN\\user" or "user"), searched on the
        /// LDAP server of the system setting "LDAP Server"; null when it is not found there.
        /// </summary>
        public ActiveDirectoryUser GetActiveDirectoryUser(string userName)
        {
            var server = SystemSettingsHelper.GetSystemSetting(_databaseConnectionString, "LDAP Server");
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(userName))
            {
                return null;
            }
            var account = userName.Contains("\\") ? userName.Substring(userName.LastIndexOf('\\') + 1) : userName;
            try
            {
                using (var root = new DirectoryEntry("LDAP://" + server))
                using (var searcher = new DirectorySearcher(root, "(&(objectClass=user)(sAMAccountName=" + EscapeFilter(account) + "))", new[] { "mail", "givenName", "sn" }))
                {
                    var result = searcher.FindOne();
                    if (result == null)
                    {
                        return null;
                    }
                    return new ActiveDirectoryUser { UserName = account, Email = Property(result, "mail"), FirstName = Property(result, "givenName"), LastName = Property(result, "sn") };
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetActiveDirectoryUser(" + userName + "): the directory could not be searched", ex);
                return null;
            }
        }

        private static string Property(SearchResult result, string name)
        {
            return result.Properties[name].Count > 0 ? result.Properties[name][0].ToString() : null;
        }

        private static string EscapeFilter(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
        }

        public bool IsUserAdministrator(string userName)
        {
            return GetUserByUserName(userName)?.IsAdministrator ?? false;
        }

        /// <summary>
        /// Administrators may create projects, and project coordinators too while the system setting
        /// "Coordinator Can Create Projects" is on.
        /// </summary>
        public bool CanCreateProjects(string userName)
        {
            var user = GetUserByUserName(userName);
            if (user == null)
            {
                return false;
            }
            return user.IsAdministrator
                || (user.IsProjectCoordinator && SystemSettingsHelper.GetBool(_databaseConnectionString, "Coordinator Can Create Projects", false));
        }
    }
}
