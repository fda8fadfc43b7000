/*
 * Holds the list of datasheets chosen for printing, which starts empty.
 */
using AdministratorConsole.Core.Services.Models;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class CreatePrintablesViewModel
    {
        public CreatePrintablesViewModel()
        {
            SelectedDatasheets = new List<IDataSheet>();
        }
        public List<IDataSheet> SelectedDatasheets { get; set; }
    }
}
