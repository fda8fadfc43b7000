using System.Data.Linq;
using System.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The access keys that open the reporting (OData) feeds to people outside.</summary>
    public class ExternalAccessKeyService
    {
        private readonly string _databaseConnectionString;

        public ExternalAccessKeyService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        /// <summary>The key of that value with its user, or null.</summary>
        public ExternalAccessKey GetExternalAccessKey(string accessKey)
        {
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                var options = new DataLoadOptions();
                options.LoadWith<ExternalAccessKey>(k => k.RevitUser);
                context.LoadOptions = options;
                return context.ExternalAccessKeys.FirstOrDefault(k => k.AccessKey == accessKey);
            }
        }

        /// <summary>
        /// The address of the key's feed on the reporting site: "{site}/{key}/admin" for the
        /// Dalrafen database, "{site}/{key}/project" for a project's.
        /// </summary>
        public static string GetExternalLink(ExternalAccessKey externalAccessKey)
        {
            var connectionString = DatabaseConnectionStrings.DatabaseConnectionString;
            var site = ServerHelper.GetODataURL(SystemSettingsHelper.Get(connectionString, "Use SSL", true), SystemSettingsHelper.Get(connectionString, "Server Public Name", true));
            var route = externalAccessKey.ResourceName == "DalrafenDatabase" ? "admin" : "project";
            return site + "/" + externalAccessKey.AccessKey + "/" + route;
        }
    }
}
