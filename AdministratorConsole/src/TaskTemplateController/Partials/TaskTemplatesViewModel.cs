/*
 * Pairs each task template with the task schedules created from it, for the templates list. The
 * constructor starts both lists empty, and GetAllTaskTemplates does the grouping when it is
 * called.
 */
using System.Collections.Generic;
using System.Linq;

using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskTemplateController.Partials
{
    public class TaskTemplatesViewModel
    {
        public TaskTemplatesViewModel()
        {
            TaskTemplates = new List<TaskSchedule>();
            TaskSchedules = new List<TaskSchedule>();
        }

        public IList<TaskSchedule> TaskTemplates { get; set; }
        public IList<TaskSchedule> TaskSchedules { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Keeps the order of TaskTemplates. A template with no schedules gets an empty list, and
        /// schedules whose TaskTemplateId matches no template are left out. It scans every schedule
        /// once per template.
        /// </summary>
        public IList<TaskTemplateInline> GetAllTaskTemplates()
        {
            var taskTemplateInlines = new List<TaskTemplateInline>();
            foreach (var taskTemplate in TaskTemplates)
            {
                taskTemplateInlines.Add(new TaskTemplateInline(taskTemplate, TaskSchedules.Where(ts => ts.TaskTemplateId == taskTemplate.Id).ToList()));
            }
            return taskTemplateInlines;
        }
    }
}
