/*
 * Holds data for a task timeline page: projects, task processor names and objects, the selected
 * processor and date, normal and timed-out tasks, and a pop-out flag. The constructor gives all
 * five lists an empty value and the selection an empty string, while SelectedDate stays at
 * DateTime's default until set. The two Get methods hand these fields on to the select and
 * timeline partial models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    public class TimelineViewModel
    {
        public TimelineViewModel()
        {
            Projects = new List<Project>();
            TaskProcessorNames = new List<string>();
            TaskProcessors = new List<TaskProcessor>();
            SelectedTaskProcessor = String.Empty;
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
                // Builds a new list on each read, normal tasks first and timed-out ones after, so
                // adding to the result changes neither source list.
                List<TimelineTask> allTasks = new List<TimelineTask>();
                allTasks.AddRange(Tasks);
                allTasks.AddRange(TimedOutTasks);
                return allTasks;
            }
        }

        public DateTime SelectedDate { get; set; }

        public bool IsPopout { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        public TaskTimelineSelectViewModel GetTaskTimelineSelectViewModel()
        {
            return new TaskTimelineSelectViewModel(TaskProcessorNames, TaskProcessors,
                SelectedTaskProcessor, SelectedDate);
        }

        public TaskTimelineViewModel GetTaskTimelineViewModel()
        {
            return new TaskTimelineViewModel(SelectedDate, SelectedTaskProcessor, TaskProcessorNames, TaskProcessors,
                Tasks, TimedOutTasks, IsPopout);
        }

        public string GetProjectName(int projectId)
        {
            // Returns the name of the first project with this id, or the placeholder " - " when no
            // project matches.
            List<Project> matches = Projects.Where(p => p.Id == projectId).ToList();
            if (matches.Count > 0)
            {
                return matches.First().Name;
            }
            return " - ";
        }
    }
}
