using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing mechanical equipment types inside a Revit model
    /// </summary>
    public class MechanicalEquipmentTypesController : BaseController<MechanicalEquipmentTypes>
    {
    }
}
