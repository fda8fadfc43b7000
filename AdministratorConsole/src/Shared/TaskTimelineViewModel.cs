/*
 * Packages timeline data for one selected date: tasks, timed-out tasks, task processors and their
 * names, an optional project and a popout flag. The selected processor string drives FilteredTasks
 * and FilteredTimedOutTasks, which apply identical matching rules to their own list on every read.
 * When nothing is selected, they return the raw list. A selection can name one server, use "-1"
 * for tasks without a server, or use an "office: " prefix, which TaskProcessors resolves to that
 * office's servers. AllTasks joins the two raw lists without filtering.
 */
using System;
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.Shared
{
    public class TaskTimelineViewModel
    {
        /// <summary>
        /// Builds the model without a project, leaving SelectedProject null; it is otherwise
        /// identical to the project overload.
        /// </summary>
        public TaskTimelineViewModel(DateTime selectedDate, String selectedTaskProcessor, IList<String> taskProcessorNames, IList<TaskProcessor> taskProcessors, IList<TimelineTask> tasks, IList<TimelineTask> timedOutTasks, Boolean isPopout)
        {
            SelectedProject = null;
            SelectedDate = selectedDate;
            TaskProcessorNames = taskProcessorNames;
            TaskProcessors = taskProcessors;
            SelectedTaskProcessor = selectedTaskProcessor;
            Tasks = tasks;
            TimedOutTasks = timedOutTasks;
            IsPopout = isPopout;
        }

        /// <summary>
        /// Same assignments as the first constructor, but records the given project as
        /// SelectedProject.
        /// </summary>
        public TaskTimelineViewModel(Project project, DateTime selectedDate, String selectedTaskProcessor, IList<String> taskProcessorNames, IList<TaskProcessor> taskProcessors, IList<TimelineTask> tasks, IList<TimelineTask> timedOutTasks, Boolean isPopout)
        {
            SelectedProject = project;
            SelectedDate = selectedDate;
            TaskProcessorNames = taskProcessorNames;
            TaskProcessors = taskProcessors;
            SelectedTaskProcessor = selectedTaskProcessor;
            Tasks = tasks;
            TimedOutTasks = timedOutTasks;
            IsPopout = isPopout;
        }

        public Project SelectedProject { get; set; }

        public DateTime SelectedDate { get; set; }

        public Boolean IsPopout { get; set; }

        public IList<String> TaskProcessorNames { get; set; }

        public IList<TaskProcessor> TaskProcessors { get; set; }

        /// <summary>
        /// Null or empty means no filtering. Otherwise it holds a server name, "-1", or "office: "
        /// followed by an office name.
        /// </summary>
        public String SelectedTaskProcessor { get; set; }

        public IList<TimelineTask> Tasks { get; set; }

        public IList<TimelineTask> TimedOutTasks { get; set; }

        /// <summary>
        /// Rebuilt on every read; with no selection it returns the Tasks instance itself, not a
        /// copy.
        /// </summary>
        public IList<TimelineTask> FilteredTasks
        {
            get
            {
                if (!String.IsNullOrEmpty(SelectedTaskProcessor))
                {
                    Boolean isOffice = false;
                    String office = String.Empty;
                    List<TaskProcessor> taskProcessors = new List<TaskProcessor>();

                    // The prefix test ignores case, so "Office: Paris" matches too. Substring then
                    // drops the eight characters of "office: ", leaving "Paris", which is compared
                    // to office names ignoring case.
                    if (SelectedTaskProcessor.StartsWith("office: ", StringComparison.OrdinalIgnoreCase))
                    {
                        isOffice = true;
                        office = SelectedTaskProcessor.Substring("office: ".Length);

                        // Processors without an office are skipped, so Office.Name is never read
                        // on null.
                        taskProcessors = TaskProcessors
                            .Where(tp => tp.Office != null && tp.Office.Name.Equals(office, StringComparison.OrdinalIgnoreCase))
                            .ToList();
                    }

                    List<TimelineTask> tasks = new List<TimelineTask>();

                    foreach (TimelineTask task in Tasks)
                    {
                        // This runs before the empty-server check, so tasks with no server or the
                        // "-" server are kept only when the selection is "-1". A task with a real
                        // server still falls through and is kept only if its server equals "-1".
                        if (SelectedTaskProcessor == "-1" && (String.IsNullOrEmpty(task.ProcessingServer) || task.ProcessingServer == "-"))
                        {
                            tasks.Add(task);
                            continue;
                        }

                        // Outside the "-1" case, tasks without a server are dropped.
                        if (!String.IsNullOrEmpty(task.ProcessingServer))
                        {
                            if (isOffice)
                            {
                                // Keeps the task when its server equals, ignoring case, the Server
                                // of any processor found for the office.
                                if (taskProcessors.Any(tp => tp.Server.Equals(task.ProcessingServer, StringComparison.OrdinalIgnoreCase)))
                                {
                                    tasks.Add(task);
                                }
                            }
                            else
                            {
                                // Otherwise the selection is one server name, matched ignoring
                                // case.
                                if (task.ProcessingServer.Equals(SelectedTaskProcessor, StringComparison.OrdinalIgnoreCase))
                                {
                                    tasks.Add(task);
                                }
                            }
                        }
                    }

                    return tasks;
                }

                return Tasks;
            }
        }

        /// <summary>
        /// Same filter as FilteredTasks, applied to TimedOutTasks; any change to the rules must be
        /// made in both properties so the lists stay consistent.
        /// </summary>
        public IList<TimelineTask> FilteredTimedOutTasks
        {
            get
            {
                if (!String.IsNullOrEmpty(SelectedTaskProcessor))
                {
                    Boolean isOffice = false;
                    String office = String.Empty;
                    List<TaskProcessor> taskProcessors = new List<TaskProcessor>();

                    if (SelectedTaskProcessor.StartsWith("office: ", StringComparison.OrdinalIgnoreCase))
                    {
                        isOffice = true;
                        office = SelectedTaskProcessor.Substring("office: ".Length);

                        taskProcessors = TaskProcessors
                            .Where(tp => tp.Office != null && tp.Office.Name.Equals(office, StringComparison.OrdinalIgnoreCase))
                            .ToList();
                    }

                    List<TimelineTask> tasks = new List<TimelineTask>();

                    foreach (TimelineTask task in TimedOutTasks)
                    {
                        if (SelectedTaskProcessor == "-1" && (String.IsNullOrEmpty(task.ProcessingServer) || task.ProcessingServer == "-"))
                        {
                            tasks.Add(task);
                            continue;
                        }

                        if (!String.IsNullOrEmpty(task.ProcessingServer))
                        {
                            if (isOffice)
                            {
                                if (taskProcessors.Any(tp => tp.Server.Equals(task.ProcessingServer, StringComparison.OrdinalIgnoreCase)))
                                {
                                    tasks.Add(task);
                                }
                            }
                            else
                            {
                                if (task.ProcessingServer.Equals(SelectedTaskProcessor, StringComparison.OrdinalIgnoreCase))
                                {
                                    tasks.Add(task);
                                }
                            }
                        }
                    }

                    return tasks;
                }

                return TimedOutTasks;
            }
        }

        /// <summary>
        /// Builds a fresh list with Tasks first, then TimedOutTasks, and does not remove
        /// duplicates. Both lists must be non-null, because AddRange rejects null.
        /// </summary>
        public IList<TimelineTask> AllTasks
        {
            get
            {
                List<TimelineTask> allTasks = new List<TimelineTask>();
                allTasks.AddRange(Tasks);
                allTasks.AddRange(TimedOutTasks);
                return allTasks;
            }
        }
    }
}
