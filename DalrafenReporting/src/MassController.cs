using DalrafenReporting.Filters;
using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of Mass. The empty body leaves everything to BaseController.
    /// Read-only reporting API for accessing mass inside a Revit model
    /// </summary>
    public class MassController : BaseController<Mass>
    {
    }
}
