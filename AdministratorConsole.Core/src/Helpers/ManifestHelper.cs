/*
 * Builds a dictionary holding this machine's name, the VPN network card's IP address and the
 * stored "ServerExternalIP" setting, then binary-serializes it into centralserver.bin under the
 * given path, replacing any earlier file. The method returns that file's path.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Reflection;

namespace AdministratorConsole.Core.Helpers
{
    public class ManifestHelper
    {
        static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        #region Static Methods
        public static string GenerateManifest(string databaseConnectionString, string certificateTempPath)
        {
            var manifest = new System.Collections.Generic.Dictionary<string, string>();
            manifest["Name"] = System.Environment.MachineName;
            manifest["VPNAddress"] = NetworkCardHelper.GetVpnNetworkCard().IpAddress;
            manifest["IPAddress"] = SystemSettingsHelper.GetSystemSetting(databaseConnectionString, "ServerExternalIP");

            //If a manifest already exists in this location then remove it
            if (System.IO.File.Exists(certificateTempPath.Replace(Environment.NewLine, "") + "centralserver.bin"))
            {
                System.IO.File.Delete(certificateTempPath.Replace(Environment.NewLine, "") + "centralserver.bin");
            }

            using (System.IO.FileStream fs = System.IO.File.Create(certificateTempPath.Replace(Environment.NewLine, "") + "centralserver.bin"))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                try
                {
                    bf.Serialize(fs, manifest);
                }
                catch (Exception ex)
                {
                    // Errors are only logged, so the path is still returned even if the file is
                    // empty or partly written.
                    _Log.Error("GenerateManifest()", ex);
                }
            } 

            return certificateTempPath.Replace(Environment.NewLine, "") + "centralserver.bin";
        }
        #endregion
    }
}
