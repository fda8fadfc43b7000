using log4net;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Telsavia.Tasks
{
    internal class LicenseUtils
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads the LicenseType setting from a fixed web.config path, returning an empty string if
        /// the file or setting is missing. Load still throws on unreadable or malformed XML.
        /// </summary>
        public static string getLicenseType()
        {
            string webConfigFile = Path.Combine(@"C:\inetpub\wwwroot\CentralAdministrator", "web.config");
            if (!File.Exists(webConfigFile))
            {
                log.Info("Unable to find expected web.config: " + webConfigFile);
                // let the server manage any actual access exception or violation at this early juncture.
                return string.Empty;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(webConfigFile);

            const string licenseType = "LicenseType";
            var node = xmlDoc.SelectSingleNode(
                "/configuration/applicationSettings/AdministratorConsole.Properties.Settings/setting[@name='" + licenseType + "']/value");

            if (node == null)
            {
                log.Info("Unable to find expected " + licenseType + " entry in web.config");
                // let the server manage any actual access exception or violation at this early juncture.
                return string.Empty;
            }

            return node.InnerText;
        }
    }
}
