using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing electrical equipment types inside a Revit model
    /// </summary>
    public class ElectricalEquipmentTypesController : BaseController<ElectricalEquipmentTypes>
    {
    }
}
