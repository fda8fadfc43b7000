using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Services;

namespace CentralServerWebServices.Helpers
{
    /// <summary>
    /// Builds core services against the configured database connection string.
    /// </summary>
    public static class CoreHelper
    {
        /// <summary>
        /// Gets an instance of UserService class
        /// </summary>
        /// <returns>UserService instance</returns>
        public static UserService GetUserServiceInstance()
        {
            return new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
        }
    }
}
