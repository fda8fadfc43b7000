/*
 * Backs the dialog that applies a task schedule to projects. The primary constructor stores the
 * schedule, the candidate projects and their existing schedules. The lookups match schedules by
 * ProjectId. GetProjectTaskListViewModel passes all three on to the list partial.
 */
using System.Collections.Generic;
using System.Linq;

using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskTemplateController.Partials
{
    public class ApplyToProjectsViewModel(
        TaskSchedule taskSchedule,
        IList<Project> projects,
        IList<TaskSchedule> taskSchedules)
    {
        public TaskSchedule TaskSchedule { get; set; } = taskSchedule;
        public IList<Project> Projects { get; set; } = projects;
        public IList<TaskSchedule> TaskSchedules { get; set; } = taskSchedules;

        /// <summary>
        /// Returns true when any stored schedule belongs to the project. It is used to pre-tick
        /// that project's checkbox.
        /// </summary>
        public bool GetProjectTaskScheduleChecked(int projectId)
        {
            if (TaskSchedules.Any(ts => ts.ProjectId == projectId))
            {
                return true;
            }
            return false;
        }

        public TaskSchedule GetProjectTaskSchedule(int projectId)
        {
            // Returns the first schedule for the project, or the default value when none matches.
            return TaskSchedules.FirstOrDefault(ts => ts.ProjectId == projectId);
        }

        public ProjectTaskListViewModel GetProjectTaskListViewModel()
        {
            return new ProjectTaskListViewModel(TaskSchedule, Projects, TaskSchedules);
        }
    }
}
