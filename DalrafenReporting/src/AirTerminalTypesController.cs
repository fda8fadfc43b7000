using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing air terminal types inside a Revit model
    /// </summary>
    public class AirTerminalTypesController : BaseController<AirTerminalTypes>
    {
    }
}
