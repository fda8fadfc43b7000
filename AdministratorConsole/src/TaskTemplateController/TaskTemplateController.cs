/*
 * Models for the task template pages: the edit and new models extend
 * TaskTemplateControllerViewModel, while the index model hands its templates and schedules to a
 * partial through GetTaskTemplatesViewModel. Only the new model starts a list empty (UserRoles);
 * the index lists stay null until set.
 */
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;
using System.Collections.Generic;

namespace AdministratorConsole.Models.TaskTemplateController
{
    public class EditViewModel : TaskTemplateControllerViewModel
    {
        public EditViewModel()
        {
            // Empty rather than null, so a view can use ReturnTo directly when no return target is
            // given.
            ReturnTo = string.Empty;
        }

        public TaskSchedule CurrentTaskSchedule { get; set; }
        public string CurrentTaskSchedulePostTaskActionParameters { get; set; }
        public string ReturnTo { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }

    

    public class IndexViewModel
    {        
        public IList<string> AvailableTasks { get; set; }
        public IList<TaskSchedule> TaskTemplates { get; set; }
        public IList<TaskSchedule> TaskSchedules { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// Shares the TaskTemplates and TaskSchedules lists by reference; AvailableTasks and
        /// MenuNavigationModel are not passed on.
        /// </summary>
        public Partials.TaskTemplatesViewModel GetTaskTemplatesViewModel()
        {
            return new Partials.TaskTemplatesViewModel()
            {
                TaskTemplates = TaskTemplates,
                TaskSchedules = TaskSchedules
            };
        }
    }

    public class NewViewModel : TaskTemplateControllerViewModel
    {
        public NewViewModel()
        {
            UserRoles = new List<UserRole>();
        }

        public TaskSchedule NewTaskSchedule { get; set; }
        public List<UserRole> UserRoles { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// Maps a flag to the literal text "required" or an empty string: GetRequired(true) gives
        /// "required", GetRequired(false) gives string.Empty.
        /// </summary>
        public string GetRequired(bool required)
        {
            if (required)
            {
                return "required";
            }

            return string.Empty;
        }
    }
}
