using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Telsavia.Tasks
{
    /// <summary>
    /// General license handle utilities (although, could be telsavia specific utilities)
    /// Assumptions about system files... assumes local file system access...
    /// </summary>
    internal class LicenseUtils
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Assumes the C:\inetpub\wwwroot is not moved and will continue to be c:\
        /// </summary>
        /// <returns></returns>
        public static string getLicenseType()
        {
            var settingsFile = Path.Combine("C:\\inetpub\\wwwroot\\CentralAdministrator", "web.config");

            if (!File.Exists(settingsFile))
            {
                log.Info("Unable to find expected web.config: " + settingsFile);
                return String.Empty;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(settingsFile); //optimize / cache?
            // XPath matching is case-sensitive, so element and attribute names must match the file
            // exactly.
            var node = doc.SelectSingleNode("/configuration/applicationSettings/AdministratorConsole.Properties.Settings/setting[@name='LicenseType']/value");
            if (node == null)
            {
                log.Info("Unable to find expected LicenseType entry in web.config");
                return String.Empty;
            }
            return node.InnerText;
        }
    }
}
