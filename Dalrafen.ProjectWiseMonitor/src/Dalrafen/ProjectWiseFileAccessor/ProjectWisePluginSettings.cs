using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dalrafen.ProjectWiseFileAccessor
{
    /// <summary>
    /// These are settings for connecting to ProjectWise
    /// </summary>
    class ProjectWisePluginSettings
    {
        /// <summary>
        /// ProjectWise datasource
        /// </summary>
        internal string DataSource { get; set; }

        /// <summary>
        /// ProjectWise server
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// User that we will be using to connect to ProjectWise
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Password for the user we will be using to connect to ProjectWise (encrypted)
        /// </summary>
        public string Password { get; set; }
        
        public bool isValid()
        {
            return !string.IsNullOrEmpty(this.DataSource) && !string.IsNullOrEmpty(this.Server) && !string.IsNullOrEmpty(this.User);
        }

        internal void Clear()
        {
            this.DataSource = "";
            this.Server = "";
        }

        /// <summary>
        /// Used to split server and ds given as "server:ds".
        /// A value without a colon is taken as the ds.
        /// </summary>
        public static void GetServerAndDSFromCombined(string combined, ref string server, ref string ds)
        {
            string[] parts = string.IsNullOrEmpty(combined) ? new string[0] : combined.Split(':');
            if (parts.Length == 0)
            {
                return;
            }
            if (parts.Length == 1)
            {
                ds = combined;
                return;
            }
            server = parts[0];
            ds = parts[1];
        }

        /// Gets a PW connection settings from the customer plugin config settings
        /// DataSource is what is in the Drawing Server URL
        public static ProjectWisePluginSettings Get(string projectDataSource, IDictionary<string, string> allSettings, Action<string> log)
        {
            var pwSettings = new ProjectWisePluginSettings();

            var defSrv = allSettings.FirstOrDefault(s => s.Key.ToUpper() == ProjectWiseSettingsConsts.Server.ToUpper());
            string value = defSrv.Value;

            string defDs = allSettings.FirstOrDefault(s => s.Key.ToUpper() == ProjectWiseSettingsConsts.Database.ToUpper()).Value;

            pwSettings.User = allSettings.FirstOrDefault(s => s.Key.ToUpper() == ProjectWiseSettingsConsts.UserName.ToUpper()).Value;
            pwSettings.Password = allSettings.FirstOrDefault(s => s.Key.ToUpper() == ProjectWiseSettingsConsts.Password.ToUpper()).Value;
            if (log != null)
            {
                log.Invoke($"Projectwise Combined setting: {projectDataSource}, Default server {value}");
            }

            string server = "";
            ProjectWisePluginSettings.GetServerAndDSFromCombined(projectDataSource, ref server, ref defDs);


            pwSettings.Server = !string.IsNullOrEmpty(server) ? server : value;
            pwSettings.DataSource = defDs;

            if (string.IsNullOrEmpty(pwSettings.Server)) throw new ApplicationException($"No server found in : {projectDataSource}");
            if (string.IsNullOrEmpty(pwSettings.DataSource)) throw new ApplicationException($"No datasource found in : {projectDataSource}");
            return pwSettings;
        }

       
        internal static string GetHash(ProjectWisePluginSettings settings)
        {
            var srv = $"{settings.Server.ToLower()}_{settings.DataSource.ToLower()}_{settings.User.ToLower()}_{settings.Password?.ToLower()}";
            var bytes = Encoding.Unicode.GetBytes(srv);
            return Convert.ToBase64String( SHA256.Create().ComputeHash(bytes));
        }
    }
}
