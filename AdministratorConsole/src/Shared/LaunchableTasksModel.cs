/*
 * Collects a project's task schedules and the current user for a task launch view, and picks out
 * the schedules that need manual input.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
              
namespace AdministratorConsole.Models.Shared
{
    public class LaunchableTasksModel
    {
        public Project CurrentProject { get; set; }

        public List<TaskSchedule> TaskSchedules { get; set; }

        public List<int> ManualTaskIds
        {
            get
            {
                // A schedule counts as manual when it has a customizable parameter, or when it is
                // a manual target whose Scope is file in any letter case. A null Scope fails the
                // second test.
                return TaskSchedules
                    .Where(ts => ts.HasCustomizableParameter() || (ts.ManualTarget && ts.Scope?.ToLower() == "file"))
                    .Select(ts => ts.Id).ToList();
            } 
        }

        public RevitUser User { get; set; }

        public LaunchableTasksModel(Project project, IList<TaskSchedule> taskSchedules, RevitUser revitUser)
        {
            CurrentProject = project;
            TaskSchedules = taskSchedules.ToList();
            User = revitUser;
        }
    }
}
