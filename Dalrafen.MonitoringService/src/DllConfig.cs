using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Globalization;
using System.Linq;

namespace Telsavia
{
    /// <summary>
    /// Deprecated class for backwards compatibility
    /// </summary>
    public class DllConfig
    {
        /// <summary>
        /// Create a Stand Alone (environment specific) DLL config instance 
        /// </summary>
        /// <param name="filename">Full path to the Configuration File</param>
        /// <returns>A DllConfigInstance object that will look for any values in the Configuration File specified.</returns>
        public static DllConfigInstance CreateInstance(string filename)
        {
            // Returns a separate instance with its own caches and locks, so values it loads never
            // mix with the shared default behind the static members. SetFile throws
            // FileNotFoundException for a missing file, so no instance is returned in that case.
            DllConfigInstance dll = new DllConfigInstance();
            dll.SetFile(filename);
            return dll;
        }


        /// <summary>
        /// A single process-wide instance backs every static member. Calling SetFile or SetUserFile
        /// through DllConfig changes what every caller of the static methods sees.
        /// </summary>
        private static readonly DllConfigInstance _default = new DllConfigInstance();

        #region Original Static Methods


        public static string FileName => _default.FileName;

        public static bool FileInitialized => _default.FileInitialized;

        public static bool HasUserValues => _default.HasUserValues;

        public static IDictionary<string, string> GetUserValues()
        {
            return _default.GetUserValues();
        }

        public static void SetFile(string filename) => _default.SetFile(filename);

        public static void SetUserFile(string filename, bool resetUserValues = false) => _default.SetUserFile(filename, resetUserValues);

        public static string GetValue(string key) => _default.GetValue(key);

        public static string GetValue(string key, string defaultValue) => _default.GetValue(key, defaultValue);

        public static bool GetValueBool(string key) => _default.GetValueBool(key);

        public static bool GetValueBool(string key, bool defaultValue) => _default.GetValueBool(key, defaultValue);

        public static int GetValueInt(string key, int defaultValue) => _default.GetValueInt(key, defaultValue);

        public static double GetValueDouble(string key, double defaultValue) => _default.GetValueDouble(key, defaultValue);

        public static string GetUserValue(string key, string defaultValue) => _default.GetUserValue(key, defaultValue);

        public static void RemoveUserValue(string key) => _default.RemoveUserValue(key);

        public static double GetUserValueDouble(string key, double defaultValue) => _default.GetUserValueDouble(key, defaultValue);

        public static int GetUserValueInt(string key, int defaultValue) => _default.GetUserValueInt(key, defaultValue);

        public static System.DateTime GetUserValueTime(string key, System.DateTime defaultValue) => _default.GetUserValueTime(key, defaultValue);

        public static bool GetUserValueBool(string key, bool defaultValue) => _default.GetUserValueBool(key, defaultValue);

        public static string[] GetUserList(string key, string defaultValue) => _default.GetUserList(key, defaultValue);

        public static void UpdateValue(string key, string value) => _default.UpdateValue(key, value);

        public static void UpdateUserValue(string key, string value) => _default.UpdateUserValue(key, value);

        public static void UpdateUserValue(string key, double value) => _default.UpdateUserValue(key, value);

        public static void UpdateUserValue(string key, bool value) => _default.UpdateUserValue(key, value);
        
        public static void UpdateUserValue(string key, System.DateTime value) => _default.UpdateUserValue(key, value);

        public static void SaveFile() => _default.SaveFile();

        public static void SaveUserFile() => _default.SaveUserFile();

        public static void SetUserConfigObjects<T>(string keyname, IEnumerable<T> objects)
        {
            _default.SetUserConfigObjects<T>(keyname, objects);
        }

        public static List<T> GetUserConfigObjects<T>(string keyName, bool throwOnMissing)
        {
            return _default.GetUserConfigObjects<T>(keyName, throwOnMissing);
        }

        public static List<T> GetConfigObjects<T>(string keyName, string appSettingsName = "appSettings")
        {
            return _default.GetConfigObjects<T>(keyName, appSettingsName);
        }

