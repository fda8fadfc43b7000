namespace CentralServerWebServices.Properties
{
    /// <summary>
    /// The app's settings, read from the applicationSettings section
    /// "CentralServerWebServices.Properties.Settings" of web.config; the defaults below apply
    /// when a value is not set there.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>The licence type this server reports, e.g. Central.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Central")]
        public string LicenseType
        {
            get { return ((string)(this["LicenseType"])); }
        }

        /// <summary>The text appended to passwords before they are hashed.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PasswordAppend
        {
            get { return ((string)(this["PasswordAppend"])); }
        }

        /// <summary>The folder commands run by the project service start in.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CommandWorkingDirectory
        {
            get { return ((string)(this["CommandWorkingDirectory"])); }
        }

        /// <summary>The folder that holds the projects' images.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProjectImagesRootDirectory
        {
            get { return ((string)(this["ProjectImagesRootDirectory"])); }
        }

        /// <summary>The Revit version assumed for a task's file when none is known.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2020")]
        public string RevitFileFallbackVersion
        {
            get { return ((string)(this["RevitFileFallbackVersion"])); }
        }

        /// <summary>Seconds to wait before a post-task action starts; 0 or less: no wait.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PostActionWait
        {
            get { return ((int)(this["PostActionWait"])); }
        }

        /// <summary>The name given to a new project's database.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DatabaseNameTemplate
        {
            get { return ((string)(this["DatabaseNameTemplate"])); }
        }

        /// <summary>Which stored user name a client may change: REVIT, AUTODESK or BOTH.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("REVIT")]
        public string ClientUpdateRevitUser
        {
            get { return ((string)(this["ClientUpdateRevitUser"])); }
        }

        /// <summary>Whether model metrics may be read without a token.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AllowAnonMetricRetrieval
        {
            get { return ((bool)(this["AllowAnonMetricRetrieval"])); }
        }
    }
}
