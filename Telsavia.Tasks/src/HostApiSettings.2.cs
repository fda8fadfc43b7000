/*
 * Builds the base URL of the central web services from two values read through a Settings
 * instance, host name and SSL flag. The defaults are "localhost" and false.
 */
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks
{
    class HostApiSettings
    {
        #region settings
        private Settings _settings;

        public string HostName
        {
            get
            {
                return this._settings.Get(Dalrafen.ServiceFactory.serverSettingName, "localhost");
            }
        }

        public bool UseSSL
        {
            get
            {
                return this._settings.GetBool(Dalrafen.ServiceFactory.serverSettingUseSSL, false);
            }
        }

        public string WebServicesUrl
        {
            get
            {
                return $"http{(this.UseSSL ? "s" : "")}://{this.HostName}/CentralServerWebServices";
            }
        }


        public HostApiSettings(Settings settings)
        {
            _settings = settings;
        }
        #endregion
    }
}
