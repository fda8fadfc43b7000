using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The settings of the server folders tasks may browse.</summary>
    public class BrowseLocationsService
    {
        private readonly string _databaseConnectionString;

        public BrowseLocationsService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public BrowseLocationSetting GetBrowseLocationSetting(string name)
        {
            // A new repository is built for each lookup, so no state is kept between calls.
            return new BrowseLocationSettingDataRepository(_databaseConnectionString).Get(name);
        }
    }
}
