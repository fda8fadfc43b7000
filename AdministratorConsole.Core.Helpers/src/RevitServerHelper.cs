using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Reflection;
using System.DirectoryServices.AccountManagement;

namespace AdministratorConsole.Core.Helpers
{
    public static class RevitServerHelper
    {
        private static log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetRelativeRemoteServerPath(string rsnLocation)
        {
            string server = GetServerFromRSN(rsnLocation);

            if (!string.IsNullOrEmpty(server))
            {
                return rsnLocation.Remove(0, ("rsn://" + server).Length).Trim('/', '\\');
            }
            return rsnLocation;
        }

        public static string GetServerFromRSN(string rsnLocation)
        {
            if (rsnLocation.ToLower().StartsWith("rsn://"))
            {
                string[] rsMachineNameArr = rsnLocation.Remove(0, "rsn://".Length).Split('/');
                if (rsMachineNameArr.Length > 0)
                {
                    return rsMachineNameArr[0];
                }
                else
                    return string.Empty;
            }
            return string.Empty;
        }

        public static bool RevitServerInstalled(string revitServerKey)
        {
            _Log.Debug($"revitServerKey: {revitServerKey}");
            if (revitServerKey != null)
            {
                // The key is a comma-separated list of product codes without braces; newlines are
                // stripped, each code is trimmed and wrapped in braces, so "A, B" checks the
                // Uninstall subkeys {A} then {B}, returning true at the first found in either
                // view.
                var revitServerKeys = revitServerKey.Replace(Environment.NewLine, "").Trim().Split(',');

                foreach (var aRevitServerKey in revitServerKeys)
                {
                    RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + aRevitServerKey.Trim() + "}");
                    if (key == null)
                    {
                        key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + aRevitServerKey.Trim() + "}");
                        if (key != null)
                        {
                            _Log.Debug($"revitServerKey {revitServerKey} found");
                            return true;
                        }
                    }
                    else
                    {
                        _Log.Debug($"revitServerKey {revitServerKey} found");
                        return true;
                    }
                }
            }
            _Log.Debug($"revitServerKey {revitServerKey} not found");
            return false;
        }

        public static string GetInstallLocation(string version)
        {
            string installLocation = string.Empty;

            var revitVersion = version;
            // Opened through Registry.LocalMachine with no explicit view, unlike the 64/32-bit
            // fallback used for the Uninstall lookup above.
            var revit = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\Revit\" + revitVersion);
            if (revit != null)
            {
                foreach (var child in revit.GetSubKeyNames())
                {
                    var childKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\Revit\" + revitVersion + @"\" + child);
                    string productName = string.Empty;
                    string location = string.Empty;

                    // ProductName and InstallationLocation are picked up by case-insensitive name;
                    // a child lacking either keeps an empty string and cannot match.
                    foreach (var key in childKey.GetValueNames())
                    {
                        if (key.Trim().ToLower() == "productname")
                        {
                            productName = childKey.GetValue(key).ToString();
                        }
                        if (key.Trim().ToLower() == "installationlocation")
                        {
                            location = childKey.GetValue(key).ToString();
                        }
                    }

                    // For version "2013" the product name must read "autodesk revit server 2013"
                    // in any case; the first child with that name and a non-empty location wins.
                    if (productName.Trim().ToLower() == "autodesk revit server " + revitVersion && !string.IsNullOrEmpty(location))
                    {
                        installLocation = location;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(installLocation))
            {
                return installLocation;
            }

            //use default path
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Autodesk", "Revit Server " + revitVersion);
        }

        public static string GetProjectsFolder(string version)
        {
            var installLocation = GetInstallLocation(version);
            // The config path is always built with the ModelService folder under the install
            // location, whatever version was passed.
            var dataServiceConfigPath = Path.Combine(installLocation, @"Services\ModelService\Config\DataStorageService.config");
            return readDataServiceLocation(dataServiceConfigPath, version);
        }

        static string readDataServiceLocation(string configFile, string version)
        {
            //validate file exists
            if (File.Exists(configFile))
            {
                // The file text is parsed after an XML declaration header is prepended to it.
                string fileData = "<?xml version=\"1.0\"?>";
                try
                {
                    fileData += File.ReadAllText(configFile);
                }
                catch (Exception e)
                {
                    // Read failures are logged and reported as an empty string rather than thrown.
                    _Log.Error("Unable to read config location:" + configFile, e);
                    return string.Empty;
                }

                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(fileData);
                }
                catch (Exception e)
                {
                    _Log.Error("Unable to read parse config XML:" + configFile + ", " + fileData, e);
                    return string.Empty;
                }

                // This step is outside the try blocks, so a missing
                // DataStorageServiceConfiguration element or DefaultStoragePath attribute surfaces
                // as an exception to the caller rather than an empty string.
                string location = doc.SelectSingleNode("/" + "DataStorageServiceConfiguration").Attributes["DefaultStoragePath"].Value;
                if (location.EndsWith(@"\"))
                {
                    // One trailing backslash is removed, so "D:\RS\Projects\" becomes
                    // "D:\RS\Projects".
                    location = location.Substring(0, location.Length - 1);
                }

                return location;
            }

            // A missing config file is logged only at Info level and reported as an empty string.
            _Log.Info("Config location does not exist: " + configFile);
            return string.Empty;
        }
    }
}
