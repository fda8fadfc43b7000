/*
 * Bundles what a task timeline overview renders for one date: the scheduled tasks and, in a
 * separate list, the tasks that timed out. IsProjectTimeline marks whether the view is scoped to a
 * project. The first constructor also records the current project and user. The second leaves both
 * null, so any code reading CurrentProject or CurrentUser has to allow for null.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.Shared
{
    public class TaskTimelineOverviewViewModel
    {
        public TaskTimelineOverviewViewModel(Project project, RevitUser revitUser, DateTime selectedDate, IList<TimelineTaskSchedule> taskSchedules, IList<TimelineTaskSchedule> timedOutTaskSchedules, bool isProjectTimeline)
        {
            CurrentProject = project;
            CurrentUser = revitUser;
            IsProjectTimeline = isProjectTimeline;
            SelectedDate = selectedDate;
            TaskSchedules = taskSchedules;
            TimedOutTaskSchedules = timedOutTaskSchedules;
        }

        /// <summary>
        /// Used where there is no project or user context.
        /// </summary>
        public TaskTimelineOverviewViewModel(DateTime selectedDate, IList<TimelineTaskSchedule> taskSchedules, IList<TimelineTaskSchedule> timedOutTaskSchedules, bool isProjectTimeline)
        {
            CurrentProject = null;
            CurrentUser = null;
            IsProjectTimeline = isProjectTimeline;
            SelectedDate = selectedDate;
            TaskSchedules = taskSchedules;
            TimedOutTaskSchedules = timedOutTaskSchedules;
        }

        public Project CurrentProject { get; set; }
        public RevitUser CurrentUser { get; set; }
        public bool IsProjectTimeline { get; set; }
        public DateTime SelectedDate { get; set; }
        public IList<TimelineTaskSchedule> TaskSchedules { get; set; }
        public IList<TimelineTaskSchedule> TimedOutTaskSchedules { get; set; }
    }
}
