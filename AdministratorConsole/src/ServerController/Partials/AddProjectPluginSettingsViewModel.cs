/*
 * Holds the input for adding project plugin settings: a plugin type, a name and the setting
 * templates to offer, which start as an empty list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class AddProjectPluginSettingsViewModel
    {
        #region Public Constructors

        public AddProjectPluginSettingsViewModel()
        {
            ProjectPluginSettingTemplates = new List<ProjectPluginSettingTemplate>();
        }

        #endregion Public Constructors

        #region Public Properties

        public string ProjectPluginType { get; set; }
        /// <summary>
        /// Name must be given; model validation reports *Required when it is missing.
        /// </summary>
        [Required(ErrorMessage = "*Required")]
        public string Name { get; set; }
        public IList<ProjectPluginSettingTemplate> ProjectPluginSettingTemplates { get; set; }
        #endregion Public Properties
    }
}
