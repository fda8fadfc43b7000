/*
 * Gathers the data for a performance page: selected project, license, task schedules, a file, a
 * date range and the collected performance metrics. It hands part of that data to the metrics grid
 * partial.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.RevitFileController
{
    public class PerformanceViewModel
    {
        /// <summary>
        /// Both lists start empty, so a view can enumerate them before any data is assigned.
        /// </summary>
        public PerformanceViewModel()
        {
            this.TaskSchedules = new List<TaskSchedule>();
            this.RevitModelMetrics = new List<RevitPerformance>();
        }

        public RevitUser DalrafenUser { get; set; }
        public Project SelectedProject { get; set; }
        public LicenseType LicenseType { get; set; }
        public IList<TaskSchedule> TaskSchedules { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public IList<RevitPerformance> RevitModelMetrics { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// Hands the grid only the project, file path, date range and metrics; license, schedules,
        /// user and menu data are left out.
        /// </summary>
        public ModelMetricsGridViewModel GetModelMetricsGridViewModel()
        {
            return new ModelMetricsGridViewModel
            {
                SelectedProject = SelectedProject,
                FilePath = FilePath,
                StartDate = StartDate,
                EndDate = EndDate,
                RevitModelMetrics = RevitModelMetrics
            };
        }
    }
}
