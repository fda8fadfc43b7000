/*
 * Holds the workstation list for its partial view, starting empty rather than null.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CADManagementController.Partials
{
    public class AllRevitWorkstationsViewModel
    {
        public AllRevitWorkstationsViewModel()
        {
            RevitWorkstations = new List<RevitWorkstation>();
        }
        
        public IList<RevitWorkstation> RevitWorkstations { get; set; }
    }
}
