using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing cad link instances inside a Revit model
    /// </summary>
    public class CADLinkInstancesController : BaseController<CADLinkInstances>
    {
    }
}
