using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing global parameters inside a Revit model
    /// </summary>
    public class GlobalParametersController : BaseController<GlobalParameters>
    {
    }
}
