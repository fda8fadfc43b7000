namespace Telsavia.Tasks.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.11.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=workstation1.example;Initial Catalog=SampleProject;Integrated Security=True")]
        public string _albeRaConnectionString {
            get {
                return ((string)(this["_albeRaConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=devserver.example;Initial Catalog=ModelData;Integrated Security=True")]
        public string SelvaTiaConnectionString {
            get {
                return ((string)(this["SelvaTiaConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=devserver.example;Initial Catalog=ModelData;Persist Security Info=True;User ID" +
            "=sa")]
        public string SelvaTiaConnectionString1 {
            get {
                return ((string)(this["SelvaTiaConnectionString1"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=devserver.example;Initial Catalog=ModelData;Persist Security Info=True;User ID" +
            "=sa")]
        public string SelvaTiaConnectionString2 {
            get {
                return ((string)(this["SelvaTiaConnectionString2"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=devserver.example;Initial Catalog=ModelData;Integrated Security=True")]
        public string SelvaTiaConnectionString3 {
            get {
                return ((string)(this["SelvaTiaConnectionString3"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver1.example;Initial Catalog=ModelData;Persist Security Info=True;U" +
            "ser ID=appuser;Password=<password>")]
        public string SelvaTiaConnectionString4 {
            get {
                return ((string)(this["SelvaTiaConnectionString4"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=workstation2.example;Initial Catalog=ModelData;Integrated Security=True")]
        public string SelvaTiaConnectionString5 {
            get {
                return ((string)(this["SelvaTiaConnectionString5"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver1.example;Initial Catalog=ModelData;Persist Security Info=True;U" +
            "ser ID=appuser")]
        public string SelvaTiaConnectionString6 {
            get {
                return ((string)(this["SelvaTiaConnectionString6"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver2.example;Initial Catalog=ModelData;Persist Security Info=True;Use" +
            "r ID=appuser")]
        public string SelvaTiaConnectionString7 {
            get {
                return ((string)(this["SelvaTiaConnectionString7"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver2.example;Initial Catalog=ModelData;User ID=appuser")]
        public string SelvaTiaConnectionString8 {
            get {
                return ((string)(this["SelvaTiaConnectionString8"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver2.example;Initial Catalog=ModelData;Integrated Security=True;Connec" +
            "t Timeout=30;Encrypt=False;TrustServerCertificate=False")]
        public string SelvaTiaConnectionString9 {
            get {
                return ((string)(this["SelvaTiaConnectionString9"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver2.example;Initial Catalog=ModelData;Integrated Security=True")]
        public string SelvaTiaConnectionString10 {
            get {
                return ((string)(this["SelvaTiaConnectionString10"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver2.example;Initial Catalog=ModelData;Persist Security Info=True;Use" +
            "r ID=appuser")]
        public string SelvaTiaConnectionString11 {
            get {
                return ((string)(this["SelvaTiaConnectionString11"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver2.example;Initial Catalog=ModelData;User ID=appuser;Encrypt" +
            "=False;TrustServerCertificate=True")]
        public string SelvaTiaConnectionString12 {
            get {
                return ((string)(this["SelvaTiaConnectionString12"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbserver2.example;Initial Catalog=ModelData;User ID=appuser;Password=<password>" +
            ";Connect Timeout=30;Encrypt=False;TrustServerCertificate=False")]
        public string SelvaTiaConnectionString13 {
            get {
                return ((string)(this["SelvaTiaConnectionString13"]));
            }
        }
    }
}
