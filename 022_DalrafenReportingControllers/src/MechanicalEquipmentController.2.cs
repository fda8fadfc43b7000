using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing mechanical equipment inside a Revit model
    /// </summary>
    public class MechanicalEquipmentController : BaseController<MechanicalEquipment>
    {
    }
}
