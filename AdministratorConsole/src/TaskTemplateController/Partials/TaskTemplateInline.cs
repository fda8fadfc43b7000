using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.TaskTemplateController.Partials
{
    /// <summary>
    /// A task template with the task schedules made from it.
    /// </summary>
    public class TaskTemplateInline
    {
        public TaskTemplateInline(TaskSchedule taskTemplate, List<TaskSchedule> taskSchedules)
        {
            TaskTemplate = taskTemplate;
            TaskSchedules = taskSchedules;
        }

        public TaskSchedule TaskTemplate { get; }
        public List<TaskSchedule> TaskSchedules { get; }
    }
}
