/*
 * Feeds the timeline overview page. It holds the selected date, the available and selected project
 * tags, and two sets of timeline schedules. The two Get methods split this state between the
 * selector partial and the timeline partial. AllTaskSchedules joins both schedule lists into one.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    public class TimelineOverviewViewModel
    {
        /// <summary>
        /// TimedOutTimelineTaskSchedules is not set here, so callers must assign it before reading
        /// AllTaskSchedules or calling GetTaskTimelineOverviewViewModel.
        /// </summary>
        public TimelineOverviewViewModel()
        {
            ProjectTags = new List<Tag>();
            TaskSchedules = new List<TimelineTaskSchedule>();
            SelectedProjectTags = new List<int>();
        }

        public IList<Tag> ProjectTags { get; set; }
        public IList<TimelineTaskSchedule> TaskSchedules { get; set; }
        public IList<TimelineTaskSchedule> TimedOutTimelineTaskSchedules { get; set; }
        /// <summary>
        /// Builds a new list on every read. The regular schedules come first and the timed-out ones
        /// follow, so 3 and 2 give five items in that order.
        /// </summary>
        public IList<TimelineTaskSchedule> AllTaskSchedules => [.. TaskSchedules, .. TimedOutTimelineTaskSchedules];
        public DateTime SelectedDate { get; set; }
        public IList<int> SelectedProjectTags { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public TaskTimelineOverviewSelectViewModel GetTaskTimelineOverviewSelectViewModel()
        {
            // Passes the selected date, all tags and the selected tag ids to the selector partial.
            return new TaskTimelineOverviewSelectViewModel(SelectedDate, ProjectTags, SelectedProjectTags);
        }

        public TaskTimelineOverviewViewModel GetTaskTimelineOverviewViewModel()
        {
            // Passes both schedule lists on separately, along with a fixed false flag.
            return new TaskTimelineOverviewViewModel(SelectedDate, TaskSchedules, TimedOutTimelineTaskSchedules, false);
        }
    }
}
