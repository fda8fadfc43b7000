/*
 * Exposes the host name and SSL flag read from Settings on every access, defaulting to "localhost"
 * and false.
 */
namespace Telsavia.Tasks
{
    internal class HostApiSettings
    {
        Telsavia.Tasks.DataAccess.Settings _settings;
        public string HostName
        {
            get
            {
                return _settings.Get(Dalrafen.ServiceFactory.serverSettingName, "localhost");
            }
        }

        public bool UseSSL
        {
            get
            {
                return _settings.GetBool(Dalrafen.ServiceFactory.serverSettingUseSSL, false);
            }
        }

        public string WebServicesUrl
        {
            get
            {
                return "http" + (UseSSL ? "s" : "") + "://" + HostName + "/CentralServerWebServices";
            }
        }

        public HostApiSettings(Telsavia.Tasks.DataAccess.Settings settings)
        {
            _settings = settings;
        }
    }
}
