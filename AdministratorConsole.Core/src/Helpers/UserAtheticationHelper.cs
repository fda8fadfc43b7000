/*
 * Fetches a user by internal id via a repository on the given connection string and, on login,
 * records the login date.
 */
using System.DirectoryServices;

using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.DataAccess.Classes;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Helpers
{
    public static class UserAtheticationHelper
    {
        public static RevitUser GetRevitUser(bool islogin, string userId, string databaseConnectionString)
        {
            IRevitUserDataRepository revitUserDataRepo = new RevitUserDataRepository(databaseConnectionString);
            RevitUser revitUser = revitUserDataRepo.GetUserByInternalId(userId);

            // Missing users return null with no update; the date changes only when the user is
            // found and islogin is true.
            if (revitUser != null && islogin)
            {
                revitUserDataRepo.UpdateDateLastLoggedIn(revitUser.Id);
            }
            return revitUser;
        }
    }
}
