/*
 * Lists the project plug-ins held in the main database. GetAllProjectPlugins hands the call
 * straight to a ProjectPluginDataRepository, which it makes on each call from the connection
 * string the constructor was given.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The plug-ins projects can use (Aconex, ...).</summary>
    public class ProjectPluginService
    {
        private readonly string _databaseConnectionString;

        public ProjectPluginService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<ProjectPlugin> GetAllProjectPlugins()
        {
            return new ProjectPluginDataRepository(_databaseConnectionString).GetAll();
        }
    }
}
