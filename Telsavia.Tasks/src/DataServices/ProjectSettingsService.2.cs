/*
 * Reads a project's settings by category and turns them into name/value dictionaries, boolean
 * flags and the file extensions to scan. Each query goes straight to the settings, plugin settings
 * or plugins data access, all built in the constructor from one connection string.
 * GetProjectSettingsForScan merges three of these sources in a fixed precedence.
 * GetSupportedExtensions reads the FileScanning category to choose between rvt, dwg and dst.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telsavia.Tasks.DataAccess;
using log4net;

namespace Telsavia.Tasks.DataServices
{
    internal class ProjectSettingsService
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectSettingsDataAccess _projSettings;
        private ProjectPluginsSettingsDataAccess _projPluginsSettings;
        private ProjectPluginsDataAccess _projectPluginDA;
        public ProjectSettingsService(string connectionString)
        {
            _projSettings = new ProjectSettingsDataAccess(connectionString);
            _projPluginsSettings = new ProjectPluginsSettingsDataAccess(connectionString);
            _projectPluginDA = new ProjectPluginsDataAccess(connectionString);
        }

        internal bool ProjectPluginExists(string plugin, string altPluginName)
        {
            return _projectPluginDA.Exists(plugin, altPluginName);
        }

        internal IDictionary<string, string> GetSettingsAsNameValue(int projectId, ProjectSettingCategoryType categoryName)
        {
            // ToDictionary throws when two settings share a name; GetProjectSettingsForScan
            // catches this and returns an empty result.
            var settings = _projSettings.GetSettings(projectId, categoryName).ToDictionary(x => x.Name, x => x.Value);
            return settings;
        }

        internal IDictionary<string, string> GetPluginSettingsAsNameValue(int projectId)
        {
            var settings = _projPluginsSettings.GetSettings(projectId);

            // Null from the data access is passed on as null rather than as an empty dictionary,
            // and callers check for it.
            if (settings == null)
                return null;

            return settings.ToDictionary(x => x.Name, x => x.Value);
        }
        internal IEnumerable<ProjectSetting> GetSettings(int projectId, ProjectSettingCategoryType categoryName)
        {
            return _projSettings.GetSettings(projectId, categoryName); ;
        }

        /// <summary>
        /// Name and value both match case-insensitively: "true" or "yes" gives true, and "false" or
        /// "no" gives false. Any other value, or a missing setting, gives defaultVal, so "1" with
        /// the default left at true returns true.
        /// </summary>
        internal bool GetSettingBool(int projectId, ProjectSettingCategoryType categoryName, string settingName, bool defaultVal = true)
        {
            var allSettings = _projSettings.GetSettings(projectId, categoryName);

            bool retVal = defaultVal;

            var aSetting = allSettings.FirstOrDefault(x => x.Name.ToLower() == settingName.ToLower());

            if (aSetting != null)
            {
                if (aSetting.Value.ToUpper() == true.ToString().ToUpper())
                    return true;



                if (aSetting.Value.ToUpper() == false.ToString().ToUpper())
                    return false;


                if (aSetting.Value.ToUpper() == "YES")
                    return true;


                if (aSetting.Value.ToUpper() == "NO")
                    return false;
            }

            return retVal;
        }

        internal IDictionary<string, string> GetProjectSettingsForScan(Project project)
        {
            try
            {
                // TaskParameters come first and win, and later sources only add keys not yet
                // present. If TaskParameters has Timeout=30 and FileScanning has Timeout=60, 30 is
                // kept. Plugin settings are added last on the same rule.
                IDictionary<string, string> settings = GetSettingsAsNameValue(project.Id, ProjectSettingCategoryType.TaskParameters);
                var fileScanSettings = GetSettingsAsNameValue( project.Id, ProjectSettingCategoryType.FileScanning);

                if (fileScanSettings != null)
                {
                    settings = settings.Concat(fileScanSettings.Where(x => !settings.ContainsKey(x.Key))).ToDictionary(x => x.Key, x => x.Value);
                }

                var pluginSettings = GetPluginSettingsAsNameValue(project.Id);

                if (pluginSettings != null)
                {
                    settings = settings.Concat(pluginSettings.Where(x => !settings.ContainsKey(x.Key))).ToDictionary(x => x.Key, x => x.Value);
                }

                return settings;


            }
            catch (System.Exception ex)
            {

                // Any failure, including a duplicate setting name, is logged and yields an empty
                // dictionary instead of propagating.
                _log.Error("Exception getting project settings for : " + project.Name, ex);

            }

            return new Dictionary<string, string>();

        }


        /// <summary>
        /// Holds the same single fallback GetSupportedExtensions uses, built as a new list on each
        /// call.
        /// </summary>
        internal static IList<string> GetDefaultSupportedExtensions()
        {
            var aList = new List<string>();

            aList.Add("rvt");

            return aList;
        }

        internal IList<string> GetSupportedExtensions(Project project)
        {
           
            IDictionary<string, string> settings = GetSettingsAsNameValue(project.Id, ProjectSettingCategoryType.FileScanning);

            // A project with no FileScanning settings falls back to rvt alone.
            if (settings == null || settings.Count == 0)
            {
                return new List<string> { "rvt" }; //We've always defaulted to Revit Support if no settings... it will pass the rvt to the ExtractAndMerge.
            }
            else
            {
                var returnVal = new List<string>();
                

                // FirstOrDefault on a dictionary yields a pair with a null Key when no key
                // matches, which the Key != null test catches. The key match and the "true"
                // comparison both ignore case. dst is added only when RevitServerVersion is FILE
                // in any case.
                if(settings.FirstOrDefault(x => x.Key.ToLower() == "autocadsupport" ).Key != null && settings.FirstOrDefault(x => x.Key.ToLower() == "autocadsupport" ).Value.ToLower() == "true")
                {
                    returnVal.Add("dwg");
                    if (project.RevitServerVersion.ToUpper() == "FILE")//File based projects can host AutoCAD DST type projects too.
                      returnVal.Add("dst"); 
                }
                   

                if (settings.FirstOrDefault(x => x.Key.ToLower() == "revitsupport").Key != null && settings.FirstOrDefault(x => x.Key.ToLower() == "revitsupport").Value.ToLower() == "true")
                    returnVal.Add("rvt");

                // Settings that enable neither format still give rvt, so autocadsupport=false
                // alone returns rvt. autocadsupport=true on a FILE project with revitsupport=false
                // returns dwg and dst.
                if (returnVal.Count == 0)
                    return new List<string> { "rvt" };
                else
                    return returnVal;
            }
        }

        //Keep this enum in sync with the one in DalrafenDataAccess.StoredProcedures.cs in 
        // ProcedureSetProjectSetting enum and TaskScheduler SchedulerContext.cs SettingType enum
        public enum ProjectSettingCategoryType
        {
            /// <summary>
            /// Explicit values keep each member's number fixed whatever the member order.
            /// </summary>
            Glue = 0,
            AutodeskViewer = 1,
            VelbedorViewer = 2,
            FileScanning = 3,
            BIM360Docs = 4,
            TaskParameters = 5,
        }
    }
}
