/*
 * Answers questions about the local Revit Server install for the 2012 and 2013 values of
 * RSVersionEnum: whether it is installed, where project data and cache live, and whether this
 * machine is a host or an accelerator. Paths are built from the Program Files folder plus a
 * per-version folder, and storage locations are read from the DefaultStoragePath attribute of a
 * DataStorageService.config whose subfolder differs by version and role. Roles come from
 * environment variables instead of the registry. Any other enum value makes the helpers throw
 * ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Helpers
{
    public static class RevitServerInfo
    {
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static bool IsRevitServerInstalled(RSVersionEnum version)
        {
            // getProgramFolder throws ApplicationException for unsupported versions before any
            // disk check happens.
            var programFolder = getProgramFolder(version);
            if (!Directory.Exists(programFolder))
            {
                _Log.Info("The program folder for version " + version.ToString() + ": " + programFolder + " does not exist.");
                return false;
            }

            // Installed means both the program folder and the version's data service config file
            // exist on disk.
            var dataServiceConfig = getDataServiceConfigFile(version);
            
            if (File.Exists(dataServiceConfig))
            {
                return true;
            }

            _Log.Info("The DataServiceConfig File for version " + version.ToString() + ": " + dataServiceConfig + " does not exist.");
            return false;
        }

        public static string GetRevitServerProjectsLocation(RSVersionEnum version)
        {
            // No existence checks happen on this path, so a missing config file lets
            // File.ReadAllText throw to the caller.
            return getProjectsFolder(version);
        }

        public static string GetRevitServerCacheLocation(RSVersionEnum version)
        {
            var programFolder = getProgramFolder(version);
            if (!Directory.Exists(programFolder))
            {
                _Log.Info("The program folder for version " + version.ToString() + ": " + programFolder + " does not exist.");
                // Returns null rather than an empty string when the folder or config file is
                // absent, so callers need a null check.
                return null;
            }

            var localServiceConfig = getLocalServiceConfigFile(version);

            if (!File.Exists(localServiceConfig))
            {
                _Log.Info("The LocalServiceConfig File for version " + version.ToString() + ": " + localServiceConfig + " does not exist.");
                return null;
            }

            // The cache path uses the LocalService config but the same DefaultStoragePath
            // attribute as the projects location.
            return readDataServiceLocation(localServiceConfig, version);
        }

        public static bool IsThisAHost(RSVersionEnum version)
        {
            switch (version)
            {
                case RSVersionEnum.Revit2012Server:
                    // For 2012 the machine is the host when REVIT2012CENTRALSERVER equals the
                    // machine name, ignoring case; if the variable is unset,
                    // GetEnvironmentVariable returns null and ToLower throws
                    // NullReferenceException.
                    string host = Environment.GetEnvironmentVariable("REVIT2012CENTRALSERVER").ToLower();
                    return host == Environment.MachineName.ToLower();

                case RSVersionEnum.Revit2013Server:
                    // For 2013 RSROLE2013 is a comma-separated role list, so "Host,Accelerator"
                    // gives ["host","accelerator"]; entries are not trimmed, so "host,
                    // accelerator" makes the second role " accelerator", which does not match.
                    var roles = new List<string>(Environment.GetEnvironmentVariable("RSROLE2013").ToLower().Split(','));
                    return roles.Contains("host");

                default:
                    throw new ApplicationException("Unexpected RS Version enum? " + version.ToString());
            }
        }

        public static bool IsThisAnAccelerator(RSVersionEnum version)
        {
            switch (version)
            {
                case RSVersionEnum.Revit2012Server:
                    string host = Environment.GetEnvironmentVariable("REVIT2012CENTRALSERVER").ToLower();
                    // For 2012 every machine that is not the central server counts as an
                    // accelerator, the exact opposite of IsThisAHost; for 2013 both roles can be
                    // true at once.
                    return host != Environment.MachineName.ToLower();

                case RSVersionEnum.Revit2013Server:
                    var roles = new List<string>(Environment.GetEnvironmentVariable("RSROLE2013").ToLower().Split(','));
                    return roles.Contains("accelerator");

                default:
                    throw new ApplicationException("Unexpected RS Version enum? " + version.ToString());
            }
        }

        #region Helpers

        private static string getProgramFolder(RSVersionEnum version)
        {
            string program_folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            switch (version)
            {
                case RSVersionEnum.Revit2012Server:
                    program_folder = Path.Combine(program_folder, "Autodesk", "Revit Server 2012");
                    break;
                case RSVersionEnum.Revit2013Server:
                    program_folder = Path.Combine(program_folder, "Autodesk", "Revit Server 2013");
                    break;
                default:
                    throw new ApplicationException("Unexpected RS Version enum? " + version.ToString());
            }

            return program_folder;
        }

        private static string getProjectsFolder(RSVersionEnum version)
        {
            // The switch only validates the version; both supported cases fall through to the
            // shared read below.
            switch (version)
            {
                case RSVersionEnum.Revit2012Server:
                    break;
                case RSVersionEnum.Revit2013Server:
                    break;
                default:
                    throw new ApplicationException("Unexpected RS Version Enum: " + version.ToString());
            }
            
            return readDataServiceLocation(getDataServiceConfigFile(version), version);
        }
        
        private static string readDataServiceLocation(string configFile, RSVersionEnum version)
        {
            // Exceptions from reading or parsing the file, or from a missing element or attribute,
            // propagate to the caller.
            var fileData = File.ReadAllText(configFile);
            // An XML declaration is prepended before the text is parsed.
            fileData = "<?xml version=\"1.0\"?>" + fileData;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(fileData);
            string location = doc.SelectSingleNode("/" + "DataStorageServiceConfiguration").Attributes["DefaultStoragePath"].Value;
            // Strips one trailing backslash, so "D:\RS\Projects\" becomes "D:\RS\Projects".
            if (location.EndsWith(@"\"))
            {
                location = location.Substring(0, location.Length - 1);
            }

            return location;
        }

        private static string getDataServiceConfigFile(RSVersionEnum version)
        {
            var programFolder = getProgramFolder(version);
            switch (version)
            {
                case RSVersionEnum.Revit2012Server:
                    // The 2012 layout keeps its storage config under DataService, while 2013 uses
                    // ModelService.
                    return Path.Combine(programFolder, @"Services\DataService\Config\DataStorageService.config");
                case RSVersionEnum.Revit2013Server:
                    return Path.Combine(programFolder, @"Services\ModelService\Config\DataStorageService.config");
                default:
                    throw new ApplicationException("Unexpected RS Version Enum: " + version.ToString());
            }
        }

        private static string getLocalServiceConfigFile(RSVersionEnum version)
        {
            // Same relative path for both versions, though getProgramFolder still throws for any
            // other enum value.
            return Path.Combine(getProgramFolder(version), @"Services\LocalService\Config\DataStorageService.config");
        }

        #endregion
    }
}
