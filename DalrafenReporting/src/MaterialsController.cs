using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of Materials. The empty body leaves everything to BaseController.
    /// Read-only reporting API for accessing materials inside a Revit model
    /// </summary>
    public class MaterialsController : BaseController<Materials>
    {
    }
}
