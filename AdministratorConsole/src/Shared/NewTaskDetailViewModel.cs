/*
 * Gathers what a new-task scheduling form needs: the schedule being created, project information,
 * lists of scopes, hours and minutes, post actions with the disabled ones, a template flag and a
 * weekly day limit. The three constructors assign the same values and differ only in how projects
 * are supplied: one project, a list of projects, or none. The only-on-change setting arrives as a
 * string, and two computed properties turn it into flags.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.Shared
{
    public class NewTaskDetailViewModel
    {
        /// <summary>
        /// Text that marks the only-on-change option as off; both the property initializer and
        /// OnlyOnChange compare against it.
        /// </summary>
        private const string ONLY_ON_CHANGE_DEFAULT = "false";

        /// <summary>
        /// Default for the optional day-limit argument of every constructor.
        /// </summary>
        private const Int32 DEFAULT_MAX_DAYS_FOR_WEEKLY_SCHEDULED_TASKS = 7;

        public String DefaultOnlyOnChange { get; set; } = ONLY_ON_CHANGE_DEFAULT;

        /// <summary>
        /// Single-project form: CurrentProject is set and Projects is left null, so code reading
        /// Projects after this overload gets null.
        /// </summary>
        public NewTaskDetailViewModel(TaskSchedule taskSchedule, Project project, IList<String> taskScopes, IList<String> taskScheduleHours, IList<String> taskScheduleMinutes, Dictionary<String, String> postActions, IList<String> disabledPostActions, String defaultOnlyOnChange, Boolean isTemplate = false, Int32 maxDaysForWeeklyScheduledTasks = DEFAULT_MAX_DAYS_FOR_WEEKLY_SCHEDULED_TASKS)
        {
            NewTaskSchedule = taskSchedule;
            CurrentProject = project;
            Projects = null;
            TaskScopes = taskScopes;
            TaskScheduleHours = taskScheduleHours;
            TaskScheduleMinutes = taskScheduleMinutes;
            PostActions = postActions;
            DisabledPostActions = disabledPostActions;
            DefaultOnlyOnChange = defaultOnlyOnChange;
            IsTemplate = isTemplate;
            MaxDaysForWeeklyScheduledTasks = maxDaysForWeeklyScheduledTasks;
        }

        /// <summary>
        /// Project-list form: CurrentProject stays null and Projects is whatever list the caller
        /// passes.
        /// </summary>
        public NewTaskDetailViewModel(TaskSchedule taskSchedule, IList<Project> projects, IList<String> taskScopes, IList<String> taskScheduleHours, IList<String> taskScheduleMinutes, Dictionary<String, String> postActions, IList<String> disabledPostActions, String defaultOnlyOnChange, Boolean isTemplate = false, Int32 maxDaysForWeeklyScheduledTasks = DEFAULT_MAX_DAYS_FOR_WEEKLY_SCHEDULED_TASKS)
        {
            NewTaskSchedule = taskSchedule;
            CurrentProject = null;
            Projects = projects;
            TaskScopes = taskScopes;
            TaskScheduleHours = taskScheduleHours;
            TaskScheduleMinutes = taskScheduleMinutes;
            PostActions = postActions;
            DisabledPostActions = disabledPostActions;
            DefaultOnlyOnChange = defaultOnlyOnChange;
            IsTemplate = isTemplate;
            MaxDaysForWeeklyScheduledTasks = maxDaysForWeeklyScheduledTasks;
        }

        /// <summary>
        /// No-project form: CurrentProject is null, but Projects is an empty list, so it can be
        /// enumerated without a null check.
        /// </summary>
        public NewTaskDetailViewModel(TaskSchedule taskSchedule, IList<String> taskScopes, IList<String> taskScheduleHours, IList<String> taskScheduleMinutes, Dictionary<String, String> postActions, IList<String> disabledPostActions, String defaultOnlyOnChange, Boolean isTemplate = false, Int32 maxDaysForWeeklyScheduledTasks = DEFAULT_MAX_DAYS_FOR_WEEKLY_SCHEDULED_TASKS)
        {
            NewTaskSchedule = taskSchedule;
            CurrentProject = null;
            Projects = new List<Project>();
            TaskScopes = taskScopes;
            TaskScheduleHours = taskScheduleHours;
            TaskScheduleMinutes = taskScheduleMinutes;
            PostActions = postActions;
            DisabledPostActions = disabledPostActions;
            DefaultOnlyOnChange = defaultOnlyOnChange;
            IsTemplate = isTemplate;
            MaxDaysForWeeklyScheduledTasks = maxDaysForWeeklyScheduledTasks;
        }

        public Project CurrentProject { get; set; }

        public IList<Project> Projects { get; set; }

        public TaskSchedule NewTaskSchedule { get; set; }

        public IList<String> TaskScopes { get; set; }

        public IList<String> TaskScheduleHours { get; set; }

        public IList<String> TaskScheduleMinutes { get; set; }

        public Dictionary<String, String> PostActions { get; set; }

        public IList<String> DisabledPostActions { get; set; }

        /// <summary>
        /// True for any value other than "false", ignoring case: "True" and "force true" both give
        /// true, while "False" gives false. DefaultOnlyOnChange must not be null, because Equals is
        /// called on it.
        /// </summary>
        public Boolean OnlyOnChange => !DefaultOnlyOnChange.Equals(ONLY_ON_CHANGE_DEFAULT, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Only the text "force true", in any case, locks the option; that same value also makes
        /// OnlyOnChange true.
        /// </summary>
        public Boolean LockOnlyOnChangeOption => DefaultOnlyOnChange.Equals("force true", StringComparison.OrdinalIgnoreCase);

        public Boolean IsTemplate { get; set; }

        public Int32 MaxDaysForWeeklyScheduledTasks { get; set; }

        /// <summary>
        /// With the default limit this reads "Admin: Max 7 days".
        /// </summary>
        public String MaxDaysMessage => $"Admin: Max {MaxDaysForWeeklyScheduledTasks} days";
    }
}
