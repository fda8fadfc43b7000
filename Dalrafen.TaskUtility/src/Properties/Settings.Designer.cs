namespace Dalrafen.TaskUtility.Properties
{
    /// <summary>
    /// Application settings. SelvaTiaConnectionString is a template: the Controller replaces
    /// [DBSERVER] with the server chosen at login. The exe's config file may override it.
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

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=[DBSERVER];Initial Catalog=SelvaTia;Integrated Security=True")]
        public string SelvaTiaConnectionString
        {
            get
            {
                return ((string)(this["SelvaTiaConnectionString"]));
            }
        }
    }
}
