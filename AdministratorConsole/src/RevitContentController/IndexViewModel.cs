/*
 * Page model for the Revit content list, holding projects, content items and menu state, and
 * building the grid partial's model from them.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.RevitContentController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.RevitContentController
{
    public class IndexViewModel
    {
        /// <summary>
        /// No constructor, so both lists start null and must be set before the grid model is built.
        /// </summary>
        public IList<Project> Projects { get; set; }
        public IList<RevitContent> RevitContents { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public CurrentRevitContentGridViewModel GetCurrentRevitContentGridViewModel()
        {
            return new CurrentRevitContentGridViewModel(Projects, RevitContents);
        }
    }
}
