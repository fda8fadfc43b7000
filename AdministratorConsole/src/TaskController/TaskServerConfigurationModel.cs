/*
 * Models task server settings as a two-level tree. The top level is a list of named categories,
 * and each category holds a list of settings. The constructors create every list empty, so a view
 * can walk both levels without null checks.
 */
using System.Collections.Generic;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    public class TaskServerConfigurationModel
    {
        public TaskServerConfigurationModel()
        {
            Categories = new List<TaskServerConfigurationCategoryModel>();
        }
		
		public IList<TaskServerConfigurationCategoryModel> Categories { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }

    public class TaskServerConfigurationCategoryModel
    {
        public TaskServerConfigurationCategoryModel()
        {
            Settings = new List<TaskServerConfigurationSettingModel>();
        }
			
        public string Name { get; set; }
        public IList<TaskServerConfigurationSettingModel> Settings { get; set; }
    }

    public class TaskServerConfigurationSettingModel
    {
        public TaskServerConfigurationSettingModel()
        {
            // Value starts as an empty string rather than null, so a setting that is never
            // assigned still renders and compares as a string.
            Value = "";
        }

        public int Id { get; set; }
        public string Group { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
        public string Value { get; set; }
        public string DisplayName { get; set; }
        public string Tooltip { get; set; }
    }
}
