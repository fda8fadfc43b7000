using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CADManagementController.Partials
{
    /// <summary>
    /// One workstation with its selected add-in (null when it has none).
    /// </summary>
    public class WorkstationDetail
    {
        public WorkstationDetail(RevitWorkstation revitWorkstation, RevitWorkstationAddin revitWorkstationAddin)
        {
            RevitWorkstation = revitWorkstation;
            RevitWorkstationAddin = revitWorkstationAddin;
        }

        public RevitWorkstation RevitWorkstation { get; }
        public RevitWorkstationAddin RevitWorkstationAddin { get; }
    }
}
