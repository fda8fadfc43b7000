using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.CopyFromController.Partials
{
    /// <summary>
    /// What the source project offers to copy: its users and groups, tasks, preferred task
    /// servers, datasheets, reports, tables and settings.
    /// </summary>
    public class CopyFromSelectViewModel
    {
        public Project Project { get; set; }
        public List<RevitUser> AssignedUsers { get; set; }
        public List<UserGroup> AssignedUserGroups { get; set; }
        public List<TaskSchedule> AvailableTasks { get; set; }
        public IList<TaskProcessor> PreferredTaskProcessors { get; set; }
        public IList<string> PreferredTaskProcessorOffices { get; set; }
        public List<DatasheetSelection> Datasheets { get; set; }
        public List<ReportQuery> Reports { get; set; }
        public IList<string> WebAttributeTables { get; set; }
        public List<string> SpacePlanningTables { get; set; }
        public string ViewerVersion { get; set; }
        public bool HasGlueSettings { get; set; }
        public bool CustomDatabaseScript { get; set; }
    }
}
