/*
 * Backs a task processor dropdown and a date choice. The offices list is rebuilt from
 * TaskProcessors on every read. GetSelectedServerIndex maps the selected server name to a dropdown
 * position, assuming two fixed entries come before the processors, which follow in list order.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.Shared
{
    public class TaskTimelineSelectViewModel
    {
        public TaskTimelineSelectViewModel(IList<string> taskProcessorNames, IList<TaskProcessor> taskProcessors, string selectedTaskProcessor, DateTime selectedDate)
        {
            TaskProcessorNames = taskProcessorNames;
            TaskProcessors = taskProcessors;
            SelectedTaskProcessor = selectedTaskProcessor;
            SelectedDate = selectedDate;
        }

        public IList<string> TaskProcessorNames { get; set; }
        public IList<TaskProcessor> TaskProcessors { get; set; }
        public IList<string> TaskProcessorOffices
        {
            get
            {
                // Processors with no office are skipped. Distinct runs on the office objects
                // before their names are taken.
                return TaskProcessors.Where(tp => tp.Office != null).Select(tp => tp.Office).Distinct().Select(o => o.Name).ToList();
            }
        }

        public string SelectedTaskProcessor { get; set; }
        public DateTime SelectedDate { get; set; }

        /// <summary>
        /// Returns 0 for no selection or no match, 1 for "-1", and otherwise the matching
        /// processor's index plus 2. Matching ignores case and surrounding spaces, e.g. " SRV2 "
        /// matching the processor at index 1 gives 3.
        /// </summary>
        public int GetSelectedServerIndex()
        {
            if (string.IsNullOrEmpty(SelectedTaskProcessor))
            {
                return 0;
            }

            if (SelectedTaskProcessor == "-1")
            {
                return 1;
            }

            for (var i = 0; i < TaskProcessors.Count; i++)
            {
                if (TaskProcessors[i].Server.Trim().ToLower() ==
                    SelectedTaskProcessor.Trim().ToLower())
                {
                    return i + 2;
                }
            }

            return 0;
        }
    }
}
