using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing air terminals inside a Revit model
    /// </summary>
    public class AirTerminalsController : BaseController<AirTerminals>
    {
    }
}
