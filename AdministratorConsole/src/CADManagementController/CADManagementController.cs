/*
 * View models for the CAD management pages: dated command usage listings, a two-user usage
 * comparison with scatter points and a grid, add-in inventories and Revit session lists. The
 * add-in and session models hold raw database records and build their partial-view models only
 * when their getter method is called. Each call works from whatever the record list holds at that
 * moment.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.CADManagementController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.CADManagementController
{
    public class CommandUsageViewModel
    {
        public DateTime SelectedStartDate { get; set; }

        public DateTime SelectedEndDate { get; set; }

        /// <summary>
        /// A public field rather than a property, initialized to an empty list so items can be
        /// added without a null check.
        /// </summary>
        public List<CommandUsageItemViewModel> Commands = new List<CommandUsageItemViewModel>();

        public MenuNavigationModel MenuNavigationModel { get; set; }        
    }

    public class CommandUsageItemViewModel
    {
        public DateTime Date { get; set; }

        public string Command { get; set; }
        
        public string User { get; set; }

        public bool IsAddin { get; set; }
    }

    public class CompareUsageViewModel
    {
        public string XSelectedUser { get; set; }
        public string YSelectedUser { get; set; }

        public DateTime SelectedStartDate { get; set; }

        public DateTime SelectedEndDate { get; set; }

        /// <summary>
        /// Kept apart from XSelectedUser and YSelectedUser; nothing in this class derives it from
        /// them, so whoever fills the model must set it.
        /// </summary>
        public bool SelectionMade { get; set; }

        /// <summary>
        /// The collections start empty rather than null, so a view can iterate them before any
        /// selection is made.
        /// </summary>
        public List<CommandScatterPlotPoint> Points { get; set; } = new List<CommandScatterPlotPoint>();
        
        public IList<string> Users { get; set; } = new List<string>();

        public List<CompareCommandUsageGridItem> Commands { get; set; } = new List<CompareCommandUsageGridItem>();

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }

    public class AddinsViewModel
    {
        public AddinsViewModel()
        {
            // Starting with an empty list lets GetAllAddinsViewModel run on a fresh model;
            // assigning null through the setter would make that call throw when the grouping loop
            // iterates.
            RevitWorkstationAddins = new List<RevitWorkstationAddin>();
        }
        
        public IList<RevitWorkstationAddin> RevitWorkstationAddins { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// Builds a new grouped summary from the current list on every call; nothing is cached, so
        /// later additions to RevitWorkstationAddins show up in the next call.
        /// </summary>
        public AllAddinsViewModel GetAllAddinsViewModel()
        {
            return new AllAddinsViewModel(RevitWorkstationAddins);
        }
    }

    public class RevitSessionsViewModel
    {
        public RevitSessionsViewModel()
        {
            RevitUserSessions = new List<RevitUserSession>();
        }
        
        public DateTime SelectedStartDate { get; set; }

        public DateTime SelectedEndDate { get; set; }

        public IList<RevitUserSession> RevitUserSessions { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// Passes the selected date range through with the sessions so the partial view can show
        /// the range it lists.
        /// </summary>
        public AllRevitUserSessionsViewModel GetAllRevitUserSessions()
        {
            return new AllRevitUserSessionsViewModel(SelectedStartDate, SelectedEndDate, RevitUserSessions);
        }
    }
}
