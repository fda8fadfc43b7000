namespace AdministratorConsole.Properties
{
    /// <summary>
    /// The app's settings, read from the applicationSettings section
    /// "AdministratorConsole.Properties.Settings" of web.config; the defaults below apply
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

        /// <summary>The licence type the console asks the licence manager for, e.g. Central.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Central")]
        public string LicenseType
        {
            get { return ((string)(this["LicenseType"])); }
        }

        /// <summary>The text appended to passwords and keys before they are hashed or decrypted.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PasswordAppend
        {
            get { return ((string)(this["PasswordAppend"])); }
        }

        /// <summary>The company name shown on the pages.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CompanyName
        {
            get { return ((string)(this["CompanyName"])); }
        }

        /// <summary>"True" or "False": whether the pages carry the web analytics script.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public string EnableWebAnalytics
        {
            get { return ((string)(this["EnableWebAnalytics"])); }
        }
    }
}
