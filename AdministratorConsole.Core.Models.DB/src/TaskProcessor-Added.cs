/*
 * Adds display-oriented properties to the TaskProcessor entity, mostly read from the XML held in
 * its Environment column. EnvironmentXML parses that text on first use and keeps the document, and
 * most readers below query it with an XPath under /Environment. When a node is missing or a lookup
 * throws, they fall back to "-" or false instead of failing. BIM360User and BIM360Login also store
 * their first result, so later reads return the same text. Drives parses Environment afresh on
 * each call. A few properties are plain in-memory values with no column attribute, set by whoever
 * fills this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using log4net;
using System.Reflection;

namespace AdministratorConsole.Core.Models.DB
{
    public partial class TaskProcessor
    {
        /// <summary>
        /// Parses Environment once and stores the document in _environmentXML for all later
        /// readers. When Environment is null or empty it returns null; each caller's catch then
        /// handles the failed lookup and falls back to its default.
        /// </summary>
        private XmlDocument EnvironmentXML
        {
            get
            {
                if (_environmentXML == null && !String.IsNullOrEmpty(Environment))
                {
                    try
                    {
                        _environmentXML = new XmlDocument();
                        // With no resolver, loading does not fetch external DTDs or entities named
                        // in the XML.
                        _environmentXML.XmlResolver = null;
                        _environmentXML.LoadXml(Environment);
                    }
                    catch (Exception ex)
                    {
                        _Log.Info("Unable to parse Environment XML " + Id.ToString(), ex);
                        // An empty document replaces unparseable text, so later XPath queries find
                        // no node and callers return their defaults instead of parsing the same
                        // text again.
                        _environmentXML = new XmlDocument();
                    }
                }

                return _environmentXML;
            }
        }

        public string ServerProcessorName
        {
            get
            {
                // Joins server and processor with a backslash, e.g. Server "SRV1" and Name "Proc"
                // give "SRV1\Proc".
                return Server + "\\" + Name;
            }
        }

        public bool NeedsBIM360Token
        {
            get
            {
                // Case-insensitive substring test on the name; a Name of null would throw here.
                return this.Name.ToLower().Contains("revittaskserver");
            }
        }

        /// <summary>
        /// These three have no column attribute, so they are filled in memory by callers rather
        /// than read from the table.
        /// </summary>
        public string UpgradeHistory { get; set; }
        public bool UpgradeAvailable { get; set; }
        public string DatabaseConnectionstring { get; set; }

        /// <summary>
        /// A static initializer runs inside the type's static constructor, so the declaring type
        /// here is TaskProcessor and the logger is named after it.
        /// </summary>
        private static readonly ILog _Log =
                           LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Builds a new list on every read. Each plugin contributes its DisplayName if that is
        /// non-empty, otherwise its TaskType. Duplicates are kept.
        /// </summary>
        public List<string> AllSupportedTasks {
            get
            {
                List<string> supportedTasks = new List<string>();
                foreach (var taskType in TaskPlugins)
                {
                    if (!String.IsNullOrEmpty(taskType.DisplayName))
                    {
                        supportedTasks.Add(taskType.DisplayName);
                        continue;
                    }

                    supportedTasks.Add(taskType.TaskType);
                }

                // Uses the default string comparison for the current culture; e.g. a plugin with
                // DisplayName "B" and another with only TaskType "A" give ["A", "B"].
                supportedTasks.Sort();

                return supportedTasks;
            }
        }
        public string NoInProgress { get; set; }
        public string NoErrored { get; set; }

        public string NoCompleted { get; set; }

        public string BuildsSupported
        {
            get
            {
                try
                {
                    var buildsSupportedNode = EnvironmentXML.SelectSingleNode("/Environment/BuildsSupported");
                    if (buildsSupportedNode != null)
                    {
                        // Comma-separated text is rejoined with comma and space, e.g. "a,b"
                        // becomes "a, b". Spaces already in the text are kept, so "a, b" becomes
                        // "a,  b".
                        return String.Join(", ", buildsSupportedNode.InnerText.Split(','));
                    }
                }
                catch (Exception ex)
                {
                    _Log.Info("Unable to parse BuildsSupported for Task Processor " + Id.ToString(), ex);
                }

                // Reached when the node is missing or the lookup threw.
                return "-";
            }
        }

        /// <summary>
        /// Same split-and-rejoin pattern as BuildsSupported, read from the VersionsSupported node.
        /// </summary>
        public string VersionsSupported
        {
            get
            {
                try
                {
                    var taskNode = EnvironmentXML.SelectSingleNode("/Environment/VersionsSupported");
                    if (taskNode != null)
                    {
                        return String.Join(", ", taskNode.InnerText.Split(','));
                    }
                }
                catch (Exception ex)
                {
                    _Log.Info("Unable to parse VersionsSupported for Task Processor " + Id.ToString(), ex);
                }

                return "-";
            }
        }

        /// <summary>
        /// Reads the AutoCADVersionsSupported node with the same comma-rejoin and "-" fallback.
        /// </summary>
        public string AutoCADVersionsSupported
        {
            get
            {
                try
                {
                    var taskNode = EnvironmentXML.SelectSingleNode("/Environment/AutoCADVersionsSupported");
                    if (taskNode != null)
                    {
                        return String.Join(", ", taskNode.InnerText.Split(','));
                    }
                }
                catch (Exception ex)
                {
                    _Log.Info("Unable to parse VersionsSupported for Task Processor " + Id.ToString(), ex);
                }

                return "-";
            }
        }

        /// <summary>
        /// Reads the NavisworksVersionsSupported node with the same comma-rejoin and "-" fallback.
        /// </summary>
        public string NavisworksVersionsSupported
        {
            get
            {
                try
                {
                    var taskNode = EnvironmentXML.SelectSingleNode("/Environment/NavisworksVersionsSupported");
                    if (taskNode != null)
                    {
                        return String.Join(", ", taskNode.InnerText.Split(','));
                    }
                }
                catch (Exception ex)
                {
                    _Log.Info("Unable to parse VersionsSupported for Task Processor " + Id.ToString(), ex);
                }

                return "-";
            }
        }

        /// <summary>
        /// The version text goes through the same comma split-and-rejoin, so a single version comes
        /// back unchanged.
        /// </summary>
        public string DesktopConnectorVersion
        {
            get
            {
                try
                {
                    var taskNode = EnvironmentXML.SelectSingleNode("/Environment/DesktopConnectorVersion");
                    if (taskNode != null)
                    {
                        return String.Join(", ", taskNode.InnerText.Split(','));
                    }
                }
                catch (Exception ex)
                {
                    _Log.Info("Unable to parse VersionsSupported for Task Processor " + Id.ToString(), ex);
                }

                return "-";
            }
        }

        /// <summary>
        /// True whenever BIM360User is anything other than the "-" placeholder, including an empty
        /// node text.
        /// </summary>
        public bool BIM360UserExists
        {
            get
            {
                if (this.BIM360User != "-")
                {
                    return true;
                }

                return false;
            }
        }

        private string _bim360User;
        public string BIM360User
        {
            get
            {
                // The first result, including the "-" fallback, is kept in _bim360User, so the XML
                // is read at most once per object.
                if (_bim360User == null)
                {
                    try
                    {
                        var userNode = EnvironmentXML.SelectSingleNode("/Environment/BIM360User");
                        if(userNode != null)
                        {
                            _bim360User = userNode.InnerText;
                        }
                        else
                        {
                            _bim360User = "-";
                        }
                    }
                    catch (Exception ex)
                    {
                        _Log.Info("Unable to parse BIM360User: " + Id.ToString(), ex);
                                                _bim360User = "-";
                    }
                }
                return _bim360User;
            }
        }

        private string _bim360Login;
        /// <summary>
        /// Produces a display string for the BIM 360 login expiry, computed once and kept in
        /// _bim360Login.
        /// </summary>
        public string BIM360Login
        {
            get
            {
                if (_bim360Login == null)
                {
                    XmlNode loginNode = null;
                    try
                    {
                        // The BIM360Expiration node is tried first; BIM360LoginExpiration is read
                        // only when the first is absent or its lookup threw.
                        loginNode = EnvironmentXML.SelectSingleNode("/Environment/BIM360Expiration");
                    }
                    catch (Exception ex)
                    {
                        _Log.Info("Unable to parse BIM360Expiration: " + Id.ToString(), ex);
                        loginNode = null;
                    }
                    if (loginNode == null)
                    {
                        try
                        {
                            loginNode = EnvironmentXML.SelectSingleNode("/Environment/BIM360LoginExpiration");
                        }
                        catch (Exception ex)
                        {
                            _Log.Info("Unable to parse BIM360LoginExpiration: " + Id.ToString(), ex);
                            loginNode = null;
                        }
                    }
                    
                    DateTime? loginExpiration = null;
                    if (loginNode != null)
                    {
                        try
                        {
                            // DateTime.Parse uses the current culture, and text with no offset
                            // yields an unspecified Kind. Text that does not parse leaves the
                            // expiry null and the result "-".
                            loginExpiration = DateTime.Parse(loginNode.InnerText);
                        }
                        catch (Exception ex)
                        {
                            _Log.Info("Unable to parse BIM360LoginExpiration in DateTime: " + Id.ToString(), ex);
                            loginExpiration = null;
                        }
                    }

                    if (loginExpiration != null)
                    {
                        // The parsed value is compared against UTC now. ToLocalTime below treats
                        // an unspecified Kind as UTC, so the stored text is read as UTC
                        // throughout.
                        if (loginExpiration < DateTime.UtcNow)
                        {
                            // The text is shown in local time with a 12-hour clock and AM/PM,
                            // followed by an HTML span marked Expired that the view renders as a
                            // validation error.
                            _bim360Login = loginExpiration.Value.ToLocalTime().ToString("MMM dd, yyyy hh:mm tt") + " <span class=\"field-validation-error\">Expired</span>";
                        }
                        else
                        {
                            _bim360Login = loginExpiration.Value.ToLocalTime().ToString("MMM dd, yyyy hh:mm tt");
                        }
                    }
                    else
                    {
                        _bim360Login = "-";
                    }
                }
                return _bim360Login;
            }
        }

        /// <summary>
        /// Parses Environment again into its own document on each read rather than using the
        /// EnvironmentXML document, and returns a new list each time.
        /// </summary>
        public List<ServerDrive> Drives
        {
            get
            {
                if (!String.IsNullOrEmpty(Environment))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(Environment);

                        List<ServerDrive> drives = new List<ServerDrive>();

                        var driveNodes = doc.SelectNodes("/Environment/DriveInfo/Drive");
                        foreach (XmlNode driveNode in driveNodes)
                        {
                            // Drives whose Name or FreeSpace attribute is empty are skipped. A
                            // missing attribute, or a FreeSpace that Int64.Parse rejects, throws
                            // into the catch below and empties the whole result.
                            if (!String.IsNullOrEmpty(driveNode.Attributes["Name"].Value) && !String.IsNullOrEmpty(driveNode.Attributes["FreeSpace"].Value))
                            {
                                ServerDrive drive = new ServerDrive();
                                drive.Name = driveNode.Attributes["Name"].Value;
                                drive.FreeSpace = Int64.Parse(driveNode.Attributes["FreeSpace"].Value);
                                drives.Add(drive);
                            }
                        }

                        return drives;
                    }
                    catch (Exception)
                    {
                        // Any failure gives an empty list, not the drives read so far.
                        return new List<ServerDrive>();
                    }
                }
                else
                {
                    return new List<ServerDrive>();
                }
            }
        }
        
        public string MemorySize
        {
            get
            {
                // Checks Environment first, so an empty column returns "-" without touching
                // EnvironmentXML.
                if (!String.IsNullOrEmpty(Environment))
                {
                    try
                    {
                        var memoryNode = EnvironmentXML.SelectSingleNode("/Environment/MemorySize");
                        if(memoryNode != null)
                        {
                            // The node text is returned as stored, with no unit conversion.
                            return memoryNode.InnerText;
                        }
                        else
                        {
                            return "-";
                        }
                    }
                    catch (Exception ex)
                    {
                        _Log.Info("Unable to parse MemorySize: " + Id.ToString(), ex);
                        return "-";
                    }
                }
                else
                {
                    return "-";
                }
            }
        }

        public bool VirtualMachine
        {
            get
            {
                try
                {
                    var taskNode = EnvironmentXML.SelectSingleNode("/Environment/VirtualMachine");
                    if (taskNode != null)
                    {
                        // Boolean.Parse accepts "true" or "false" in any case with surrounding
                        // whitespace. Any other text throws, is logged, and yields false, the same
                        // as a missing node.
                        return Boolean.Parse(taskNode.InnerText);
                    }
                }
                catch (Exception ex)
                {
                    _Log.Info("Unable to parse VirtualMachine for Task Processor " + Id.ToString(), ex);
                }
                return false;
            }
        }
    }
}
