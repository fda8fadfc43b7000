using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing pipe systems inside a Revit model
    /// </summary>
    public class PipingSystemsController : BaseController<PipingSystems>
    {
    }
}
