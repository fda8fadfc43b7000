/*
 * Gathers the data for the task coordinator dashboard. It holds office names, server alerts, three
 * summary counters, per-office task rows, a time window and the menu model. AlertViewModel,
 * OfficeTasksViewModel and OfficeTasksChartColorizer are the row types it uses.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    public class TaskCoordinatorViewModel
    {
        /// <summary>
        /// The constructor creates all three lists empty, so views can loop over them unchecked.
        /// The counters default to 0.
        /// </summary>
        public TaskCoordinatorViewModel()
        {
            Alerts = new List<AlertViewModel>();
            Offices = new List<string>();
            Tasks = new List<OfficeTasksViewModel>();
        }

        public List<string> Offices { get; set; }
        public List<AlertViewModel> Alerts { get; set; }
        public int TasksInQueue { get; set; }
        public int ServersAvailable { get; set; }
        public int ActiveProjects { get; set; }
        public List<OfficeTasksViewModel> Tasks { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }

    public class AlertViewModel
    {
        public DateTime DateCreated { get; set; }
        public string TaskServer { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Each row pairs a task with a creation time, a display hour string, a count and a status.
    /// </summary>
    public class OfficeTasksViewModel
    {
        public string HourCreated { get; set; }
        public DateTime CreatedTime { get; set; }
        public int Count { get; set; }
        public string Status { get; set; }
        public Task Task { get; set; }
    }

    /// <summary>
    /// A plain pair of strings, Name and Marker, with no logic.
    /// </summary>
    public class OfficeTasksChartColorizer
    {
        public string Name { get; set; }
        public string Marker { get; set; }
    }
}
