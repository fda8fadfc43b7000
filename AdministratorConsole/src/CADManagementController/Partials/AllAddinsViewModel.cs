/*
 * Collapses per-workstation add-in records into distinct add-in entries, each carrying how many
 * records matched it.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CADManagementController.Partials
{
    public class AllAddinsViewModel
    {
        public AllAddinsViewModel(IList<RevitWorkstationAddin> revitWorkstationAddins)
        {
            AddinDetails = new List<AddinDetail>();

            foreach (var revitWorkstationAddin in revitWorkstationAddins)
            {
                // All three fields are compared ignoring case, so "Acme"/"Tool"/"1.0" and
                // "ACME"/"tool"/"1.0" share one entry, which keeps the spelling of the first
                // record seen. Each record searches the list built so far.
                var addinDetail = AddinDetails.FirstOrDefault(ad => ad.Company.Equals(revitWorkstationAddin.Company, System.StringComparison.OrdinalIgnoreCase)
                                                                    && ad.Name.Equals(revitWorkstationAddin.Name, System.StringComparison.OrdinalIgnoreCase) 
                                                                    && ad.Version.Equals(revitWorkstationAddin.Version, System.StringComparison.OrdinalIgnoreCase));
                if (addinDetail == null)
                {
                    addinDetail = new AddinDetail(revitWorkstationAddin.Company, revitWorkstationAddin.Name, revitWorkstationAddin.Version);
                    AddinDetails.Add(addinDetail);
                }
            
                // Runs for both new and found entries, so a new entry ends at 1; three matching
                // records give Count 3.
                addinDetail.Count++;
            }
        }

        public IList<AddinDetail> AddinDetails { get; set; }
    }
}
