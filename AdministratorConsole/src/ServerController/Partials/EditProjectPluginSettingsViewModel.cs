/*
 * Holds the state for editing one project plugin setting: the setting itself, its editable name,
 * the available templates and the stored values. Views look up a stored value by setting name
 * through GetProjectPluginSettingValue.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class EditProjectPluginSettingsViewModel
    {
        #region Public Constructors

        public EditProjectPluginSettingsViewModel()
        {
            ProjectPluginSettingTemplates = new List<ProjectPluginSettingTemplate>();
            ProjectPluginSettingValues = new List<ProjectPluginSettingValue>();
        }

        /// <summary>
        /// Copies the name from the given setting, so a null projectPluginSetting throws here. The
        /// given value list is stored by reference, and the templates start empty.
        /// </summary>
        public EditProjectPluginSettingsViewModel(ProjectPluginSetting projectPluginSetting, IList<ProjectPluginSettingValue> projectPluginSettingValues)
        {
            ProjectPluginSetting = projectPluginSetting;
            Name = projectPluginSetting.Name;
            ProjectPluginSettingTemplates = new List<ProjectPluginSettingTemplate>();
            ProjectPluginSettingValues = projectPluginSettingValues;
        }

        #endregion Public Constructors

        #region Public Properties

        [Required(ErrorMessage = "*Required")]
        public string Name { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns the value of the first entry whose name matches settingName ignoring case, so
        /// port matches Port. If nothing matches, or the list is empty, it returns an empty string
        /// rather than null.
        /// </summary>
        public string GetProjectPluginSettingValue(string settingName)
        {
            foreach(ProjectPluginSettingValue projectPluginSettingValue in ProjectPluginSettingValues)
            {
                if(projectPluginSettingValue.Name.Equals(settingName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return projectPluginSettingValue.Value;
                }
            }

            return string.Empty;
        }

        #endregion Public Methods

        #region Properties

        public ProjectPluginSetting ProjectPluginSetting { get; set; }
        public IList<ProjectPluginSettingTemplate> ProjectPluginSettingTemplates { get; set; }
        public IList<ProjectPluginSettingValue> ProjectPluginSettingValues { get; set; }
        #endregion Properties
    }
}
