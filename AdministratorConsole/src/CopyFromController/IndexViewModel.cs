/*
 * Gathers what the copy-from page needs about a source project, then hands it to a partial view
 * through GetCopyFromSelectViewModel. The constructor gives most collections empty lists so a view
 * can enumerate them without null checks. PreferredTaskProcessorOffices and WebAttributeTables
 * start null until a caller sets them. AvailableTasks comes from the ProjectControllerViewModel
 * base rather than from this class.
 */
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;
using System.Collections.Generic;

namespace AdministratorConsole.Models.CopyFromController
{
    public class IndexViewModel : ProjectControllerViewModel
    {
        public IndexViewModel()
        {
            AssignedUsers = new List<RevitUser>();
            AssignedUserGroups = new List<UserGroup>();
            AvailableProjects = new List<Project>();
            // No source is chosen until one is set, and the partial then receives this null as its
            // Project.
            SourceProject = null;
            Datasheets = new List<DatasheetSelection>();
            Reports = new List<ReportQuery>();
            PreferredTaskProcessors = new List<TaskProcessor>();
            HasGlueSettings = false;
            SpacePlanningTables = new List<string>();
        }
        public List<RevitUser> AssignedUsers { get; set; }
        public List<UserGroup> AssignedUserGroups { get; set; }
        public IList<TaskProcessor> PreferredTaskProcessors { get; set; }
        public IList<string> PreferredTaskProcessorOffices { get; set; }
        public List<Project> AvailableProjects { get; set; }
        public Project SourceProject { get; set; }
        public List<DatasheetSelection> Datasheets { get; set; }
        public List<ReportQuery> Reports { get; set; }
        public IList<string> WebAttributeTables { get; set; }
        public List<string> SpacePlanningTables { get; set; }
        public string ViewerVersion { get; set; }
        public bool HasGlueSettings { get; set; }
        public bool CustomDatabaseScript { get; set; }

        /// <summary>
        /// Copies references, not contents: the partial shares these lists with this model, and
        /// SourceProject becomes its Project. Call it after the properties are filled, because
        /// reassigning a property afterwards does not reach a partial already built, though items
        /// added to a shared list do.
        /// </summary>
        public Partials.CopyFromSelectViewModel GetCopyFromSelectViewModel()
        {
            return new Partials.CopyFromSelectViewModel()
            {
                Project = SourceProject,
                AssignedUsers = AssignedUsers,
                AssignedUserGroups = AssignedUserGroups,
                AvailableTasks = this.AvailableTasks,
                PreferredTaskProcessors = PreferredTaskProcessors,
                PreferredTaskProcessorOffices = PreferredTaskProcessorOffices,
                Datasheets = Datasheets,
                Reports = Reports,
                ViewerVersion = ViewerVersion,
                HasGlueSettings = HasGlueSettings,
                WebAttributeTables = WebAttributeTables,
                CustomDatabaseScript = CustomDatabaseScript,
                SpacePlanningTables = SpacePlanningTables
            };
        }
    }
}