        #endregion

    }
    /// <summary>
    /// Complex Dynamic configuration class for scripting and data driven applications
    /// </summary>
    /// <remarks>
    /// Can load from more than 1 at a time
    /// </remarks>
    public class DllConfigInstance
    {
        /// <summary>
        /// Main-file state (_configFile, _values, _xml) is guarded by _fileLock and user-file state
        /// by _userFileLock. The two are independent, so reads of one never wait on the other.
        /// </summary>
        private string _configFile;
        private string _userConfigFile;
        /// <summary>
        /// Set by SetUserFile to whether the file was found on disk.
        /// </summary>
        private bool _userFileExists = false;

        /// <summary>
        /// A null value means "not loaded yet"; the first read fills it. Keys use the default
        /// comparer, so lookups are case-sensitive.
        /// </summary>
        private Dictionary<string, string> _values;
        private Dictionary<string, string> _userValues;

        /// <summary>
        /// The parsed document is kept so SaveFile can write values back into it, leaving every
        /// other element in the file as it was.
        /// </summary>
        private XmlDocument _xml;
        private XmlDocument _userXml;

        private readonly object _fileLock = new object();
        private readonly object _userFileLock = new object();

        /// <summary>
        /// File name of the configuration file.  Must be properly initialized prior to use.
        /// </summary>
        public string FileName => _configFile;

        /// <summary>
        /// Returns true if the configuration file name has been set and is not null or empty string.
        /// </summary>
        public bool FileInitialized => !string.IsNullOrEmpty(_configFile);

        /// <summary>
        /// Returns true if the User Config file has been loaded
        /// </summary>
        public bool HasUserValues
        {
            get
            {
                lock (_userFileLock)
                {
                    // Also true after UpdateUserValue creates the dictionary, not only after a
                    // file has been read. Setting a path alone does not make this true.
                    return _userValues != null;
                }
            }
        }

        /// <summary>
        /// Retrieves a dictionary of all the user values
        /// </summary>
        /// <returns>A cloned copy of the user values dictionary</returns>
        public IDictionary<string, string> GetUserValues()
        {
            lock (_userFileLock)
            {
                // Returns a copy, so callers cannot change the cache or iterate it while another
                // thread writes. Gives an empty dictionary, never null, when nothing is loaded.
                return new Dictionary<string, string>(_userValues ?? new Dictionary<string, string>());
            }
        }

        /// <summary>
        /// Sets the file path for the configuration file
        /// </summary>
        /// <param name="strFilename">Full file path to the configuration file</param>
        public void SetFile(string strFilename)
        {
            lock (_fileLock)
            {
                // A relative name resolves against the folder of the assembly holding this class,
                // not the process working directory.
                string path = Path.IsPathRooted(strFilename)
                    ? strFilename
                    : Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), strFilename);

                // Only existence is checked here. The XML is parsed on the first read, so
                // malformed content throws from GetValue and its siblings, not from SetFile.
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("Configuration file " + path + " does not exist.");
                }

