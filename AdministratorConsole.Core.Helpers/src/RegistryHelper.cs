/*
 * Reads settings from the local machine registry and falls back to fixed default paths or false
 * when a value is missing or the read throws. GetRegistryValue opens the subkey under HKLM, trying
 * the 64-bit view before the 32-bit one, and returns an empty string when the key or value is
 * absent. GetInstallLocation, GetIISRootFolder and GetFIPSEnabled each route through it, treat an
 * empty result as "not found", and log failures instead of rethrowing.
 */
using Microsoft.Win32;
using System;

namespace AdministratorConsole.Core.Helpers
{
    public class RegistryHelper
    {
        /// <summary>
        /// Logger named after the declaring type, shared by all static methods of the class.
        /// </summary>
        private static log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetInstallLocation()
        {
            //default to program files
            string installLocation =  @"C:\Program Files\VelbeDor Technologies\Dalrafen Central Administrator\";
            try
            {
                // An empty result means the key or the INSTALLDIR value is absent; that case is
                // logged and falls through to the hard-coded Program Files default below.
                var returnValue =  GetRegistryValue(@"SOFTWARE\VelbeDor_Technologies\Dalrafen_Central_Administrator", "INSTALLDIR");
                if(!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }
                else
                    _Log.Error( "Unable to retrieve the install location from registry");
            }
            catch (Exception e)
            {
                _Log.Error("An error occured while retrieving the Install Location from the Registry.", e);
            }
            return installLocation;
        }

        public static string GetIISRootFolder()
        {
            string iisRoot = @"C:\inetpub\wwwroot\";
            try
            {
                // Same pattern as GetInstallLocation: an empty or missing IISROOTFOLDER value, or
                // any exception, yields the default wwwroot path.
                var returnValue = GetRegistryValue(@"SOFTWARE\VelbeDor_Technologies\Dalrafen_Central_Administrator", "IISROOTFOLDER");
                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }
                else
                    _Log.Error("Unable to retrieve the iis root folder from registry");
            }
            catch (Exception e)
            {
                _Log.Error("An error occured while retrieving the iis root folder from the Registry.", e);
            }
            return iisRoot;
        }

        
        public static string GetRegistryValue(string subkey, string name)
        {
            // The 32-bit view is only tried when the subkey is absent from the 64-bit view, so a
            // subkey present in the 64-bit view but lacking the value returns empty without
            // checking the 32-bit view.
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(subkey);

            if (key == null)
            {
                key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey);
            }

            if (key != null)
            {
                foreach (string registryKey in key.GetValueNames())
                {
                    // The name match ignores case and surrounding spaces, so a requested name of
                    // "installdir" matches a stored "INSTALLDIR".
                    if (registryKey.Trim().ToLower() == name.Trim().ToLower())
                    {
                        // ToString turns non-string values into text, so a DWORD value of 1 comes
                        // back as "1"; GetFIPSEnabled depends on this.
                        return key.GetValue(name).ToString();
                    }
                }
                return string.Empty;
            }
            return string.Empty;
        }

        public static bool GetFIPSEnabled()
        {
            string fipsKey = @"System\CurrentControlSet\Control\Lsa\FIPSAlgorithmPolicy";
            try
            {
                var returnValue = GetRegistryValue(fipsKey, "Enabled");
                // A missing Enabled value is treated as FIPS disabled and logged only at Info
                // level.
                if (string.IsNullOrEmpty(returnValue))
                {
                    _Log.Info("Unable to parse fips key");
                    return false;
                }
                // Only the exact text "1" counts as enabled; a DWORD of 0 gives "0" and falls
                // through to false.
                if (returnValue == "1")
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                _Log.Error("Error attempting to retrieve registry: " + fipsKey, e);
            }
            return false;
        }
    }
}
