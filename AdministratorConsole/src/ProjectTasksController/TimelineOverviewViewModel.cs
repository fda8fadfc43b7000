/*
 * Supplies a project's task timeline for one selected date, with regular and timed-out schedules
 * kept in separate lists. The two factory methods build the date selector and the overview from
 * these fields, and AllTaskSchedules joins the two lists on demand.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Models.Shared;
using AdministratorConsole.Core.Models.DB;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class TimelineOverviewViewModel : ProjectControllerViewModel
	{
	    public TimelineOverviewViewModel()
	    {
	        TimelineTaskSchedules = new List<TimelineTaskSchedule>();
        }

		public DateTime SelectedDate { get; set; }
		public IList<TimelineTaskSchedule> TimelineTaskSchedules { get; set; }
        /// <summary>
        /// Unlike the regular list, this one gets no default in the constructor.
        /// </summary>
        public IList<TimelineTaskSchedule> TimedOutTimelineTaskSchedules { get; set; }
        public IList<TimelineTaskSchedule> AllTaskSchedules
	    {
	        get
	        {
	            // Builds a new list on each read, with regular schedules first and timed-out ones
	            // after. If TimedOutTimelineTaskSchedules is still null, AddRange throws.
	            var taskSchedules = new List<TimelineTaskSchedule>();
                taskSchedules.AddRange(TimelineTaskSchedules);
	            taskSchedules.AddRange(TimedOutTimelineTaskSchedules);
	            return taskSchedules;
	        }
	    }

		public TaskTimelineOverviewSelectViewModel GetTaskTimelineOverviewSelectViewModel()
		{
			return new TaskTimelineOverviewSelectViewModel(SelectedDate);
		}

		public TaskTimelineOverviewViewModel GetTaskTimelineOverviewViewModel()
		{
			return new TaskTimelineOverviewViewModel(CurrentProject, CurrentUser, SelectedDate, TimelineTaskSchedules, TimedOutTimelineTaskSchedules, true);
		}
	}
}
