/*
 * Gathers the current user, license type, task processors, a completed-task duration and menu
 * navigation for a view. It can also pass the processor list on to a smaller all-servers model.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Models.TaskController.Partials;

namespace AdministratorConsole.Models.TaskController
{
    public class TaskServersViewModel
    {
        public RevitUser CurrentUser { get; set; }

        public LicenseType LicenseType { get; set; }

        public List<TaskProcessor> TaskProcessors { get; set; }

        public TimeSpan CompletedTasksTime { get; set; }

        public double CompletedTasksTimeHours
        {
            get
            {
                // Rounds the duration up to whole hours and turns negative spans into zero; e.g.
                // 2.1 hours gives 3, zero stays 0, and -1.5 hours gives 0.
                double hours = CompletedTasksTime.TotalHours;

                if (hours < 0)
                {
                    return 0;
                }

                return Math.Ceiling(hours);
            }
        }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        public AllTaskServersViewModel GetAllTaskServersViewModel()
        {
            return new AllTaskServersViewModel
            {
                TaskProcessors = TaskProcessors
            };
        }

        public string UpgradeVersionError { get; set; }
    }
}
