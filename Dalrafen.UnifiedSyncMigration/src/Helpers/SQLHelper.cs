/*
 * Finds the database connection string for the migration. It reads the IIS web root from the
 * registry, builds the path root\CentralAdministrator\web.config, loads that file as XML and
 * returns the connectionString attribute of the add element named SelvaTiaConnectionString. A
 * missing file throws FileNotFoundException and a missing entry throws MissingFieldException.
 */
using System;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using Dalrafen.UnifiedSyncMigration.Models;

namespace Dalrafen.UnifiedSyncMigration.Helpers
{
    public class SQLHelper
    {
        public static string FindConnectionString()
        {
            var webconfig = Path.Combine(lookupIISRoot(), "CentralAdministrator", "web.config");
            if (!File.Exists(webconfig))
            {
                throw new FileNotFoundException("The web.config file for Dalrafen is not found: " + webconfig);
            }

            var doc = new XmlDocument();
            doc.Load(webconfig);
            // The XPath matches only an add element directly under configuration/connectionStrings
            // with this exact name.
            var cs = doc.SelectSingleNode("/configuration/connectionStrings/add[@name='SelvaTiaConnectionString']");
            if (cs == null)
                throw new MissingFieldException("Unable to find SelvaTia Connection string entry in web config: " + webconfig);
            var conn = cs.Attributes["connectionString"].Value;
            Logger.WriteLine("Database Connection String found.");
            return conn;
        }

        /// <summary>
        /// Reads PathWWWRoot from HKLM\SOFTWARE\Microsoft\InetStp. Any failure is logged with its
        /// type and message and then rethrown unchanged.
        /// </summary>
        static string lookupIISRoot()
        {
            try
            {
                RegistryKey localKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
                ///Get the value of installPath 
                return localKey.GetValue("PathWWWRoot").ToString();
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Unable to get the IIS Root Folder..." + ex.GetType().Name + ": " + ex.Message);
                throw;
            }
        }
    }
}
