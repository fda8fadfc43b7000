/*
 * Caches the SystemSettings table in a list loaded at construction and answers typed lookups by
 * case-insensitive name from that cache, falling back to a default the caller supplies. ReRead
 * reloads the cache. SetInt writes straight to the database without touching the cache, so the new
 * value is seen only after ReRead. A missing name is added to the cache with Id -1 and the default
 * as its value, so later lookups return that value without a new warning. Values with an aes or
 * sha256 prefix are decrypted through EncryptionHelper before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using log4net;
using Dalrafen.IProjectMonitor;
using Dalrafen.Tasks.Helpers;
using Telsavia.Tasks.Models;

namespace Telsavia.Tasks.DataAccess
{
    public class Settings
    {
        private List<SystemSetting> _settings;
        private readonly string _connStr = string.Empty;

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Settings(string connString, bool printStartup = false)
        {
            _connStr = connString;
            // Loads every row once, and a connection or query failure throws out of the
            // constructor; printStartup then logs the list with sensitive-looking names masked.
            using (TaskDataClassesDataContext dx = new TaskDataClassesDataContext(connString))
            {
                _settings = dx.SystemSettings.ToList();
            }

            if (printStartup)
            {
                // Print
                printSettings();
            }
        }

        public void SetInt(string keyName, int newValue)
        {
            // With no connection string, as in the test constructor, the write is skipped with a
            // warning.
            if ( string.IsNullOrEmpty(_connStr))
            {
                _log.Warn($"An empty connection string occurred when saving setting {keyName}!");
                return;
            }

            try
            {
                using (TaskDataClassesDataContext dx = new TaskDataClassesDataContext(_connStr))
                {
                    // Updates only the database row and never inserts one, so an unknown name is
                    // only warned about. SingleOrDefault throws if two names match regardless of
                    // case, and the catch below logs that like any other failure.
                    SystemSetting result = dx.SystemSettings.SingleOrDefault(s => s.Name.ToUpper() == keyName.ToUpper());
                    if (result == null)
                    {
                        _log.Warn("There is no setting that matches the requested setting: " + keyName );
                    }
                    else
                    {
                        result.Value = newValue.ToString();

                        dx.SubmitChanges();
                    }

                }
            }
            catch (Exception ex)
            {
                _log.Warn($"An exception occurred when saving setting {keyName}!", ex );
            }
        }

        /// <summary>
        /// Only used from UnitTestControllers
        /// Setup the strings from a KeyValue list so we can do testing
        /// </summary>
        /// <param name="keywordValuePairs"></param>
        public Settings(string[] keywordValuePairs)
        {
            _settings = new List<SystemSetting>();
            // Entries are read as name, value, name, value; an odd-length array throws on the last
            // i + 1. _connStr stays empty, so ReRead does nothing and SetInt and
            // GetSettingsCategories return early.
            for (int i = 0; i < keywordValuePairs.Length; i += 2)
            {
                _settings.Add(new SystemSetting { Name = keywordValuePairs[i], Value = keywordValuePairs[i + 1] });
            }
            
        }

        public void ReRead()
        {
            // Replaces the whole cache, which drops entries that Get and GetInt added for missing
            // names, and then logs the new list.
            if (_connStr != string.Empty)
            {
                using (TaskDataClassesDataContext dx = new TaskDataClassesDataContext(_connStr))
                {
                    _settings = dx.SystemSettings.ToList< SystemSetting >();
                }

                printSettings();
            }
        }

        public string Get( string keyName, string defaultValue )
        {
            // Matching ignores case, so "smtp server" finds "Smtp Server". Two cached names
            // differing only in case make SingleOrDefault throw.
            var result = _settings.SingleOrDefault(s => s.Name.ToUpper() == keyName.ToUpper());
            if (result == null)
            {
                _log.Warn("There is no setting that matches the requested setting: " + keyName + ". Using default: " + defaultValue);
                // Add this setting if it doesn't exist, to the local instance.
                _settings.Add(new SystemSetting { Id = -1, Name = keyName, Value = defaultValue.ToString() });
                return defaultValue;
            }

            // Only names containing "password" go through unEncrypt; any other value is returned
            // exactly as stored, even if it has an encryption prefix.
            if (keyName.ToLower().Contains("password"))
                return unEncrypt(result.Value);
            
            return result.Value;
        }

        public int GetInt(string keyName, int defaultValue)
        {
            var result = _settings.SingleOrDefault(s => s.Name.ToUpper() == keyName.ToUpper());
            if (result == null)
            {
                _log.Warn("There is no setting that matches the requested setting: " + keyName + ". Using default: " + defaultValue.ToString());
                // Add this setting if it doesn't exist, to the local instance.
                _settings.Add(new SystemSetting { Id = -1, Name = keyName, Value = defaultValue.ToString() });
                return defaultValue;
            }

            int result2 = -1;
            // "30" returns 30, while "30s" or an empty value fails TryParse and returns the
            // default, leaving the cached entry unchanged.
            if (int.TryParse(result.Value, out result2))
            {
                return result2;
            }
            else
            {
                _log.Warn("The setting " + keyName + " was supposed to be an integer, but we were unable to parse: " + result.Value + " using default instead: " + defaultValue.ToString());
                return defaultValue;
            }
        }

        public List<SettingValues> GetSettingsCategories( List<string> categories)
        {
            {
                // Returns null here, and also after any exception below, while a category with no
                // settings gives an empty list.
                if (string.IsNullOrEmpty(_connStr))
                {
                    _log.Info("No connection string in GetSettingsCategories.");
                    return null;
                }

                List<SettingValues> result = null;

                try
                {
                    using (TaskDataClassesDataContext dx = new TaskDataClassesDataContext(_connStr))
                    {
                        // Get the plugin monitoring categories from the Message Queue
                        List<SettingCategory> cats = dx.SettingCategories.Where(x => categories.Contains(x.Name.ToUpper())).ToList();
                        if (cats == null || cats.Count <= 0)
                        {
                            // Finding no category is thrown inside the try, so it ends up logged
                            // as an error and null is returned.
                            throw new System.NullReferenceException("No valid categories were found.");
                        }

                        // Settings come from the cache, not the database, and are joined on
                        // CategoryId; every value goes through unEncrypt whatever its name.
                        result = (from i in _settings
                                  join m in cats on i.CategoryId equals m.Id
                                  select new SettingValues(i.Name, unEncrypt( i.Value ), i.DataType, m.Name)).ToList();
                    }

                    if (result == null)
                    {
                        _log.Info("No settings found for category list: " + categories.ToString());
                    }

                }
                catch (Exception eSelect)
                {
                    _log.Error("Exception finding settings needed by plugin monitoring.", eSelect);
                }

                return result;
            }
        }

        internal string unEncrypt(string value)
        {
            // The prefix is matched regardless of case and stripped before decrypting, so
            // "AES|||xyz" passes "xyz" to DecryptAES; any other value is returned unchanged.
            if (value.StartsWith("aes|||", StringComparison.OrdinalIgnoreCase))
            {
                return EncryptionHelper.DecryptAES(value.Substring("aes|||".Length), "PASSPHRASE_PLACEHOLDER");
            }

            if (value.StartsWith("sha256|||", StringComparison.OrdinalIgnoreCase))
            {
                return EncryptionHelper.DecryptSHA256(value.Substring("sha256|||".Length), "PASSPHRASE_PLACEHOLDER", true);
            }

            return value;
        }




        public bool GetBool(string keyName, bool defaultValue)
        {
            string val = Get(keyName, defaultValue.ToString());
            // Accepts true/false and yes/no in any case: "Yes" gives true, while "1" gives the
            // default with a warning. A missing key is cached as defaultValue.ToString(), "True"
            // or "False", which parses back to the same value.
            if (val.ToUpper() == true.ToString().ToUpper())
            {
                return true;
            }

            if (val.ToUpper() == false.ToString().ToUpper())
            {
                return false;
            }

            if (val.ToUpper() == "YES")
            {
                return true;
            }

            if (val.ToUpper() == "NO")
            {
                return false;
            }

            _log.Warn("The setting " + keyName + " is supposed to be a Yes/No setting, but the value was: " + val + " using " + defaultValue.ToString() + " instead.");
            return defaultValue;

        }

        private void printSettings()
        {
            _log.Info("System Settings:");
            foreach (var setting in _settings.OrderBy(s =>s.Name))
            {
                bool masked = false;
                // Masks any value whose name contains "pass", "secret" or "saml" in any case;
                // every other value is logged as stored.
                if (setting.Name.ToLower().Contains("pass") || setting.Name.ToLower().Contains("secret") || setting.Name.ToLower().Contains("saml"))
                {
                    masked = true;
                }

                _log.Info("   " + setting.Name + " = " + (masked ? "*********" : setting.Value ) );

            }
        }

        internal string GetProjectTemplate()
        {
            var val = Get("Project Template", "");
            // "none", in any case and with surrounding spaces, means no template and maps to an
            // empty string; a missing key also gives an empty string through the default.
            if (val.Trim().ToLower() == "none")
            {
                return "";
            }

            return val;

        }

        /// <summary>
        /// Returns true only when all three SMTP settings still look like their built-in defaults:
        /// the server is empty or contains the default domain, the from address equals the default
        /// after lowercasing, and the user is empty or equals the default. Missing keys count as
        /// defaults because Get returns them.
        /// </summary>
        internal bool isDalrafenInternalServer()
        {
            var smtpServer = Get("Smtp Server", "smtp.vendor.example").ToLower().Trim();
            var smtpUser = Get("Smtp User", "dalrafen@vendor.example").ToLower().Trim();
            if (string.IsNullOrEmpty(smtpServer) || smtpServer.Contains("vendor.example"))
            {
                if (Get("Smtp From Email", "dalrafen@vendor.example").ToLower() == "dalrafen@vendor.example")
                {
                    if ( string.IsNullOrEmpty(smtpUser) || smtpUser == "dalrafen@vendor.example" )
                    {
                        // Dalrafen internal server!
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
