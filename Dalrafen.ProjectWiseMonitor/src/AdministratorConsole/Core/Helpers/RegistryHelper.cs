/*
 * Reads one value from a key under HKEY_LOCAL_MACHINE as a string, looking in the 64-bit registry
 * view first and then in the 32-bit view. Returns an empty string when neither view has the subkey
 * or the subkey has no matching value.
 */
using log4net;
using System.Reflection;

using Microsoft.Win32;

namespace AdministratorConsole.Core.Helpers
{
    public class RegistryHelper
    {
        private static ILog _Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);


        public static string GetRegistryValue(string subkey, string name)
        {
            RegistryKey key;
            // OpenSubKey returns null when the subkey is absent, and that null is what triggers
            // the 32-bit fallback below.
            key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(subkey);

            if (key == null)
            {
                key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey);
            }

            if (key != null)
            {
                var valueNames = key.GetValueNames();
                foreach (var value in valueNames)
                {
                    // Matching ignores case and leading or trailing spaces on both names.
                    if (value.Trim().ToLower() == name.Trim().ToLower())
                    {
                        return key.GetValue(name).ToString();
                    }
                }
                return string.Empty;
            }
            return string.Empty;
        }
    }
}
