using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing electrical equipment inside a Revit model
    /// </summary>
    public class ElectricalEquipmentController : BaseController<ElectricalEquipment>
    {
    }
}