                _configFile = path;
                // Clearing both caches makes the next read reload from the new path. Values
                // changed through UpdateValue but not saved are dropped.
                _values = null;
                _xml = null;
            }
        }
        /// <summary>
        /// Sets the location of the User Configuration File
        /// </summary>
        /// <remarks>This can be called after the main config.  If it is not called before the main config is loaded
        /// into memory, calls to GetXXXX will not look at the user values.  This allows you to set an initial set of values
        /// and then load the user values afterwards (or even not at all in the case of a web service or something that wouldn't need that
        /// granularity).</remarks>
        /// <param name="strFilename">The full path to the User Config File</param>
        /// <param name="resetUserValues">if true, the existing values are cleared and will be loaded from the file again.</param>
        public void SetUserFile(string strFilename, bool resetUserValues = false)
        {
            lock (_userFileLock)
            {
                // A missing file is allowed; the path is still stored so SaveUserFile can create
                // the file later.
                _userFileExists = File.Exists(strFilename);
                _userConfigFile = strFilename;

                // Without a reset, values already loaded stay in memory after the path changes,
                // and SaveUserFile writes them to the new path.
                if (resetUserValues)
                {
                    _userValues = null;
                    _userXml = null;
                }
                
            }
        }
        /// <summary>
        /// Caller must hold _fileLock. Only add elements under /configuration/appSettings become
        /// values. Other elements stay in _xml for GetConfigObjects.
        /// </summary>
        private void readData_locked()
        {
            if (_values != null)
                return;

            // Reached when neither SetFile nor CreateInstance has run; FileInitialized is false in
            // that state.
            if (_configFile == null)
                throw new System.Exception("The Configuration File is not set. Please set it before calling this...");


            _xml = new XmlDocument();
            _xml.Load(_configFile);

            XmlNodeList nodes = _xml.SelectNodes("/configuration/appSettings/add");
            _values = new Dictionary<string, string>();
            // Counts add elements, 1-based, not text lines. "Line: 3" means the third add element.
            int line = 0;
            foreach (XmlNode node in nodes)
            {
                line++;
                XmlAttribute key = node.Attributes["key"];
                XmlAttribute val = node.Attributes["value"];

                if (key == null)
                    throw new XmlException(string.Format("readData: Key attribute not found (Line: {0}).", line));
                if (val == null)
                    throw new XmlException(string.Format("readData: Val attribute not found (Line: {0}).",
                        line));
                if (key.InnerText == null)
                    throw new XmlException(string.Format("readData: Key InnerText not found (Line: {0}).",
                        line));
                if (val.InnerText == null)
                    throw new XmlException(string.Format("readData: Val InnerText not found (Line: {0}).",
                        line));

                // With a duplicated key, the last add element wins.
                _values[key.InnerText] = val.InnerText;
            }
        }

        /// <summary>
        /// Caller must hold _userFileLock. With no path set, _userValues stays null, so the getters
        /// return their defaults.
        /// </summary>
        private void readUserData_locked()
        {
            if (_userConfigFile == null)
                return;

            //User File exists
            if (_userFileExists)
            {
                if(_userValues!=null)
                    return;

                _userXml = new XmlDocument();
                _userValues = new Dictionary<string, string>();
                _userXml.Load(_userConfigFile);

                XmlNodeList nodes = _userXml.SelectNodes("/configuration/appSettings/add");
                int line = 0;
                foreach (XmlNode node in nodes)
                {
                    line++;
                    XmlAttribute key = node.Attributes["key"];
                    XmlAttribute val = node.Attributes["value"];

                    if (key == null)
                        throw new XmlException(string.Format("readUserData: Key attribute not found (Line: {0}).",
                            line));
                    if (val == null)
                        throw new XmlException(string.Format("readUserData: Val attribute not found (Line: {0}).",
                            line));
                    // ReSharper disable once RedundantCheckBeforeAssignment
                    if (key.InnerText == null)
                        throw new XmlException(string.Format("readUserData: Key InnerText not found (Line: {0}).",
                            line));
                    // ReSharper disable once RedundantCheckBeforeAssignment
                    if (val.InnerText == null)
                        throw new XmlException(string.Format("readUserData: Val InnerText not found (Line: {0}).",
                            line));

                    _userValues[key.InnerText] = val.InnerText;
                }
            }
            //User vile does not exist - intitialize the user file
            else
            {
                // A missing file only gets an empty configuration/appSettings skeleton.
                // _userValues stays null, so getters keep returning defaults, while SaveUserFile
                // and SetUserConfigObjects have a node to write into.
                initializeUserXml();
            }
        }

        /// <summary>
        /// Get a Value from the Configuration File
        /// </summary>
        /// <param name="key">The name of the configuration file key</param>
        /// <returns>The value in the config file or an empty string</returns>
        public string GetValue(string key) => GetValue(key, string.Empty);

        /// <summary>
        /// Get a value from the Configuration File
        /// </summary>
        /// <param name="key">The name of the configuration file key</param>
        /// <param name="defaultValue">The default value if not found</param>
        /// <returns>The Value in the configuration file or the default value if not found.</returns>
        public string GetValue(string key, string defaultValue)
        {
            lock (_fileLock)
            {
                if (_values == null)
                    readData_locked();

                // Only main-file values are consulted here. User values are read only through the
                // GetUser* methods.
                return _values.TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Get a Value from the Configuration File
        /// </summary>
        /// <param name="key">The name of the configuration file key</param>
        /// <returns>The value in the config file interpreted as a boolean or False if not found</returns>
        public bool GetValueBool(string key) => GetValueBool(key, false);

        /// <summary>
        /// Get a Value from the Configuration File
        /// </summary>
        /// <param name="key">The name of the configuration file key</param>
        /// <param name="defaultValue">The value to return if the key is not found</param>
        /// <returns>The value in the config file interpreted as a boolean or Default Value if not found</returns>
        public bool GetValueBool(string key, bool defaultValue)
        {
            // Missing and empty both give the default. TRUE or YES in any case gives true. Any
            // other non-empty text, such as "1" or "on", gives false rather than the default.
            string value = GetValue(key);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            value = value.ToUpper();

            return value == "TRUE" || value == "YES";
        }

        /// <summary>
        /// Get a Value from the Configuration file
        /// </summary>
        /// <param name="key">The name of the key of the configuration file</param>
        /// <param name="defaultValue">The default value if the value is not present or fails conversion.</param>
        /// <returns>The value in the config file interpreted as an integer.</returns>
        public int GetValueInt(string key, int defaultValue)
        {
            string value = GetValue(key);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            // Only missing or empty text yields the default. Non-numeric text throws
            // FormatException and out-of-range text throws OverflowException. Parsing uses the
            // current culture.
            return System.Convert.ToInt32(value);
        }

        /// <summary>
        /// Get a Value from the Configuration file
        /// </summary>
        /// <param name="key">The name of the key of the configuration file</param>
        /// <param name="defaultValue">The default value if the value is not present or fails conversion.</param>
        /// <returns>The value in the config file interpreted as a double.</returns>
        public double GetValueDouble(string key, double defaultValue)
        {
            string value = GetValue(key);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            // NumberStyles.Any with the invariant culture treats a comma as a thousands separator:
            // "1,5" reads as 15 and "(3)" as -3. Unparsable text falls back to the default.
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double d))
                return defaultValue;

            return d;
        }



        /// <summary>
        /// Get a Value from the Configuration File
        /// </summary>
        /// <param name="key">The name of the configuration file key</param>
        /// <param name="defaultValue">The default value if not found</param>
        /// <returns>The Value in the configuration file or the default value if not found.</returns>
        public string GetUserValue(string key, string defaultValue)
        {
            lock (_userFileLock)
            {
                if (_userValues == null)
                    readUserData_locked();

                // The load can leave _userValues null (no path set, or no file), so it is checked
                // again after loading.
                if (_userValues == null)
                    return defaultValue;

                return _userValues.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }
/// <summary>
/// Remove a user value from dictionary
/// </summary>
/// <param name="key"></param>
        public void RemoveUserValue(string key)
        {
            // Changes only memory and _userXml; SaveUserFile must run to change the file. The key
            // is placed inside single quotes in the XPath.
            lock(_userFileLock)
            {
                if (_userValues == null)
                    return;
                _userValues.Remove(key);

                // The node must be removed here because SaveUserFile only adds or updates nodes
                // for keys still in the dictionary; a node left behind would be saved again.
                // _userXml is null when values exist only through UpdateUserValue.
                if (_userXml != null)
                {
                    XmlNode node = _userXml.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']");
                    if (node == null)
                        return;
                    XmlNode parent = node.ParentNode;
                    if (parent == null)
                        return;
                    parent.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// Get a Config Value from the user file as a double
        /// </summary>
        /// <param name="key">The configuration item name.</param>
        /// <param name="defaultValue">The default value if not found in the config file</param>
        /// <returns>The value from the config file or the default value if not found.</returns>
        public double GetUserValueDouble(string key, double defaultValue)
        {
            lock (_userFileLock)
            {
                if (_userValues == null)
                    readUserData_locked();

                if (_userValues == null)
                    return defaultValue;

                if (_userValues.TryGetValue(key, out string value))
                {
                    // Parsed the same way as GetValueDouble, so "1,5" gives 15. Unparsable text
                    // gives the default.
                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double d))
                        return d;
                }

                return defaultValue;
            }
        }
        /// <summary>
        /// Get a Config Value from the user file as an int
        /// </summary>
        /// <param name="key">The configuration item name.</param>
        /// <param name="defaultValue">The default value if not found in the config file</param>
        /// <returns>The value from the config file or the default value if not found.</returns>
        public int GetUserValueInt(string key, int defaultValue)
        {
            lock (_userFileLock)
            {
                if (_userValues == null)
                    readUserData_locked();

                if (_userValues == null)
                    return defaultValue;

                if (_userValues.TryGetValue(key, out string value))
                {
                    // NumberStyles.Any accepts group separators, so "1,000" gives 1000. Unparsable
                    // text gives the default.
                    if (int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out int d))
                        return d;
                }

                return defaultValue;
            }
        }
        /// <summary>
        /// Get a Config Value from the user file as a DateTime
        /// </summary>
        /// <param name="key">The configuration item name.</param>
        /// <param name="defaultValue">The default value if not found in the config file</param>
        /// <returns>The value from the config file or the default value if not found.</returns>
        public System.DateTime GetUserValueTime(string key, System.DateTime defaultValue)
        {
            lock (_userFileLock)
            {
                if (_userValues == null)
                    readUserData_locked();

                if (_userValues == null)
                    return defaultValue;

                if (_userValues.TryGetValue(key, out string value))
                {
                    // AssumeLocal treats text without zone information as local time.
                    if (System.DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var d))
                        return d;
                }

                return defaultValue;
            }
        }
        /// <summary>
        /// Get a Config Value from the user file as a bool
        /// </summary>
        /// <param name="key">The configuration item name.</param>
        /// <param name="defaultValue">The default value if not found in the config file</param>
        /// <returns>The value from the config file or the default value if not found.</returns>
        public bool GetUserValueBool(string key, bool defaultValue)
        {
            lock (_userFileLock)
            {
                if (_userValues == null)
                    readUserData_locked();

                if (_userValues == null)
                    return defaultValue;

                if (_userValues.TryGetValue(key, out string value))
                {
                    // Unlike GetValueBool, "YES" is not accepted here, and unrecognised text
                    // returns the default rather than false.
                    if (bool.TryParse(value, out var b))
                        return b;

                    var upper = value.ToUpper();
                    if (upper == "TRUE")
                        return true;
                    if (upper == "FALSE")
                        return false;
                }

                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a string List from a key, where the values are seperated by a comma
        /// </summary>
        /// <param name="key">The Key name</param>
        /// <param name="defaultValue">The default value if the key is not found</param>
        /// <returns>A single dimension string array</returns>
        public string[] GetUserList(string key, string defaultValue)
        {
            lock (_userFileLock)
            {
                if (_userValues == null)
                    readUserData_locked();

                // With no user values, the default itself is split; a null default gives null.
                // Parts are not trimmed: "a, b" gives "a" and " b".
                if (_userValues == null)
                    return defaultValue?.Split(',');

                try
                {
                    string value = _userValues.TryGetValue(key, out string userValue) ? userValue : defaultValue;
                    return value?.Split(',');
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Update a value in the configuration file (must call SaveFile() to save to the hard drive
        /// </summary>
        /// <param name="key">The configuration key</param>
        /// <param name="value">The value to be written at the key</param>
        public void UpdateValue(string key, string value)
        {
            // The main file must already have been read by a Get call; SetFile clears the cache,
            // so read again after it. Only memory changes until SaveFile runs.
            lock (_fileLock)
            {
                if (_values == null)
                    throw new System.Exception("Please initialize first!");

                _values[key] = value;
            }
        }

        /// <summary>
        /// Update a value in the User configuration file (must call SaveUserFile() to save to the hard drive
        /// </summary>
        /// <param name="key">The configuration key</param>
        /// <param name="value">The value to be written at the key</param>
        public void UpdateUserValue(string key, string value)
        {
            // If nothing was loaded yet, the user file is read first, so its other values and
            // objects are kept when SaveUserFile runs.
            lock (_userFileLock)
            {
                if (_userValues == null)
                    readUserData_locked();
                if (_userValues == null)
                    _userValues = new Dictionary<string, string>();

                _userValues[key] = value;
            }
        }

        /// <summary>
        /// Update the User Configuration value with a double
        /// </summary>
        /// <param name="key">The key to save at</param>
        /// <param name="value">The Value to Save - will be converted to invariant string</param>
        public void UpdateUserValue(string key, double value)
        {
            // Invariant formatting matches the invariant parsing in GetUserValueDouble: 1.5 is
            // stored as "1.5" under any culture.
            UpdateUserValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Update the user configuration value with a bool
        /// </summary>
        /// <param name="key">The key to save at</param>
        /// <param name="value">The bool value to save</param>
        public void UpdateUserValue(string key, bool value)
        {
            // Stored as "True" or "False", which bool.TryParse in GetUserValueBool reads back.
            UpdateUserValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void UpdateUserValue(string key, System.DateTime dt)
        {
            UpdateUserValue(key, dt.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Save the config file with any changes made
        /// </summary>
        public void SaveFile()
        {
            // Only add elements already in the document are rewritten. A key added through
            // UpdateValue with no element is not written to the file.
            lock (_fileLock)
            {
                if (_values == null)
                    throw new System.Exception("Please initialize first!");

                foreach (KeyValuePair<string, string> kvp in _values)
                {
                    XmlNode node = _xml.SelectSingleNode("/configuration/appSettings/add[@key='" + kvp.Key + "']");
                    if (node != null)
                        node.Attributes["value"].InnerText = kvp.Value;
                }

                // Saves the whole document, including sections other than appSettings.
                _xml.Save(_configFile);
            }
        }

        /// <summary>
        /// Save the config file with any changes made to the User Configuration Information
        /// </summary>
        public void SaveUserFile()
        {
            if (_userValues == null)
                throw new System.Exception("Please initialize first! UserValues is null!");
            if (_userConfigFile == null)
                throw new System.Exception("Please initialize first - User Config file path not set!");

            // _userXml is null when values came only from UpdateUserValue, so an empty skeleton is
            // built to hold them.
            if (_userXml == null)
            {
                //The base xml wasn't loaded - initialize it with the blank objects.
                _userXml = new XmlDocument();
                initializeUserXml();
            }

            XmlElement appSettings = _userXml.SelectSingleNode("/configuration/appSettings") as XmlElement;


            // Nodes for keys no longer in the dictionary are left unchanged; RemoveUserValue
            // deletes those.
            foreach (KeyValuePair<string, string> kvp in _userValues)
            {
                var node = getOrCreateSetting(appSettings, kvp.Key);
                node.Attributes["value"].Value = kvp.Value;
            }
            
            var path = Path.GetDirectoryName(_userConfigFile);
            // Creating the folder lets the first save to a new per-user path succeed.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            _userXml.Save(_userConfigFile);
        }

        /// <summary>
        /// Finds the add element whose key matches, using a double-quoted XPath literal. When none
        /// exists, it appends one with an empty value attribute for the caller to fill.
        /// </summary>
        private XmlElement getOrCreateSetting(XmlElement appSettings, string key)
        {
            var node = _userXml.SelectSingleNode($"/configuration/appSettings/add[@key=\"{key}\"]") as XmlElement;
            if (node != null)
            {
                return node;
            }

            //create a new node, append it to the parent appSettings node 
            //create two new attributes, append key to the key attribute, 
            //leave the value blank since we're going to set it later in the loop
            node = _userXml.CreateElement("add");
            appSettings.AppendChild(node);

            var keyAttr = _userXml.CreateAttribute("key");
            keyAttr.InnerText = key;
            node.Attributes.Append(keyAttr);

            var valueAttr = _userXml.CreateAttribute("value");
            node.Attributes.Append(valueAttr);

            return node;
        }


        /// <summary>
        /// Replaces every element named keyname under appSettings with one element per object. Each
        /// public property becomes an attribute. Nothing reaches disk until SaveUserFile runs.
        /// </summary>
        public void SetUserConfigObjects<T>(string keyname, IEnumerable<T> objects)
        {
            if (_userConfigFile == null)
                throw new System.Exception("Please initialize first - User Config file path not set!");

            // The unlocked check skips the lock once a document exists. The load inside either
            // reads the file or builds the empty skeleton.
            if (_userXml == null)
            {
                lock (_userFileLock)
                {
                    //Double-Checked lock
                    if (_userXml == null)
                    {
                        //The base xml file wasn't loaded - load it now, with blank objects.
                        readUserData_locked();
                    }
                }
            }
            XmlNode appSettings = _userXml.SelectSingleNode("/configuration/appSettings");
            if (appSettings == null)
                throw new XmlException("Missing the /configuration/appSettings node!");

            // keyname is used directly as an XPath step. Existing rows are removed first, so
            // repeated calls replace rows instead of adding to them.
            XmlNodeList nodes = _userXml.SelectNodes("/configuration/appSettings/" + keyname);

            if (nodes != null && nodes.Count > 0)
            {
               //ReSharper disable once LoopCanBeConvertedToQuery
                foreach (XmlNode node in nodes)
                {
                    node.ParentNode?.RemoveChild(node);
                }
            }

            // ReSharper disable once PossibleNullReferenceException
            var propertyInfos = typeof(T).GetProperties();

            foreach (T o in objects)
            {
                //Create a new row for this
                XmlElement element = _userXml.CreateElement(keyname);
                appSettings.AppendChild(element);

                //fill in the attributes
                foreach (PropertyInfo propertyInfo in propertyInfos)
                {
                    XmlAttribute attr = _userXml.CreateAttribute(propertyInfo.Name);
                    object propertyValue = propertyInfo.GetValue(o, null);
					
					//Collections were not saving. Let's convert our collections to something that we'll autmatically handle with parsing
					if (propertyInfo.PropertyType.IsArray || propertyInfo.PropertyType.GetGenericArguments().Length > 0)
                    {
                        var list = propertyValue as IEnumerable;
                        if (list != null)
                        {
                            var strmems = new List<string>();
                            // ReSharper disable once LoopCanBeConvertedToQuery
                            // ReSharper disable once SuspiciousTypeConversion.Global
                            foreach (var stringmember in list)
                            {
                                strmems.Add(stringmember.ToString());
                            }

                            propertyValue = String.Join("!!!", strmems);
                        }
                    }

                    attr.Value = propertyValue == null ? null : propertyValue.ToString();
                    element.Attributes.Append(attr);
                }
            }
            //And that's about it!
        }


        /// <summary>
        /// Retrieve a list of configuration items
        /// </summary>
        /// <typeparam name="T">The Type of object that will be returned</typeparam>
        /// <param name="keyName">parent XML node to look for the items</param>
        /// <param name="throwOnMissing">Boolean indicating whether or not to throw an ArgumentException if the parent node isn't present in the config file.</param>
        public List<T> GetUserConfigObjects<T>(string keyName, bool throwOnMissing)
        {
            if (_userConfigFile == null)
                throw new System.Exception("Please initialize first - User Config file path not set!");

            // Same lazy load as in SetUserConfigObjects.
            if (_userXml == null)
            {
                lock (_userFileLock)
                {
                    //Double-Checked lock
                    if (_userXml == null)
                    {
                        //The base xml file wasn't loaded - load it now, with blank objects.
                        readUserData_locked();
                    }
                }
            }
            XmlNodeList nodes = _userXml.SelectNodes("/configuration/appSettings/" + keyName);
            if (nodes == null)
            {
                if (throwOnMissing)
                {
                    throw new System.Exception("Configuration Information for " + keyName + " not found!");
                }
                return null;
            }

            return parseConfigObjects<T>(nodes, typeof(T).GetFields(), typeof(T).GetProperties());
        }


        /// <summary>
        /// Reads from the section named by appSettingsName when it exists, otherwise from
        /// appSettings. For ("server", "servers") that is /configuration/servers/server, or
        /// /configuration/appSettings/server if there is no servers section.
        /// </summary>
        public List<T> GetConfigObjects<T>(string keyName, string appSettingsName = "appSettings")
        {
            lock (_fileLock)
            {
                if (_xml == null)
                {
                    readData_locked();
                }
            }

            // Selected from the document node, so this finds the root configuration element.
            XmlNode configuration = _xml.SelectSingleNode("configuration");
            if (configuration == null)
            {
            	throw new System.Exception("Configuration Information for " + keyName + " not found!");
            }
            string xPathsuffix = configuration.SelectSingleNode(appSettingsName) != null
                                                     ? "/configuration/" + appSettingsName + "/"
                                                     : "/configuration/appSettings/";

            XmlNodeList nodes = _xml.SelectNodes(xPathsuffix + keyName);

            if (nodes == null)
            {
                throw new System.Exception("Configuration Information for " + keyName + " not found!");
            }

            return parseConfigObjects<T>(nodes, typeof(T).GetFields(), typeof(T).GetProperties());
        }
        /// <summary>
        /// Parses Configuration Node Items
        /// </summary>
        /// <remarks>
        /// Looks in the Attributes for the name of th eitem in the config file, and maps the information to the 
        /// appropriate field or property.
        /// 
        /// Field must contain the exact name of the Attribute in the xml node
        /// Property must contain the exact name of the Attribute (case insensitive)
        /// 
        /// The object T must contain a parameterless constructor.
        /// </remarks>
        /// <typeparam name="T">The complex type of object that will be parsed, which contains fields and properties that will have values inputted automatically</typeparam>
        /// <param name="nodes">The Xml nodes from the config document.</param>
        /// <param name="fis">A set of field definitions</param>
        /// <param name="pis">A set of property information.</param>
        /// <returns>A Generic list of parsed configuration objects</returns>
        private List<T> parseConfigObjects<T>(XmlNodeList nodes, FieldInfo[] fis, PropertyInfo[] pis)
        {
            // Attribute names match fields and properties ignoring case. Unmatched attributes are
            // ignored, and members with no attribute keep their constructor values.
            List<T> output = new List<T>();

            for (int j = 0; j < nodes.Count; j++)
            {
                // T needs a public parameterless constructor; otherwise Activator throws
                // MissingMethodException.
                object o = System.Activator.CreateInstance(typeof(T));
                output.Add((T)o);

                foreach (XmlAttribute attr in nodes[j].Attributes)
                {
                    foreach (FieldInfo fi in fis)
                    {
                        // The raw string is assigned, so a matched field must be of type string or
                        // SetValue throws.
                        if (fi.Name.ToUpper() == attr.Name.ToUpper())
                        {
                            //match!
                            fi.SetValue(o, attr.InnerText);
                        }
                    }
                    foreach (PropertyInfo pi in pis)
                    {
                        // ReSharper disable once StringCompareToIsCultureSpecific
                        if (pi.Name.ToUpper() != attr.Name.ToUpper()) continue;

                        //match!
                        if (pi.PropertyType == typeof(string))
                        {
                            pi.SetValue(o, attr.InnerText, null);
                        }
                        else if (pi.PropertyType == typeof(int))
                        {
                            // Unparsable numbers leave the property unchanged.
                            if (int.TryParse(attr.InnerText, out int result))
                                pi.SetValue(o, result, null);
                        }
                        else if (pi.PropertyType == typeof(double))
                        {
                            // Uses the current culture, unlike the invariant parsing in
                            // GetValueDouble and GetUserValueDouble.
                            if (double.TryParse(attr.InnerText, out var result))
                                pi.SetValue(o, result, null);
                        }
                        else if (pi.PropertyType == typeof(float))
                        {
                            if (float.TryParse(attr.InnerText, out var result))
                                 pi.SetValue(o, result, null);
                        }
                        else if (pi.PropertyType == typeof(bool))
                        {
                            var attrText = attr.InnerText.ToUpper();
                            // true.ToString() upper-cased is also "TRUE", so only "true" in any
                            // case sets true. "yes" or "1" sets false.
                            pi.SetValue(o, attrText == "TRUE" || attrText == true.ToString().ToUpper(), null);
                        }
                        else if (pi.PropertyType.IsEnum)
                        {
                            // Matches names ignoring case and also accepts numeric text. An
                            // unknown name throws ArgumentException and ends the whole parse.
                            pi.SetValue(o, Enum.Parse(pi.PropertyType, attr.InnerText, true), null);
                        }
                        else if (pi.PropertyType == typeof(List<string>) && !string.IsNullOrEmpty(attr.InnerText))
                        {
                            // Splits on the "!!!" separator written by SetUserConfigObjects and
                            // drops empty parts: "a!!!!!!b" gives [a, b]. An empty attribute
                            // leaves the property unchanged.
                            pi.SetValue(
                                o,
                                attr.InnerText.Split(new[] {"!!!"}, StringSplitOptions.RemoveEmptyEntries).ToList(),
                                null);
                        }
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Initializes a hard-coded generic Config File template
        /// </summary>
        /// <remarks>This is used when creating a new config file - making sure there's a bare
        /// minimal default where there previously was no config file</remarks>
        private void initializeUserXml()
        {
            if (_userXml == null)
            {
                _userXml = new XmlDocument();
            }

            // Returns early once the document has a root element, so a loaded document is never
            // overwritten.
            if (_userXml.DocumentElement != null)
                return;

            XmlElement configuration = _userXml.CreateElement("configuration");
            _userXml.AppendChild(configuration);

            XmlElement appSettings = _userXml.CreateElement("appSettings");
            configuration.AppendChild(appSettings);
        }
    }
}
