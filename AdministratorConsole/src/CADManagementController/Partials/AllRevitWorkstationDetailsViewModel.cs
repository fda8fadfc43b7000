/*
 * Pairs each workstation with its record for the selected add-in, for a workstation detail grid.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CADManagementController.Partials
{
    public class AllRevitWorkstationDetailsViewModel
    {
        public AllRevitWorkstationDetailsViewModel()
        {
            SelectedRevitWorkstationAddins = new List<RevitWorkstationAddin>();
            RevitWorkstations = new List<RevitWorkstation>();
        }
        public string SelectedAddIn { get; set; }
        public IList<RevitWorkstationAddin> SelectedRevitWorkstationAddins { get; set; }
        public IList<RevitWorkstation> RevitWorkstations { get; set; }

        /// <summary>
        /// Rebuilt on every read, so later changes to either list appear at the next access. Each
        /// workstation is matched to the first selected add-in record whose RevitWorkstationId
        /// equals its Id, or to null when none matches; workstations without a match are still
        /// listed. The work grows as workstations times add-in records.
        /// </summary>
        public IList<WorkstationDetail> WorkstationDetails
        {
            get
            {
                var workstationDetails = new List<WorkstationDetail>();
                foreach (var revitWorkstation in RevitWorkstations)
                {
                    workstationDetails.Add(new WorkstationDetail(
                                               revitWorkstation,
                                               SelectedRevitWorkstationAddins.FirstOrDefault(rwa => rwa.RevitWorkstationId == revitWorkstation.Id)));
                }
            
                return workstationDetails;
            }
        }
    }
}
