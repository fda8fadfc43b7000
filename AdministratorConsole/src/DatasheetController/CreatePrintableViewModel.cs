/*
 * Holds the one datasheet chosen for a single printable.
 */
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.DatasheetController
{
    public class CreatePrintableViewModel
    {
        public IDataSheet SelectedDatasheet { get; set; }
        public CreatePrintableViewModel()
        {
            
        }
    }
}
