/*
 * Holds the Revit warnings list and the menu model for the index page, and wraps the list in a
 * grid model set to sort by Type in ascending order.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.RevitWarningsController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.RevitWarningsController
{
    public class IndexViewModel
    {
        public IndexViewModel()
        {
            RevitWarnings = new List<RevitWarning>();
        }

        public IList<RevitWarning> RevitWarnings { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public RevitWarningsGridViewModel GetRevitWarningsGridViewModel()
        {
            // RevitWarnings is passed straight through, and the constructor gives it an empty
            // list, so it is null only if the setter was given null.
            return new RevitWarningsGridViewModel("Type", "ASC", false, RevitWarnings);
        }
    }
}
