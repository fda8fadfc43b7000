/*
 * Reads per-project settings and plugin settings through three data-access objects built from one
 * connection string. It returns them as name-value maps, booleans and lists of file extensions.
 * Settings are grouped by ProjectSettingCategoryType. GetProjectSettingsForScan merges
 * TaskParameters, FileScanning and plugin settings into one dictionary, where earlier sources win
 * on duplicate names. GetSupportedExtensions works out which file types to scan from FileScanning
 * flags and falls back to rvt alone.
 */
using System.Collections.Generic;
using System.Linq;
using Telsavia.Tasks.DataAccess;
using log4net;

namespace Telsavia.Tasks.DataServices
{
    internal class ProjectSettingsService
    {

        private static readonly ILog _log = LogManager.GetLogger(
                    System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectSettingsDataAccess _projSettings;
        private ProjectPluginsSettingsDataAccess _projPluginsSettings;
        private ProjectPluginsDataAccess _projectPluginDA;
        
        /// <summary>
        /// Category passed to the settings store to pick one group of a project's settings.
        /// </summary>
        public enum ProjectSettingCategoryType
        {
            Glue, AutodeskViewer, VelbedorViewer, FileScanning, BIM360Docs, TaskParameters
        }


        public ProjectSettingsService(string connectionString)
        {
            _projSettings = new Telsavia.Tasks.DataAccess.ProjectSettingsDataAccess(connectionString);
            _projPluginsSettings = new ProjectPluginsSettingsDataAccess(connectionString);
            _projectPluginDA = new Telsavia.Tasks.DataAccess.ProjectPluginsDataAccess(connectionString);
        }


        internal bool ProjectPluginExists(string plugin, string altPluginName)
        {
            return _projectPluginDA.Exists(plugin, altPluginName);
        }


        /// <summary>
        /// ToDictionary throws on duplicate names within the category, and names differing only in
        /// case are kept as separate keys.
        /// </summary>
        internal IDictionary<string, string> GetSettingsAsNameValue(int projectId, ProjectSettingCategoryType categoryName)
        {
            return _projSettings.GetSettings(projectId, categoryName)
                .ToDictionary(x => x.Name, x => x.Value);
        }
        internal IDictionary<string, string> GetPluginSettingsAsNameValue(int projectId )
        {
            var settings = _projPluginsSettings.GetSettings(projectId);

            // A null result from the store is passed on as null; GetSettingsAsNameValue makes no
            // such check.
            if (settings == null)
            {
                return null;
            }
            return settings.ToDictionary(x => x.Name, x => x.Value);
        }


        internal IEnumerable<ProjectSetting> GetSettings(int projectId, ProjectSettingCategoryType categoryName)
        {
            return _projSettings.GetSettings(projectId, categoryName);
        }

        /// <summary>
        /// Takes the first setting whose name matches, ignoring case, and maps True or Yes to true
        /// and False or No to false, also ignoring case. Any other value, or no such setting, gives
        /// defaultVal, which is true unless passed; for example, "no" gives false and "1" gives
        /// defaultVal.
        /// </summary>
        internal bool GetSettingBool(int projectId, ProjectSettingCategoryType categoryName, string settingName, bool defaultVal = true)
        {
            var projSetting = _projSettings.GetSettings(projectId, categoryName);
            return
                projSetting.FirstOrDefault(x => x.Name.ToLower() == settingName.ToLower()) != null
                ?
                  projSetting.FirstOrDefault(x => x.Name.ToLower() == settingName.ToLower()).Value.ToUpper() == true.ToString().ToUpper()
                    ? true
                    : projSetting.FirstOrDefault(x => x.Name.ToLower() == settingName.ToLower())
                          .Value.ToUpper() == false.ToString().ToUpper()
                          ? false
                          : projSetting.FirstOrDefault(x => x.Name.ToLower() == settingName.ToLower())
                                .Value.ToUpper() == "YES"
                                ? true
                                : projSetting.FirstOrDefault(x => x.Name.ToLower() == settingName.ToLower())
                                      .Value.ToUpper() == "NO"
                                      ? false
                                      : defaultVal
                : defaultVal;

        }

        internal IDictionary<string, string> GetProjectSettingsForScan(Project project)
        {
            try
            {
                
                // TaskParameters is read first, so its values win over FileScanning and plugin
                // settings with the same name.
                var settings = GetSettingsAsNameValue(project.Id, ProjectSettingsService.ProjectSettingCategoryType.TaskParameters);
                var fileScanning = GetSettingsAsNameValue(project.Id, ProjectSettingsService.ProjectSettingCategoryType.FileScanning);

                if (fileScanning != null)
                {
                    // Only FileScanning keys not already present are added; for example, if both
                    // hold "Mode", the TaskParameters value stays.
                    settings = settings.Concat(fileScanning.Where(x => !settings.ContainsKey(x.Key)))
                                   .ToDictionary(x => x.Key, x => x.Value);
                }

                var pluginSettings = GetPluginSettingsAsNameValue(project.Id);

                if (pluginSettings != null)
                {
                    settings = settings.Concat(pluginSettings.Where(x => !settings.ContainsKey(x.Key)))
                        .ToDictionary(x => x.Key, x => x.Value);
                }

                return settings;
              
            }
            catch (System.Exception ex)
            {
                // Any failure, such as duplicate setting names, is logged and gives an empty
                // dictionary instead of partial settings.
                _log.Error("Exception getting project settings for : " + project.Name, ex);
            }

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// The same single rvt fallback that GetSupportedExtensions returns.
        /// </summary>
        internal static IList<string> GetDefaultSupportedExtensions()
        {
            return new List<string>() { "rvt" };
        }
        internal IList<string> GetSupportedExtensions(Project project)
        {
            var filesValues = GetSettingsAsNameValue(project.Id, ProjectSettingsService.ProjectSettingCategoryType.FileScanning);
            
            if (filesValues == null || filesValues.Count == 0)
            {
                //Revit is the default 
                return new List<string>() { "rvt" };
            }

            IList<string> supportedExtensions = new List<string>();
            
            // The key match ignores case, and the value must equal "true" ignoring case; a missing
            // key shows up as the default KeyValuePair, whose Key is null.
            var acadValue = filesValues.FirstOrDefault(x => x.Key.ToLower() == "autocadsupport");
            if (acadValue.Key != null && filesValues.FirstOrDefault(x => x.Key.ToLower() == "autocadsupport").Value.ToLower() == "true")
            {
                supportedExtensions.Add("dwg");
                //Only the fileserver will support the DST
                if (project.RevitServerVersion.ToUpper() == "FILE") 
                {
                    supportedExtensions.Add("dst");
                }
                
            }

            var revitValue = filesValues.FirstOrDefault(x => x.Key.ToLower() == "revitsupport") ;

            if ( revitValue.Key != null && filesValues.FirstOrDefault(x => x.Key.ToLower() == "revitsupport").Value.ToLower() == "true" )
            {                
                supportedExtensions.Add("rvt");                
            }

            // If no flag is true, for example both set to false, the result is still rvt alone;
            // otherwise the order is dwg, dst, rvt.
            if (supportedExtensions.Count == 0)
            {
                //Revit is the default 
                return new List<string>() { "rvt" };
            }

            return supportedExtensions;
        }
    }
}
