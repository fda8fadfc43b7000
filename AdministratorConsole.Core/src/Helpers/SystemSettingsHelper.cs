/*
 * Reads and updates rows of the SystemSettings table by name, opening a RevitDataContext for each
 * call. Get stores each setting it finds in a process-wide cache keyed by connection string and
 * name, but returns the cached copy only when the caller asks for it. The GetSystemSetting and
 * GetBool wrappers always read the database. Update writes the new value and then drops every
 * cache key ending in '|' plus the name, whatever its connection string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Reads and writes the SystemSettings table of the central database by setting name.
    /// </summary>
    public static class SystemSettingsHelper
    {
        /// <summary>
        /// Key example: connection 'cs' and setting 'Smtp Server' give 'cs|Smtp Server'. A setting
        /// that is not found is not cached, so a missing setting is queried on every call.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SystemSetting> _Cache = new ConcurrentDictionary<string, SystemSetting>();

        /// <summary>The setting of that name, or null. With useCache a setting read before is not read again.</summary>
        public static SystemSetting Get(string connectionString, string name, bool useCache)
        {
            var key = connectionString + "|" + name;
            if (useCache && _Cache.TryGetValue(key, out var cached))
            {
                return cached;
            }
            using (var context = new RevitDataContext(connectionString))
            {
                // If several rows share the name, one of them is taken, with no ordering to decide
                // which.
                var setting = context.SystemSettings.FirstOrDefault(s => s.Name == name);
                if (setting != null)
                {
                    // The cache is filled even when useCache is false, so a later cached read
                    // returns the value read most recently.
                    _Cache[key] = setting;
                }
                return setting;
            }
        }

        /// <summary>The value of the setting, or null when there is no such setting.</summary>
        public static string GetSystemSetting(string connectionString, string name)
        {
            return Get(connectionString, name, false)?.Value;
        }

        /// <summary>The value of the setting, or defaultValue when there is no such setting.</summary>
        public static string GetSystemSetting(string connectionString, string name, string defaultValue)
        {
            return GetSystemSetting(connectionString, name) ?? defaultValue;
        }

        public static string GetSystemSetting(string name)
        {
            return GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, name);
        }

        public static bool GetBool(string connectionString, string name, bool defaultValue)
        {
            var setting = Get(connectionString, name, false);
            // The setting's own GetBool decides how the stored text becomes true or false;
            // defaultValue applies only when the row is missing.
            return setting == null ? defaultValue : setting.GetBool();
        }

        public static bool GetSystemSettingBool(string connectionString, string name, bool defaultValue)
        {
            return GetBool(connectionString, name, defaultValue);
        }

        public static List<SystemSetting> GetAll(string connectionString)
        {
            using (var context = new RevitDataContext(connectionString))
            {
                return context.SystemSettings.OrderBy(s => s.SortOrder).ToList();
            }
        }

        /// <summary>The settings of the category of that name.</summary>
        public static List<SystemSetting> GetAll(string connectionString, string categoryName)
        {
            return GetCategorySystemSettings(connectionString, categoryName);
        }

        public static List<SystemSetting> GetCategorySystemSettings(string connectionString, string categoryName)
        {
            using (var context = new RevitDataContext(connectionString))
            {
                // A category's settings come back in SortOrder order, and an unknown category
                // gives an empty list.
                return context.SystemSettings.Where(s => s.SettingCategory.Name == categoryName).OrderBy(s => s.SortOrder).ToList();
            }
        }

        public static SettingCategory GetCategory(string connectionString, string categoryName)
        {
            using (var context = new RevitDataContext(connectionString))
            {
                return context.SettingCategories.FirstOrDefault(c => c.Name == categoryName);
            }
        }

        public static void Update(string connectionString, string name, string value)
        {
            using (var context = new RevitDataContext(connectionString))
            {
                // An unknown name throws ApplicationException; no row is inserted.
                var setting = context.SystemSettings.FirstOrDefault(s => s.Name == name);
                if (setting == null)
                {
                    throw new ApplicationException("The System Setting is not found: " + name);
                }
                setting.Value = value;
                context.SubmitChanges();
            }
            // The cache is cleared only after SubmitChanges succeeds, so a failed save leaves the
            // cached values as they were.
            foreach (var key in _Cache.Keys.Where(k => k.EndsWith("|" + name)).ToList())
            {
                _Cache.TryRemove(key, out _);
            }
        }

        /// <summary>
        /// Checks a value against a setting's data type; returns the message to show, or an empty
        /// string when the value fits.
        /// </summary>
        public static string ValidateSetting(string dataType, string value)
        {
            // The data type is trimmed and matched ignoring case, and an unknown or null type
            // accepts any value. Example: ('Integer', '4.5') returns 'The value must be a whole
            // number'.
            switch ((dataType ?? string.Empty).Trim().ToLower())
            {
                case "bool":
                case "boolean":
                    return bool.TryParse(value, out _) ? string.Empty : "The value must be true or false";
                case "int":
                case "integer":
                case "number":
                    return int.TryParse(value, out _) ? string.Empty : "The value must be a whole number";
                case "decimal":
                case "double":
                    // double.TryParse reads the value with the current culture's separators.
                    return double.TryParse(value, out _) ? string.Empty : "The value must be a number";
                default:
                    return string.Empty;
            }
        }

        /// <summary>Decrypts a value that was stored encrypted (a stored password).</summary>
        public static string DecryptValue(string value)
        {
            // A null or empty value is returned as it is, without decryption.
            return string.IsNullOrEmpty(value) ? value : SecurityHelper.DecryptPassword(value);
        }
    }
}
