/*
 * Index page model for datasheets. It holds the category selections, starting empty, and the
 * number of change requests.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class IndexViewModel : ProjectControllerViewModel
    {
        public IndexViewModel()
        {
            CategoryList = new List<DatasheetSelection>();
        }
        public IList<DatasheetSelection> CategoryList { get; set; }
        public int ChangeRequestCount { get; set; }
    }
}
