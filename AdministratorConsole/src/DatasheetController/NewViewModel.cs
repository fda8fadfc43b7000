/*
 * Extends the datasheet base with category lists, a space-programming flag and the menu for
 * creating a datasheet.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.DatasheetController
{
    public class NewViewModel : DatasheetControllerViewModel
    {
        #region PROPERTIES
        public string[] AllSpatial { get; set; }
        public string[] AllCategories { get; set; }
        public string[] AllIntances { get; set; }
        public string[] AllProgramCategories { get; set; }
        public bool IsSpaceProgrammingEnabled { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Three lists start as empty arrays so views can loop over them; AllProgramCategories is
        /// not set here and stays null until assigned.
        /// </summary>
        public NewViewModel()
        {
            AllSpatial = new string[0];
            AllCategories = new string[0];
            AllIntances = new string[0];
        }
        #endregion
    }
}
