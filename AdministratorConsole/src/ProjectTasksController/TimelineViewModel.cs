/*
 * Supplies a task timeline for one date and task processor, with regular and timed-out tasks kept
 * apart and a project list used for name lookup. The constructor sets every collection to an empty
 * list and the processor to an empty string, so the getters and factory methods meet no null
 * before data is loaded. Both factory methods hand these same list references to the selector and
 * timeline models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class TimelineViewModel : ProjectControllerViewModel
	{
	    public TimelineViewModel()
	    {
	        Projects = new List<Project>();
	        TaskProcessorNames = new List<string>();
	        TaskProcessors = new List<TaskProcessor>();
	        SelectedTaskProcessor = string.Empty;
	        Tasks = new List<TimelineTask>();
	        TimedOutTasks = new List<TimelineTask>();
	        IsPopout = false;
	    }

		public IList<Project> Projects { get; set; }
		public IList<string> TaskProcessorNames { get; set; }
		public IList<TaskProcessor> TaskProcessors { get; set; }
		public string SelectedTaskProcessor { get; set; }
		public IList<TimelineTask> Tasks { get; set; }
        public IList<TimelineTask> TimedOutTasks { get; set; }
        public IList<TimelineTask> AllTasks
        {
            get
            {
                // Builds a fresh list on each read, with tasks first and timed-out tasks after.
                // Adding to or removing from it changes neither source list.
                var allTasks = new List<TimelineTask>();
                allTasks.AddRange(Tasks);
                allTasks.AddRange(TimedOutTasks);
                return allTasks;
            }
        }
        public DateTime SelectedDate { get; set; }
        public bool IsPopout { get; set; }

        public TaskTimelineSelectViewModel GetTaskTimelineSelectViewModel()
		{
			return new TaskTimelineSelectViewModel(TaskProcessorNames, TaskProcessors, SelectedTaskProcessor, SelectedDate);
		}

		public TaskTimelineViewModel GetTaskTimelineViewModel()
		{
			return new TaskTimelineViewModel(CurrentProject, SelectedDate, SelectedTaskProcessor, TaskProcessorNames, TaskProcessors, Tasks, TimedOutTasks, IsPopout);
		}

		public string GetProjectName(int projectId)
		{
			// Collects every project with the given id and uses the first match. For example, with
			// projects 3 and 7 loaded, id 7 returns that project's name and id 9 returns " - ".
			List<Project> matchingProjects = Projects.Where(p => p.Id == projectId).ToList();

			if (matchingProjects.Count > 0)
			{
				return matchingProjects.First().Name;
			}

			return " - ";
		}
	}
}
