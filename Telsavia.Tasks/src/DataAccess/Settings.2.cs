using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Dalrafen.IProjectMonitor;
using Dalrafen.Tasks.Helpers;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
    /// <summary>
    /// The Settings class contains routines for querying settings from the database.
    /// </summary>
    public class Settings
    {
        #region Parameters

        static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Snapshot of the settings table, loaded at construction and replaced only by ReRead.
        /// Missing keys read through Get or GetInt are added here with Id -1.
        /// </summary>
        List<SystemSetting> _settings;
	    readonly string _connStr = string.Empty;

		#endregion

		#region Constructors
        /// <summary>
        /// The basic constructor.  This is the same as the simple constructor with a 
        /// single exception: <paramref name="printStartup"/>.
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="printStartup"></param>
		public Settings(string connString, bool printStartup = false)
		{
			_connStr = connString;
            using (var setout = new TaskDataClassesDataContext(connString))
            {
                _settings = setout.SystemSettings.ToList();
            }

		    if (printStartup)
		        printSettings();
		}


		/// <summary>
		/// SetInt will set the integer value that is identified by keyName to the value of newValue.
		/// </summary>
		/// <param name="keyName"></param>
		/// <param name="newValue"></param>
		public void SetInt(string keyName, int newValue)
		{
			// Settings built from keyword pairs have an empty connection string, so writes are
			// only logged. Writes go straight to the database and do not update the cached list.
			if (string.IsNullOrEmpty(_connStr))
			{
				_log.Warn(string.Format("An empty connection string occurred when saving setting {0}!", keyName));
			}
			else
			{
				try
				{
					using (var setout = new TaskDataClassesDataContext(_connStr))
					{
						// Names are compared case-insensitively; SingleOrDefault throws if two
						// names differ only by case, and that error lands in the catch.
						var setting = setout.SystemSettings.SingleOrDefault(s => s.Name.ToUpper() == keyName.ToUpper());
						if (setting == null)
						{
							_log.Warn("There is no setting that matches the requested setting: " + keyName);
						}
						else
						{
							setting.Value = newValue.ToString();
							setout.SubmitChanges();
						}
					}
				}
				catch (Exception ex)
				{
					_log.Warn(string.Format("An exception occurred when saving setting {0}!", keyName), ex);
					return;
				}
			}
		}

		#endregion

		/// <summary>
		/// This constructor generates a set of settings directly from a flat list of keyword-value pairs.
		/// </summary>
		/// <param name="keywordValuePairs">A string array that contains keyword - value pairs.  
		/// Example: keywordValuePairs = { "NumberOfThreads", "30", "AutoStart", "No" }</param>
		public Settings(string[] keywordValuePairs)
		{
			_settings = new List<SystemSetting>();

			// Expects an even length; an odd count makes the last key read past the array and
			// throw.
			for (int i = 0; i < keywordValuePairs.Length; i += 2)
				_settings.Add(new SystemSetting() { Name = keywordValuePairs[i], Value = keywordValuePairs[i + 1] });
		}

		/// <summary>
		/// This routine causes the settings to be reread from the database.
		/// </summary>
		public void ReRead()
		{
			// Reread is skipped for settings built from keyword pairs, because their connection
			// string is empty.
			if (_connStr != String.Empty)
			{
				using (var setout = new TaskDataClassesDataContext(_connStr))
				{
					_settings = setout.SystemSettings.ToList();
				}
                printSettings();
            }
		}
		/// <summary>
		/// Get will extract a stored setting value that matches the keyName and return it as a string type.
		/// </summary>
		/// <param name="keyName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public string Get(string keyName, string defaultValue)
		{
			// A missing key caches its default, so later reads of that key return the default
			// without another warning.
			var setting = _settings.SingleOrDefault((v) => v.Name.ToUpper() == keyName.ToUpper());
		    if (setting == null)
		    {
		        _log.Warn("There is no setting that matches the requested setting: " + keyName + ". Using default: " + defaultValue);
                _settings.Add(new SystemSetting() { Id = -1, Name = keyName, Value = defaultValue.ToString() });
		        return defaultValue;
		    }

            // Only keys containing "password" are decrypted; values without a known prefix come
            // back unchanged.
            if (keyName.ToLower().Contains("password"))
                return unEncrypt(setting.Value);

            return setting.Value;
		}

		/// <summary>
		/// GetInt will extract a stored setting value that matches the keyName and return it as an integer type.
		/// </summary>
		/// <param name="keyName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public int GetInt(string keyName, int defaultValue)
		{
		    int idefault;
		    var setting = _settings.SingleOrDefault(v => v.Name.ToUpper() == keyName.ToUpper());
		    if (setting == null)
		    {
		        _log.Warn("There is no setting that matches the requested setting: " + keyName + ". Using default: " + defaultValue.ToString());
		        _settings.Add(new SystemSetting() { Id = -1, Name = keyName, Value = defaultValue.ToString() });
		        return defaultValue;
		    }

		    // Values that fail to parse are not cached as the default, so each call warns again.
		    if (Int32.TryParse(setting.Value, out idefault))
		        return idefault;

		    _log.Warn("The setting " + keyName + " was supposed to be an integer, but we were unable to parse: " + setting.Value + " using default instead: " + defaultValue.ToString());
		    return defaultValue;
		}

        /// <summary>
        /// This method returns the settings related to a set of categories.
        /// This is used to provide the settings to each of the 'plug-ins' to the monitoring.
        /// </summary>
        /// <param name="categories"></param>
        /// <returns></returns>
	    public List<SettingValues> GetSettingsCategories(List<string> categories)
	    {
	        if (string.IsNullOrEmpty(_connStr))
	        {
	            _log.Info("No connection string in GetSettingsCategories.");
	            return null;
	        }

	        List<SettingValues> svList = null;

	        try
	        {
	            using (var setout = new TaskDataClassesDataContext(_connStr))
	            {
	                // Matches against upper-cased category names, so the caller must pass the list
	                // upper case.
	                var cats = setout.SettingCategories.Where(x => categories.Contains(x.Name.ToUpper())).ToList();
	                if (cats == null || cats.Count <= 0)
	                {
	                    // Thrown on purpose so the catch logs it; the method then returns null.
	                    throw new NullReferenceException("No valid categories were found.");
	                }

	                // Joins the cached settings, not a fresh read. Every value goes through
	                // unEncrypt, whatever the key name.
	                svList = _settings.Join(cats, y => y.CategoryId, z => z.Id, (i, m) => new SettingValues(i.Name, unEncrypt(i.Value), i.DataType, m.Name)).ToList();
	            }
	            if(svList == null)
	            {
	                _log.Info("No settings found for category list: " + categories.ToString());
	            }
	        }
	        catch (Exception e)
	        {
	            _log.Error("Exception finding settings needed by plugin monitoring.", e);
	        }

	        return svList;
	    }

        // ReSharper disable once MemberCanBeMadeStatic.Global

        /// <summary>
        /// This method uses 'aesEncryption' helper routines to decrypt the stored encrypted settings.
        /// Routine checks for the prefix for different types of encryption and processes accordingly.
        /// </summary>
        /// <param name="value">Encrypted value</param>
        /// <returns>Decrypted string value</returns>
        internal string unEncrypt(string value)
	    {
            // The prefix picks the algorithm and is stripped before decryption; the prefix match
            // ignores case.
            if (value.StartsWith("aes|||", StringComparison.OrdinalIgnoreCase))
            {
                return EncryptionHelper.DecryptAES(value.Substring("aes|||".Length), "ENCRYPTION_KEY_PLACEHOLDER");
            }
            if (value.StartsWith("sha256|||", StringComparison.OrdinalIgnoreCase))
            {
                return EncryptionHelper.DecryptSHA256(value.Substring("sha256|||".Length), "ENCRYPTION_KEY_PLACEHOLDER", true);
            }

            //assumes that these must not be encrypted. If so, it will still return the currents setting.
            return value;
        }

		/// <summary>
		/// GetBool will extract a stored setting value that matches the keyName and return it as a boolean type.
		/// </summary>
		/// <param name="keyName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public bool GetBool(string keyName, bool defaultValue)
		{
			var settingValue = Get(keyName, defaultValue.ToString());

			// Accepts "true", "false", "yes" and "no" in any case; anything else logs a warning
			// and returns the default.
			if (settingValue.ToUpper() == true.ToString().ToUpper()) return true;
			if (settingValue.ToUpper() == false.ToString().ToUpper()) return false;
			if (settingValue.ToUpper() == "YES") return true;
			if (settingValue.ToUpper() == "NO") return false;

			_log.Warn("The setting " + keyName + " is supposed to be a Yes/No setting, but the value was: " + settingValue + " using " + defaultValue.ToString() + " instead.");
			return defaultValue;
		}

        private void printSettings()
	    {
	        bool isSecretSetting;

	        _log.Info("System Settings:");
	        foreach (var value in _settings.OrderBy(s=>s.Name))
	        {
	            isSecretSetting = false;
	            // Names containing "pass", "secret" or "saml" are masked in the log and debugger
	            // output.
	            if(value.Name.ToLower().Contains("pass") || 
	                value.Name.ToLower().Contains("secret") || 
	                value.Name.ToLower().Contains("saml") )
	                isSecretSetting = true;

                _log.Info("   " + value.Name + " = " + (isSecretSetting? "*********": value.Value));
	            if (Debugger.IsAttached)
	                Debug.WriteLine(value.Name + " = " + (isSecretSetting ? "*********" : value.Value));
	        }
	    }

	    /// <summary>
        /// Routine to deal with project template none value acts the same as blank
        /// </summary>
        /// <returns>Project Template setting of blank if it's set to 'none'</returns>
        internal string GetProjectTemplate()
	    {
	        // A missing setting reads as empty; "none" in any case or with surrounding spaces also
	        // becomes empty.
	        var setting = Get("Project Template", "");
	        if (setting.Trim().ToLower() == "none")
	        {
	            return "";
	        }

	        return setting;
	    }
    }
}
