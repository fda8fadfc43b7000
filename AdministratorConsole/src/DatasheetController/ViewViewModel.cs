/*
 * State for viewing a datasheet: its title, category, type and filename, the selected item by
 * index and by name, the available selections, extra styles, the loaded datasheet, and flags for
 * in-place editing and pending changes.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ViewViewModel : ProjectControllerViewModel
    {
        /// <summary>
        /// Only AvailableSelections is initialised. DataSheet and the string fields stay null until
        /// set.
        /// </summary>
        public ViewViewModel()
        {
            AvailableSelections = new List<DatasheetSelection>();
        }

        public bool IsInplaceEditing { get; set; }
        public bool PendingDatasheetChanges { get; set; }
        public string DatasheetTitle { get; set; }
        public string DatasheetCategory { get; set; }
        public string DatasheetType { get; set; }
        public string DatasheetFilename { get; set; }
        public string DatasheetCategoryType { get; set; }
        public int SelectedItemIndex { get; set; }
        public string SelectedItem { get; set; }
        public IList<DatasheetSelection> AvailableSelections { get; set; }
        public string AdditionalStyles { get; set; }
        public IDataSheet DataSheet { get; set; }
    }
}
