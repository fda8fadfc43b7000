/*
 * Extends the datasheet base with what an editor action page shows: the datasheet content and its
 * metadata, the selected item as both index and value, the datasheet object, the available choices
 * and the menu.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class EditorActionViewModel : DatasheetControllerViewModel
    {
        #region PROPERTIES
        public string DatasheetContent { get; set; }
        public string Title { get; set; }
        public bool IsInPlaceEditing { get; set; }
        public string Filename { get; set; }
        public string DatasheetCategory { get; set; }
        public string DatasheetType { get; set; }
        public int SelectedItemIndex { get; set; }
        public string SelectedItem { get; set; }
        public IDataSheet SelectedDatasheet { get; set; }
        public IList<DatasheetSelection> AvailableSelections { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Starts the selection list empty so views can loop over it before any choices are loaded.
        /// </summary>
        public EditorActionViewModel()
        {
            AvailableSelections = new List<DatasheetSelection>();
        }
        #endregion
    }
}
